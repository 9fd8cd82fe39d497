// The start: opens a world in the game stand-in, with the mod beside it, and plays the commands read
// from standard input (click NAME, drag SLOT TARGET [COUNT], select N, wait SECONDS, show, save).
using System;
using System.Globalization;
using System.Linq;
using Engine.Input;
using Game;

namespace Example
{
	public static class Program
	{
		/// <summary>
		/// Reads one command per line until standard input ends, when ReadLine returns null. Click,
		/// drag and select each run one frame inside Pointer, and wait runs several. Show and save
		/// leave the world's time unchanged.
		/// </summary>
		public static void Main(string[] args)
		{
			// Anything other than exactly one argument prints the usage line and ends without
			// opening a world.
			if (args.Length != 1)
			{
				Console.WriteLine("用法: dotnet run --project example -- WORLD.xml");
				return;
			}
			GameManager.OpenWorld(args[0]);
			// One frame runs before the first command, so subsystems, components and screen
			// widgets have each updated once before anything is shown or clicked.
			GameManager.Frame();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				// Runs of spaces count as one. A blank line gives no words, so FirstOrDefault
				// returns null and the null case skips the line silently.
				string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				switch (w.FirstOrDefault())
				{
					case "click":
						if (!Pointer.Click(w[1]))
						{
							Console.WriteLine($"没有按钮 {w[1]}");
						}
						break;
					case "drag":
						// Without a COUNT the request is int.MaxValue, so Drag moves as many items
						// as the source slot holds and the target slot has room for. The printed
						// number is what actually moved.
						Console.WriteLine($"移动了 {Pointer.Drag(int.Parse(w[1]), w[2], w.Length > 3 ? int.Parse(w[3]) : int.MaxValue)} 个");
						break;
					case "select":
						if (!Pointer.Select(int.Parse(w[1])))
						{
							Console.WriteLine($"没有第 {w[1]} 行");
						}
						break;
					case "wait":
						// Frames of 0.05 seconds, the default step of Frame, run until the time is
						// used up, rounding up. For example, wait 0.12 runs frames at 0.12, 0.07
						// and 0.02, three in all, while wait 0 or less runs none. The invariant
						// culture reads the decimal point the same way on every system locale.
						for (double t = double.Parse(w[1], CultureInfo.InvariantCulture); t > 0; t -= 0.05)
						{
							GameManager.Frame();
						}
						break;
					case "show":
						Show();
						break;
					case "save":
						GameManager.SaveWorld();
						Console.WriteLine("已保存");
						break;
					case null:
						break;
					default:
						Console.WriteLine($"不明白: {line}");
						break;
				}
			}
		}

		/// <summary>
		/// True when the widget or any of its ancestors is not visible. The walk up ends at a null
		/// parent, which counts as shown.
		/// </summary>
		static bool Hidden(Widget widget) => widget != null && (!widget.IsVisible || Hidden(widget.ParentWidget));

		static void Show()
		{
			foreach (Widget widget in GameManager.ScreenWidgets())
			{
				// Disabled and hidden widgets are still listed, with marks after them.
				string marks = (widget.IsEnabled ? "" : " (禁用)") + (Hidden(widget) ? " (隐藏)" : "");
				switch (widget)
				{
					// Labels without text are skipped, and an unnamed label prints as label.
					// Widget types that have no case here print nothing.
					case LabelWidget label when !string.IsNullOrEmpty(label.Text):
						Console.WriteLine($"  {label.Name ?? "label"}: {label.Text}{marks}");
						break;
					case ButtonWidget button:
						// The colour is printed only when it differs from white.
						Console.WriteLine($"  [{button.Name}] {button.Text}{marks}{(button.Color == Engine.Color.White ? "" : " " + button.Color)}");
						break;
					// Unnamed empty slots are skipped, and an unnamed slot that holds items is
					// named by its slot index.
					case InventorySlotWidget slot when slot.Name != null || slot.Inventory.GetSlotCount(slot.SlotIndex) > 0:
						Console.WriteLine($"  slot {slot.Name ?? slot.SlotIndex.ToString()}: {slot.Inventory.GetSlotValue(slot.SlotIndex)} x{slot.Inventory.GetSlotCount(slot.SlotIndex)}");
						break;
					case BlockIconWidget icon:
						Console.WriteLine($"  {icon.Name}: {icon.Value}");
						break;
					case SliderWidget slider:
						Console.WriteLine($"  {slider.Name}: {slider.Value}");
						break;
				}
			}
			ComponentPlayer player = GameManager.Player;
			Console.WriteLine($"player: position {player.ComponentBody.Position}, level {player.PlayerData.Level}, health {player.ComponentHealth.Health}, food {player.ComponentVitalStats.Food}");
			ComponentLocomotion locomotion = player.Entity.FindComponent<ComponentLocomotion>();
			Console.WriteLine($"  walk {locomotion.WalkSpeed}, jump {locomotion.JumpSpeed}, swim {locomotion.SwimSpeed}, attack {player.ComponentMiner.AttackPower}, resilience {player.ComponentHealth.AttackResilience}, air capacity {player.ComponentHealth.AirCapacity}");
			// The player is itself a ComponentCreature, so it is dropped here to list only the
			// other creatures.
			foreach (ComponentCreature creature in GameManager.Project.FindSubsystem<SubsystemCreatureSpawn>().Creatures.Where(c => c != player))
			{
				Console.WriteLine($"creature at {creature.ComponentBody.Position}: health {creature.Entity.FindComponent<ComponentHealth>().Health}");
			}
			// Sorting by X, then Y, then Z keeps the listing independent of the concurrent
			// dictionary's enumeration order, so it stays the same between runs.
			foreach (var cell in GameManager.Project.FindSubsystem<SubsystemTerrain>().Cells.OrderBy(c => (c.Key.X, c.Key.Y, c.Key.Z)))
			{
				Console.WriteLine($"cell {cell.Key}: {cell.Value}");
			}
			foreach (var pickable in GameManager.Project.FindSubsystem<SubsystemPickables>().Pickables)
			{
				Console.WriteLine($"pickable {pickable.Value} x{pickable.Count} at {pickable.Position}");
			}
			foreach (var explosion in GameManager.Project.FindSubsystem<SubsystemExplosions>().Explosions)
			{
				Console.WriteLine($"explosion at {explosion.Point}, pressure {explosion.Pressure}");
			}
		}
	}
}
