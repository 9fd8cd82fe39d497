/*
 * Tests what opening a world sets up: the mod's subsystems and components, the HUD buttons, the
 * price lookup, saving and loading of economy state, and the public money calls. Each test writes
 * its own world, so values start from what Open was given.
 */
using System.Linq;
using Game;
using GameEntitySystem;
using TemplatesDatabase;
using Xunit;
using static EconomyAPI.Tests.World;

namespace EconomyAPI.Tests
{
	public class StartTests
	{
		[Fact]
		public void OpeningAWorldCreatesTheModFromItsDatabaseAndShowsTheHud()
		{
			Project project = Open(Money(10));
			Assert.NotNull(project.FindSubsystem<MyUpdate>());
			Assert.NotNull(project.FindSubsystem<SubsystemSkill>());
			Assert.Equal(3, Money().SlotsCount);
			Assert.NotNull(Player.Entity.FindComponent<ComponentPower>());
			Assert.True(TextureAtlasManager.Subtextures.ContainsKey("Textures/EconomyAtlas/EconomyButton"));
			// The controls container holds a single stack panel with S and then C.
			Assert.Equal(new[] { "S", "C" }, Player.GameWidget.Children.Find<CanvasWidget>("ControlsContainer").Children.OfType<StackPanelWidget>().Single().Children.Select(b => b.Name));
			StackPanelWidget more = Player.GameWidget.Children.Find<StackPanelWidget>("MoreContents");
			Assert.Equal("H", more.Children.First().Name);
			foreach (string skill in new[] { "SuperSpeed", "SuperRecover", "SuperDefense", "SuperStrength", "SuperBlast", "SuperShock" })
			{
				Assert.False(more.Children.Find<ButtonWidget>(skill).IsVisible);
			}
		}

		[Fact]
		public void PriceTableMatchesByTheRulesOfIsSame()
		{
			Open(Money(0));
			// Item 2 is priced at 10 whatever the other two numbers are.
			Assert.Equal(10, EBlocksManager.GetEBlockData(2, 7, 9).money);
			Assert.Equal(20, EBlocksManager.GetEBlockData(3, 5, 0).money);
			// For item 3 the second number picks the entry: 5 gives 20 and 2 gives 18.
			Assert.Equal(18, EBlocksManager.GetEBlockData(3, 2, 0).money);
			Assert.Equal(30, EBlocksManager.GetEBlockData(5).money);
			// Item 5 is priced only when the second number is 0; with 1 it falls back to the
			// default entry.
			Assert.Same(EBlocksManager.DefaultEBlockData, EBlocksManager.GetEBlockData(5, 1, 0));
			// For 203, the data bits from 8 up are ignored, so 1 | 5 << 8 matches data 1 at 200,
			// while data 2 has its own price of 300.
			Assert.Equal(200, EBlocksManager.GetEBlockData(203, 0, 1 | 5 << 8).money);
			Assert.Equal(300, EBlocksManager.GetEBlockData(203, 0, 2).money);
			// For 960, the 7 in the low bits is ignored but 1 << 10 must match, so 2 << 10 gets
			// the default.
			Assert.Equal(500, EBlocksManager.GetEBlockData(960, 0, 1 << 10 | 7).money);
			Assert.Same(EBlocksManager.DefaultEBlockData, EBlocksManager.GetEBlockData(960, 0, 2 << 10));
			Assert.Same(EBlocksManager.DefaultEBlockData, EBlocksManager.GetEBlockData(7));
			Assert.Same(EBlocksManager.DefaultEBlockData, EBlocksManager.GetEBlockData(0));
			// The default entry used for unpriced items has every price at 0.
			Assert.Equal(0, EBlocksManager.DefaultEBlockData.money + EBlocksManager.DefaultEBlockData.sellMoney + EBlocksManager.DefaultEBlockData.repairMoney);
		}

		[Fact]
		public void SavingKeepsMoneyHomesUpgradesAndSkills()
		{
			Open(Money(1234, Value("Home1", "Vector3", "1,2,3.5"), Value("SpeedLevel", "int", 2))
				+ Values("SubsystemSkill", Value("SuperSpeedLevel", "int", 3)));
			GameManager.SaveWorld();
			Project project = Reopen();
			Assert.Equal(1234, Economy.money);
			Assert.Equal(new Engine.Vector3(1, 2, 3.5f), Economy.Home1);
			Assert.Equal(2, Economy.SpeedLevel);
			Assert.Equal(3, project.FindSubsystem<SubsystemSkill>().SuperSpeedLevel);

			// A world opened with no saved subsystems starts from zeros, so no state carries over
			// from the previous world.
			project = Open("");
			Assert.Equal(0, Economy.money + Economy.SpeedLevel + project.FindSubsystem<SubsystemSkill>().SuperSpeedLevel);
			Assert.Equal(Engine.Vector3.Zero, Economy.Home1);
		}

		[Fact]
		public void PublicMoneyCallsFollowTheirRules()
		{
			Open(Money(100));
			// ConsumeMoney refuses more than the balance and allows exactly all of it.
			Assert.False(Economy.ConsumeMoney(101));
			Assert.Equal(100, Economy.money);
			Assert.True(Economy.ConsumeMoney(100));
			Assert.Equal(0, Economy.money);
			Assert.True(Economy.AddMoney(50));
			Assert.Equal(50, Economy.money);
			// SetMoney refuses -1 and 1000000001 but takes 1000000000.
			Assert.False(Economy.SetMoney(-1));
			Assert.False(Economy.SetMoney(1000000001));
			Assert.Equal(50, Economy.money);
			Assert.True(Economy.SetMoney(1000000000));
			// AddMoney from 1000000000 still succeeds and reaches 1000000001, but one more add is
			// refused.
			Assert.True(Economy.AddMoney(1));
			Assert.False(Economy.AddMoney(1));
			Assert.Equal(1000000001, Economy.money);
			// With a negative balance, AddMoney fails and sets money to 0.
			Economy.money = -5;
			Assert.False(Economy.AddMoney(10));
			Assert.Equal(0, Economy.money);
		}
	}
}
