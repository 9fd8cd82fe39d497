// A plain stand-in of the game's pointer input: clicks, drags and list choices on what is on screen.
using System;
using System.Linq;
using Game;

namespace Engine.Input
{
	public static class Pointer
	{
		// The widget clicked in the current frame.
		public static Widget Clicked;

		// Clicks the button of that name, the top dialog first, then runs one frame.
		public static bool Click(string name)
		{
			ButtonWidget button = GameManager.ScreenRoots().Select(r => r.Children.Find<ButtonWidget>(name, false)).FirstOrDefault(b => b != null);
			Clicked = button;
			GameManager.Frame();
			Clicked = null;
			return button != null;
		}

		// Drops items of the player's inventory slot on the slot widget of that name or number; the target's
		// GetSlotCapacity decides how many it takes. Returns the count moved.
		public static int Drag(int sourceSlot, string target, int count)
		{
			ComponentInventoryBase source = GameManager.Player.ComponentMiner.Inventory;
			InventorySlotWidget[] slots = GameManager.ScreenWidgets().OfType<InventorySlotWidget>().ToArray();
			InventorySlotWidget widget = int.TryParse(target, out int index) ? slots.ElementAtOrDefault(index) : slots.FirstOrDefault(s => s.Name == target);
			int value = source.GetSlotValue(sourceSlot);
			int moved = 0;
			if (widget != null && (widget.Inventory.GetSlotCount(widget.SlotIndex) == 0 || widget.Inventory.GetSlotValue(widget.SlotIndex) == value))
			{
				moved = Math.Max(Math.Min(Math.Min(count, source.GetSlotCount(sourceSlot)), widget.Inventory.GetSlotCapacity(widget.SlotIndex, value) - widget.Inventory.GetSlotCount(widget.SlotIndex)), 0);
				source.RemoveSlotItems(sourceSlot, moved);
				widget.Inventory.AddSlotItems(widget.SlotIndex, value, moved);
			}
			GameManager.Frame();
			return moved;
		}

		// Chooses a row of the list in the top dialog, then runs one frame.
		public static bool Select(int row)
		{
			ListPanelWidget list = DialogsManager.Dialogs.LastOrDefault()?.Children.Find<ListPanelWidget>("ListSelectionDialog.List", false);
			bool found = list != null && row >= 0 && row < list.Items.Count;
			if (found)
			{
				list.SelectedItem = list.Items[row];
			}
			GameManager.Frame();
			return found;
		}
	}
}
