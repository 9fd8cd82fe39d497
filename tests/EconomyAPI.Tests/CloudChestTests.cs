/*
 * Tests buying cloud chests for 100000 each, stored as block entities along the x axis from the
 * origin, and opening them beside the inventory, stepping between them with arrow buttons.
 * BlockEntities looks up the subsystem of whichever world is open, so it stays valid across
 * Reopen.
 */
using System.Linq;
using Engine;
using Engine.Input;
using Game;
using Xunit;
using static EconomyAPI.Tests.World;

namespace EconomyAPI.Tests
{
	public class CloudChestTests
	{
		static SubsystemBlockEntities BlockEntities => GameManager.Project.FindSubsystem<SubsystemBlockEntities>();

		[Fact]
		public void CWithoutAChestOffersOneFor100000()
		{
			Open(Money(99999));
			Click("C");
			Assert.IsType<BuyCloudDialog>(DialogsManager.Dialogs.Single());
			// 99999 is short of 100000, so OK creates no chest at the origin.
			Click("OK");
			Assert.Null(BlockEntities.GetBlockEntity(0, 0, 0));
			Economy.money = 250000;
			// Cancel closes the offer without charging, even though the money would now be enough.
			Click("Cancel");
			Assert.Empty(DialogsManager.Dialogs);
			Assert.Equal(250000, Economy.money);
			Click("C");
			Click("OK");
			Assert.Empty(DialogsManager.Dialogs);
			Assert.Equal(150000, Economy.money);
			Assert.Equal("CloudChest", BlockEntities.GetBlockEntity(0, 0, 0).Entity.TemplateName);
		}

		[Fact]
		public void ChestsOpenBesideTheInventoryStepByArrowsAndKeepTheirItems()
		{
			Open(Money(600000), Slots((6, 2, 10)));
			Click("C");
			Click("OK");
			Click("C");
			// Once a chest is owned, C opens its widget as the modal panel instead of the offer.
			CloudChestWidget widget = Assert.IsType<CloudChestWidget>(Player.ComponentGui.ModalPanelWidget);
			// Inventory slot 6 is dragged to the screen slot named 20, which is the chest's first
			// slot, and all 10 items move.
			Assert.Equal(10, Pointer.Drag(6, "20", 10));
			ComponentChest chest = BlockEntities.GetBlockEntity(0, 0, 0).Entity.FindComponent<ComponentChest>();
			Assert.Equal((2, 10), (chest.GetSlotValue(0), chest.GetSlotCount(0)));
			Assert.False(Find<ButtonWidget>("ArrowLeftButton").IsEnabled);
			// In each pass, the right arrow on the last chest offers a new one, OK buys it at (i,
			// 0, 0) and the second right arrow moves onto it. Five chests use up the remaining
			// 500000.
			for (int i = 1; i <= 5; i++)
			{
				Click("ArrowRightButton");
				Click("OK");
				Click("ArrowRightButton");
				Assert.Equal(new Point3(i, 0, 0), BlockEntities.GetBlockEntity(i, 0, 0).Coordinates);
			}
			Assert.Equal(0, Economy.money);
			GameManager.Frame();
			Assert.False(Find<ButtonWidget>("ArrowRightButton").IsEnabled);
			Click("ArrowLeftButton");
			// After stepping left, slot widget 20 is bound to chest 4's inventory.
			Assert.Same(BlockEntities.GetBlockEntity(4, 0, 0).Entity.FindComponent<ComponentChest>(),
				GameManager.ScreenWidgets().OfType<InventorySlotWidget>().ElementAt(20).Inventory);
			Click("C");
			Assert.Null(Player.ComponentGui.ModalPanelWidget);

			GameManager.SaveWorld();
			Reopen();
			Click("C");
			// After reopening, C shows the chest at the origin again, holding the stack moved in
			// earlier.
			InventorySlotWidget slot = GameManager.ScreenWidgets().OfType<InventorySlotWidget>().ElementAt(20);
			Assert.Equal((2, 10), (slot.Inventory.GetSlotValue(0), slot.Inventory.GetSlotCount(0)));
			Assert.NotNull(BlockEntities.GetBlockEntity(5, 0, 0));
		}
	}
}
