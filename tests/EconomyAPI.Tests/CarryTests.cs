/*
 * Drives the teleport waypoint and house purchase screens only through clicks, list selections and
 * frames, then checks money, player position, stored waypoints and placed terrain cells. Each test
 * opens a fresh world through World, so money and position start from the values written into the
 * file.
 */
using Engine;
using Engine.Input;
using Game;
using Xunit;
using static EconomyAPI.Tests.World;

namespace EconomyAPI.Tests
{
	public class CarryTests
	{
		[Fact]
		public void WaypointsAreSetAndUsedForTheirCostsAndSurviveSaving()
		{
			Open(Money(20000), Position(1, 2, 3));
			Click("S");
			Click("Carry");
			Assert.Equal("传送点[1]_首次免费", Find<ButtonWidget>("t1").Text);
			Assert.False(Find<ButtonWidget>("t2").IsEnabled);
			// Clicking a waypoint that is not set stores the current position without charging, so
			// money stays at 20000.
			Click("t1");
			Assert.Equal((new Vector3(1, 2, 3), 20000), (Economy.Home1, Economy.money));
			Player.ComponentBody.Position = new Vector3(50, 60, 70);
			GameManager.Frame();
			// After a frame, the stored waypoint's button turns green and xyz shows the player's
			// current position.
			Assert.Equal(new Color(0, 255, 30), Find<ButtonWidget>("t1").Color);
			Assert.Equal("X:50,Y:60,Z:70", Find<LabelWidget>("xyz").Text);
			// Teleporting to t1 costs 1000 here: 20000 becomes 19000.
			Click("t1");
			Assert.Equal((new Vector3(1, 2, 3), 19000), (Player.ComponentBody.Position, Economy.money));
			Economy.money = 999;
			Player.ComponentBody.Position = new Vector3(50, 60, 70);
			// With 999, below that 1000, the click moves nothing and charges nothing, and t1 ends
			// up disabled.
			Click("t1");
			Assert.Equal((new Vector3(50, 60, 70), 999), (Player.ComponentBody.Position, Economy.money));
			Assert.False(Find<ButtonWidget>("t1").IsEnabled);
			Economy.money = 19000;

			Player.ComponentBody.Position = new Vector3(7, 8, 9);
			// Carry switches into reset mode, where clicking t3 stores the current position for
			// 2000 (19000 to 17000); a second Carry switches back.
			Click("Carry");
			Assert.Equal("重设", Find<ButtonWidget>("Carry").Text);
			Click("t3");
			Assert.Equal((new Vector3(7, 8, 9), 17000), (Economy.Home3, Economy.money));
			Click("Carry");
			Assert.Equal("传送", Find<ButtonWidget>("Carry").Text);
			// 1999 is not enough to teleport to t3, so the money is left as it was.
			Economy.money = 1999;
			Click("t3");
			Assert.Equal(1999, Economy.money);

			// Both stored waypoints must come back after saving and reopening the world.
			GameManager.SaveWorld();
			Reopen();
			Assert.Equal((new Vector3(1, 2, 3), new Vector3(7, 8, 9)), (Economy.Home1, Economy.Home3));
		}

		[Fact]
		public void HousesAreChargedAndBuiltAroundThePlayer()
		{
			Open(Money(2999), Position(10.7f, 64.2f, -3.5f));
			Click("S");
			Click("House");
			// The list has three entries, and index 2 is the one that cancels, as the later
			// Select(2) shows.
			Assert.Equal(new object[] { "小屋 3000", "大屋 50000", "取消" }, DialogsManager.Dialogs[0].Children.Find<ListPanelWidget>("ListSelectionDialog.List").Items);
			// 2999 is one short of the first entry's 3000, so the purchase is refused with a
			// printed message and no charge.
			Pointer.Select(0);
			Assert.Contains("你的钱不够", Output.ToString());
			Assert.Equal(2999, Economy.money);
			Click("House");
			Pointer.Select(2);
			Assert.Empty(DialogsManager.Dialogs);
			Assert.Equal(2999, Economy.money);

			// Exactly 3000 is enough and leaves 0.
			Economy.money = 3000;
			Click("House");
			Pointer.Select(0);
			Assert.Equal(0, Economy.money);
			SubsystemTerrain terrain = GameManager.Project.FindSubsystem<SubsystemTerrain>();
			Assert.Contains("购买成功", Output.ToString());
			// The house fills 8 cells. The expected keys show the position is truncated toward
			// zero, so z -3.5 gives -3, not -4, and the lowest layer sits at y 63, one below 64.2.
			Assert.Equal(8, terrain.Cells.Count);
			Assert.Equal(2, terrain.Cells[new Point3(10, 63, -3)]);
			Assert.Equal(3, terrain.Cells[new Point3(11, 64, -2)]);
		}
	}
}
