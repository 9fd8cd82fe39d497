/*
 * Tests the upgrade and skill shops, which charge player levels and money, and ComponentPower,
 * which turns bought levels and active skills into attack power, resilience and walking speed on
 * each frame. Buy clicks a shop button and confirms the first entry of the list that opens. The
 * skill test also follows durations and cooldowns across saving.
 */
using System.Linq;
using Engine;
using Engine.Input;
using Game;
using Xunit;
using static EconomyAPI.Tests.World;

namespace EconomyAPI.Tests
{
	public class PowerTests
	{
		static void Buy(string name)
		{
			Click(name);
			Assert.True(Pointer.Select(0));
		}

		[Fact]
		public void UpgradesCostLevelsAndComponentPowerAppliesThemWhileFed()
		{
			Open(Money(0), Level(10));
			Click("S");
			Click("Power");
			// Three attack upgrades take 9 of the 10 levels, 3 each, leaving 1, which is too
			// little for a fourth.
			Buy("AttackLevel");
			Buy("AttackLevel");
			Buy("AttackLevel");
			Assert.Equal((3, 1f), (Economy.AttackLevel, Player.PlayerData.Level));
			GameManager.Frame();
			Assert.False(Find<ButtonWidget>("AttackLevel").IsEnabled);
			Assert.Equal("3", Find<LabelWidget>("AttackLevelNumber").Text);
			Player.PlayerData.Level = 100;
			// SpeedLevel 20 is expected to block further speed upgrades even with 100 levels.
			Economy.SpeedLevel = 20;
			GameManager.Frame();
			Assert.True(Find<ButtonWidget>("AttackLevel").IsEnabled);
			Assert.False(Find<ButtonWidget>("SpeedLevel").IsEnabled);

			Economy.AttackLevel = 4;
			Economy.DefenseLevel = 2;
			GameManager.Frame();
			// With attack 4, defense 2 and speed 20, the values rise from the unfed ones checked
			// below: attack 10 to 15.4, resilience 1 to 5 and walk speed 2 to 5.5.
			Assert.Equal(15.4f, Player.ComponentMiner.AttackPower, 4);
			Assert.Equal(5f, Player.ComponentHealth.AttackResilience);
			Assert.Equal(5.5f, Player.Entity.FindComponent<ComponentLocomotion>().WalkSpeed, 4);
			// With no food, the upgrades stop applying and the base values return.
			Player.ComponentVitalStats.Food = 0f;
			GameManager.Frame();
			Assert.Equal((10f, 1f, 2f), (Player.ComponentMiner.AttackPower, Player.ComponentHealth.AttackResilience, Player.Entity.FindComponent<ComponentLocomotion>().WalkSpeed));
		}

		[Fact]
		public void SkillsAreBoughtThenUsedWithDurationsCooldownsAndEffects()
		{
			Open(Money(60000), Level(40) + Position(10, 64, 10) + Values("Health", Value("Health", "float", 0.5)) + Values("Flu", Value("FluDuration", "float", 10)),
				Creature(20, 64, 10) + Creature(100, 64, 10));
			Click("S");
			Click("Skill");
			string[] skills = { "SuperSpeed", "SuperRecover", "SuperDefense", "SuperStrength", "SuperBlast", "SuperShock" };
			// 4999 is one below the 5000 that each skill turns out to cost.
			Economy.money = 4999;
			GameManager.Frame();
			Assert.False(Find<ButtonWidget>("SuperSpeed").IsEnabled);
			Economy.money = 60000;
			foreach (string skill in skills)
			{
				Buy(skill);
			}
			// The six skills took 30000 and 30 levels, which is 5000 and 5 levels each.
			Assert.Equal((30000, 10f), (Economy.money, Player.PlayerData.Level));
			GameManager.Frame();
			Assert.False(Find<ButtonWidget>("SuperShock").IsEnabled);
			Click("S");
			Click("S");
			foreach (string skill in skills)
			{
				Click(skill);
			}
			GameManager.Frame();
			ComponentPower power = Player.Entity.FindComponent<ComponentPower>();
			// With skills active, walk speed 2 becomes 3.5 and attack 10 becomes 11.
			Assert.Equal(3.5f, Player.Entity.FindComponent<ComponentLocomotion>().WalkSpeed, 4);
			Assert.Equal(11f, Player.ComponentMiner.AttackPower);
			Assert.True(Player.ComponentHealth.Health > 0.5f);
			Assert.Equal(0f, Player.ComponentFlu.m_fluDuration);
			// A little under 11 seconds of defense remains after the frames already run.
			Assert.InRange(power.SuperDefenseTime, 10.5f, 10.99f);
			Assert.False(Player.GameWidget.Children.Find<ButtonWidget>("SuperShock").IsEnabled);
			var explosions = GameManager.Project.FindSubsystem<SubsystemExplosions>().Explosions;
			// The blast makes 8 explosions, the first at (18, 65, 10) with power 5. The creature
			// at x 20 drops to 0.835 health, while the one at x 100 is untouched.
			Assert.Equal(8, explosions.Count);
			Assert.Equal((new Point3(18, 65, 10), 5f), explosions[0]);
			float[] health = GameManager.Project.FindSubsystem<SubsystemCreatureSpawn>().Creatures.Where(c => c != Player)
				.Select(c => c.Entity.FindComponent<ComponentHealth>().Health).ToArray();
			Assert.Equal(0.835f, health[0], 4);
			Assert.Equal(1f, health[1]);

			GameManager.SaveWorld();
			Reopen();
			power = Player.Entity.FindComponent<ComponentPower>();
			// The shock cooldown is kept through saving and reopening.
			Assert.InRange(power.SuperShockCoolTime, 314.5f, 314.95f);
			// After 12 seconds, speed and attack are back at base. The shock button opens only
			// after 315 seconds in all, past the saved cooldown of at most 314.95.
			Wait(12);
			Assert.Equal((2f, 10f), (Player.Entity.FindComponent<ComponentLocomotion>().WalkSpeed, Player.ComponentMiner.AttackPower));
			Assert.False(Player.GameWidget.Children.Find<ButtonWidget>("SuperShock").IsEnabled);
			Wait(303);
			Assert.True(Player.GameWidget.Children.Find<ButtonWidget>("SuperShock").IsEnabled);
		}
	}
}
