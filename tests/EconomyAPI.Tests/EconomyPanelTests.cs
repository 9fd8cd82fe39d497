/*
 * Tests the economy panel opened with S: dragging stacks into its sell, repair and gambling slots,
 * the prices it shows and the actions behind its buttons, plus the paid heal on H. Money and
 * inventory come from the world file written by Open. Money() reads the player's money component,
 * whose slots hold what was dragged in.
 */
using Engine.Input;
using Game;
using Xunit;
using static EconomyAPI.Tests.World;

namespace EconomyAPI.Tests
{
	public class EconomyPanelTests
	{
		[Fact]
		public void SOpensAndClosesThePanelWithItsPrices()
		{
			Open(Money(2000), Slots((6, 2, 10), (7, 4194424, 1)));
			Click("S");
			Assert.IsType<EconomyWidget>(Player.ComponentGui.ModalPanelWidget);
			// 4194424 equals 120 | 256 << 14, the first repair case below, so its repair is priced
			// at 25$.
			Pointer.Drag(6, "SellSlot", 10);
			Pointer.Drag(7, "RepairSlot", 1);
			Assert.Equal("2000$", Find<LabelWidget>("Money").Text);
			// Ten of item 2 sell at 5 each, shown as 50$.
			Assert.Equal("50$", Find<LabelWidget>("sellMoney").Text);
			Assert.Equal("25$", Find<LabelWidget>("RepairMoney").Text);
			// Find with a null name returns the first slot widget that has no name; in the grid,
			// that widget is bound to inventory slot 6.
			Assert.Equal(6, Find<GridPanelWidget>("InventoryGrid").Children.Find<InventorySlotWidget>(null).SlotIndex);
			Click("S");
			Assert.Null(Player.ComponentGui.ModalPanelWidget);
		}

		[Fact]
		public void SellTakesOnlyPricedItemsAndPaysPriceTimesCount()
		{
			Open(Money(100), Slots((6, 2, 10), (9, 7, 5)));
			Click("S");
			// Drag returns how many items moved. Item 7 has no price and is refused by the sell
			// slot, and item 2 is refused by the repair slot, while the gambling slot takes item
			// 7.
			Assert.Equal(0, Pointer.Drag(9, "SellSlot", 5));
			Assert.Equal(0, Pointer.Drag(6, "RepairSlot", 1));
			Assert.Equal(1, Pointer.Drag(9, "GamblingSlot", 1));
			Assert.False(Find<ButtonWidget>("Sell").IsEnabled);
			Assert.Equal(10, Pointer.Drag(6, "SellSlot", 10));
			Click("Sell");
			// 100 plus 10 times 5.
			Assert.Equal(150, Economy.money);
			Assert.Equal(0, Money().SlotItemCount(Money().SellSlotIndex));
			GameManager.Frame();
			Assert.False(Find<ButtonWidget>("Sell").IsEnabled);
		}

		/// <summary>
		/// Each case gives the damaged value, the value after repair and the price. Traced: 120
		/// with data 256 comes back as plain 120; 203 loses its 3 &lt;&lt; 10 bits and its data 1 |
		/// 5 &lt;&lt; 8 becomes 1; 960 with data 1 &lt;&lt; 10 | 7 keeps only 1 &lt;&lt; 10,
		/// written as 1 &lt;&lt; 24; 121 with data 4 stays as it is and costs 30 through the entry
		/// added below.
		/// </summary>
		[Theory]
		[InlineData(120 | 256 << 14, 120, 25)]
		[InlineData(203 | 3 << 10 | (1 | 5 << 8) << 14, 203 | 1 << 14, 50)]
		[InlineData(960 | (1 << 10 | 7) << 14, 960 | 1 << 24, 100)]
		[InlineData(121 | 4 << 14, 121 | 4 << 14, 30)]
		public void RepairChargesAndGivesTheItemBackByItsBranch(int damaged, int repaired, int price)
		{
			// A price entry with data set for contents that are neither 203 nor above 950.
			EBlockData entry = new EBlockData(121, 0, 4, 0, 0, 30);
			// The entry is added for this test only and removed in finally, because the table is
			// static and shared by later tests.
			EBlocksManager.EBlocksDatas.Add(entry);
			try
			{
				Open(Money(price), Slots((6, damaged, 1)));
				Click("S");
				Assert.Equal(1, Pointer.Drag(6, "RepairSlot", 1));
				// With money equal to the price the button is expected to be disabled; price + 1
				// leaves exactly 1 after the repair.
				Assert.False(Find<ButtonWidget>("Repair").IsEnabled);
				Economy.money = price + 1;
				Click("Repair");
				Assert.Equal(1, Economy.money);
				Assert.Equal(repaired, Money().GetSlotValue(Money().RepairSlotIndex));
				Assert.Equal(1, Money().SlotItemCount(Money().RepairSlotIndex));
			}
			finally
			{
				EBlocksManager.EBlocksDatas.Remove(entry);
			}
		}

		[Fact]
		public void GambleWaitsFiftySecondsCostsFiftyAndDoublesOrClears()
		{
			Open(Money(49), Slots((6, 3, 8), (7, 2, 20)));
			Click("S");
			Pointer.Drag(6, "GamblingSlot", 8);
			// 45 seconds is still inside the 50-second wait, so a click with 100 charges nothing.
			Wait(45);
			Economy.money = 100;
			Click("Gambling");
			Assert.Equal(100, Economy.money);
			// After 51 seconds the wait is over, but 49 is below the cost of 50.
			Wait(6);
			Economy.money = 49;
			Click("Gambling");
			Assert.Equal(49, Economy.money);
			Economy.money = 100;
			Click("Gambling");
			Assert.Equal(50, Economy.money);
			// The stack of 8 either doubles to 16 or is cleared, and the label says which.
			int count = Money().SlotItemCount(Money().GamblingSlotIndex);
			Assert.Equal(count == 16 ? "花了50$,中奖" : "花了50$,没中", Find<LabelWidget>("GamblingText").Text);
			Assert.Contains(count, new[] { 0, 16 });

			Money().RemoveItems(Money().GamblingSlotIndex);
			Pointer.Drag(7, "GamblingSlot", 20);
			// Straight after a gamble, a new stack can be dragged in, but the click charges
			// nothing.
			Click("Gambling");
			Assert.Equal(50, Economy.money);
		}

		[Fact]
		public void PaidHealNeeds1500AndRestoresThePlayer()
		{
			Open(Money(1499), Values("Health", Value("Health", "float", 0.2)) + Values("VitalStats", Value("Food", "float", 0.1), Value("Sleep", "float", 0.3), Value("Wetness", "float", 0.5))
				+ Values("Flu", Value("FluDuration", "float", 60)) + Values("Sickness", Value("SicknessDuration", "float", 90)));
			// 1499 is below 1500, so H leaves health at 0.2.
			Click("H");
			Assert.Equal(0.2f, Player.ComponentHealth.Health);
			Economy.money = 1500;
			// A satiation entry is set so that the heal can be seen emptying it.
			Player.ComponentVitalStats.m_satiation[5] = 1f;
			Click("H");
			Assert.Equal(0, Economy.money);
			// The heal sets health to 1, air to 2, food, sleep and stamina to 1, wetness to 0 and
			// temperature to 10, and ends flu and sickness.
			Assert.Equal((1f, 2f, 1f, 1f, 1f, 0f, 10f), (Player.ComponentHealth.Health, Player.ComponentHealth.Air, Player.ComponentVitalStats.Food,
				Player.ComponentVitalStats.Sleep, Player.ComponentVitalStats.Stamina, Player.ComponentVitalStats.Wetness, Player.ComponentVitalStats.Temperature));
			Assert.Empty(Player.ComponentVitalStats.m_satiation);
			Assert.Equal(0f, Player.ComponentFlu.m_fluDuration + Player.ComponentSickness.m_sicknessDuration);
			Assert.Contains("治疗成功，花费1500$", Output.ToString());
		}
	}
}
