/*
 * Per-entity component that, on each update, rebuilds the entity's combat and movement stats from
 * values captured at load plus upgrade levels read from the MyUpdate subsystem, then runs six
 * timed skills whose levels come from SubsystemSkill. Load must run first: it looks up the sibling
 * components and subsystems, records the unmodified stats, restores the skill timers from saved
 * values and finds or builds the six skill buttons on the player's game widget. Update turns
 * button clicks into a skill duration and cooldown, applies active skill effects on top of the
 * freshly rebuilt stats, and counts every timer down by game time. Save writes the timers back
 * under the same keys Load reads.
 */
using Engine;
using Game;
using GameEntitySystem;
using TemplatesDatabase;

namespace EconomyAPI
{
	public class ComponentPower : Component, IUpdateable
	{
		/// <summary>
		/// Stat values read once in Load; Update reassigns the live stats from these every frame,
		/// so upgrade and skill bonuses never compound.
		/// </summary>
		private float originalAttackPower;
		private float originalAttackResilience;
		private float originalJumpSpeed;
		private float originalWalkSpeed;
		private float originalAirCapacity;
		private float originalSwimSpeed;
		private float originalFireResilience;
		private float originalFallResilience;
		private ComponentMiner componentMiner;
		private ComponentHealth componentHealth;
		private ComponentLocomotion componentLocomotion;
		private ComponentVitalStats componentVitalStats;
		private ComponentPlayer componentPlayer;
		private SubsystemGameInfo subsystemGameInfo;
		private MyUpdate myUpdate;
		
		//技能相关
		public float SuperRecoverTime;
		/// <summary>
		/// Each skill has a remaining active time and a cooldown, both in game seconds, both public
		/// and persisted; a cooldown at or below zero means the skill is ready.
		/// </summary>
		public float SuperRecoverCoolTime;
		
		public float SuperSpeedTime;
		public float SuperSpeedCoolTime;
		
		public float SuperDefenseTime;
		public float SuperDefenseCoolTime;
		
		public float SuperStrengthTime;
		public float SuperStrengthCoolTime;
		
		/// <summary>
		/// Blast and shock act once at the moment of the click, so they keep only a cooldown.
		/// </summary>
		public float SuperBlastCoolTime;
		
		public float SuperShockCoolTime;
		
		
		private ButtonWidget SuperSpeedButton;
		private ButtonWidget SuperRecoverButton;
		private ButtonWidget SuperDefenseButton;
		private ButtonWidget SuperStrengthButton;
		private ButtonWidget SuperBlastButton;
		private ButtonWidget SuperShockButton;
		private ComponentLevel componentLevel;
		public SubsystemSkill subsystemSkill;
		private SubsystemTime subsystemTime;
		private ComponentBody componentBody;
		private SubsystemExplosions subsystemExplosions;

		public UpdateOrder UpdateOrder
		{
			get
			{
				return UpdateOrder.Default;
			}
		}
		
		/// <summary>
		/// Steps run in a fixed order: base stats rebuilt, button states refreshed, active skills
		/// applied, timers decremented, clicks handled. All timing uses SubsystemGameInfo's elapsed
		/// game-time delta rather than dt.
		/// </summary>
		public void Update(float dt)
		{
			// Stats are only touched while health is above zero; with no food left, every upgrade
			// bonus falls back to the captured originals.
			if (this.componentHealth.Health > 0f)
			{
				if (this.componentVitalStats.Food > 0f)
				{
					// Passive regeneration scales with elapsed game time: a 0.05 s step at
					// RecoverLevel 4 heals 0.05 × 0.0025 × 4 = 0.0005.
					this.componentHealth.Heal(this.subsystemGameInfo.TotalElapsedGameTimeDelta * 0.0025f * myUpdate.RecoverLevel);
					this.componentHealth.AttackResilience = this.originalAttackResilience + 2f * myUpdate.DefenseLevel;
					this.componentHealth.FireResilience = originalFireResilience + myUpdate.DefenseLevel;
					this.componentHealth.FallResilience = originalFallResilience + myUpdate.DefenseLevel;
					// Attack grows by 13.5% of the base per level, so AttackLevel 2 on a base of
					// 10 gives 10 × 1.27 = 12.7; the other stats add a flat amount per level.
					this.componentMiner.AttackPower = this.originalAttackPower * (1f + myUpdate.AttackLevel * 0.135f);
					this.componentHealth.AirCapacity = this.originalAirCapacity + myUpdate.WaterLevel * 3;
					this.componentLocomotion.SwimSpeed = this.originalSwimSpeed + 0.35f * myUpdate.WaterLevel;
					this.componentLocomotion.JumpSpeed = this.originalJumpSpeed + 0.25f * myUpdate.JumpLevel;
					this.componentLocomotion.WalkSpeed = this.originalWalkSpeed + 0.175f * myUpdate.SpeedLevel;
				}
				else
				{
					this.componentHealth.AttackResilience = this.originalAttackResilience;
					this.componentHealth.FireResilience = originalFireResilience;
					this.componentHealth.FallResilience = originalFallResilience;
					this.componentMiner.AttackPower = this.originalAttackPower;
					this.componentHealth.AirCapacity = this.originalAirCapacity;
					this.componentLocomotion.SwimSpeed = this.originalSwimSpeed;
					this.componentLocomotion.JumpSpeed = this.originalJumpSpeed;
					this.componentLocomotion.WalkSpeed = this.originalWalkSpeed;
				}
			}
			
			// A button unlocks once its cooldown reaches zero or below, and stays hidden until the
			// matching skill level is above zero.
			SuperSpeedButton.IsEnabled = this.SuperSpeedCoolTime <= 0f;
			SuperRecoverButton.IsEnabled = this.SuperRecoverCoolTime <= 0f;
			SuperDefenseButton.IsEnabled = this.SuperDefenseCoolTime <= 0f;
			SuperStrengthButton.IsEnabled = this.SuperStrengthCoolTime <= 0f;
			SuperBlastButton.IsEnabled = this.SuperBlastCoolTime <= 0f;
			SuperShockButton.IsEnabled = this.SuperShockCoolTime <= 0f;
			SuperSpeedButton.IsVisible = subsystemSkill.SuperSpeedLevel > 0;
			SuperRecoverButton.IsVisible = subsystemSkill.SuperRecoverLevel > 0;
			SuperDefenseButton.IsVisible = subsystemSkill.SuperDefenseLevel > 0;
			SuperStrengthButton.IsVisible = subsystemSkill.SuperStrengthLevel > 0;
			SuperBlastButton.IsVisible = subsystemSkill.SuperBlastLevel > 0;
			SuperShockButton.IsVisible = subsystemSkill.SuperShockLevel > 0;
			// Skill boosts are added after the stats were reassigned above, so each lasts only
			// this frame and is reapplied on every frame while the timer is positive;
			// SuperSpeedLevel 3 adds 4.5 to walk speed.
			if (SuperSpeedTime > 0)
			{
				componentLocomotion.WalkSpeed += subsystemSkill.SuperSpeedLevel * 1.5f;
				SuperSpeedTime -= subsystemGameInfo.TotalElapsedGameTimeDelta;
			}

			if (SuperRecoverTime > 0 && componentHealth.Health > 0)
			{
				// Heals 0.2 per game second and clears flu and sickness durations on every frame
				// the effect is active.
				componentHealth.Heal(0.2f * subsystemGameInfo.TotalElapsedGameTimeDelta);
				componentPlayer.ComponentFlu.m_fluDuration = 0;
				componentPlayer.ComponentSickness.m_sicknessDuration = 0;
				SuperRecoverTime -= subsystemGameInfo.TotalElapsedGameTimeDelta;
			}
			if (SuperStrengthTime > 0)
			{
				componentMiner.AttackPower += subsystemSkill.SuperStrengthLevel;
				SuperStrengthTime -= subsystemGameInfo.TotalElapsedGameTimeDelta;
			}
			if (SuperDefenseTime > 0)
			{
				SuperDefenseTime -= subsystemGameInfo.TotalElapsedGameTimeDelta;
			}
			
			// Cooldowns keep falling below zero with no floor; only their sign matters for
			// enabling buttons.
			SuperSpeedCoolTime -= subsystemGameInfo.TotalElapsedGameTimeDelta;
			SuperRecoverCoolTime -= subsystemGameInfo.TotalElapsedGameTimeDelta;
			SuperDefenseCoolTime -= subsystemGameInfo.TotalElapsedGameTimeDelta;
			SuperStrengthCoolTime -= subsystemGameInfo.TotalElapsedGameTimeDelta;
			SuperBlastCoolTime -= subsystemGameInfo.TotalElapsedGameTimeDelta;
			SuperShockCoolTime -= subsystemGameInfo.TotalElapsedGameTimeDelta;

			// Clicks are read after the countdown, so a new cooldown and duration start at full
			// value. For example, SuperSpeedLevel 4 gives a 260 s cooldown and 14 s of extra
			// speed.
			if (SuperSpeedButton.IsClicked)
			{
				SuperSpeedCoolTime = 280 - subsystemSkill.SuperSpeedLevel * 5;
				SuperSpeedTime = 10 + subsystemSkill.SuperSpeedLevel;
			}
			if (SuperRecoverButton.IsClicked)
			{
				SuperRecoverCoolTime = 250 - subsystemSkill.SuperRecoverLevel * 5;
				SuperRecoverTime = 10 + subsystemSkill.SuperRecoverLevel * 2;
			}
			if (SuperDefenseButton.IsClicked)
			{
				SuperDefenseCoolTime = 210 - subsystemSkill.SuperDefenseLevel * 3;
				SuperDefenseTime = 10 + subsystemSkill.SuperDefenseLevel;
			}
			if (SuperStrengthButton.IsClicked)
			{
				// Strength cooldown drops by 15 per level: level 10 gives a 250 s cooldown and 20
				// s of added attack power.
				SuperStrengthCoolTime = 400 - subsystemSkill.SuperStrengthLevel * 15;
				SuperStrengthTime = 10 + subsystemSkill.SuperStrengthLevel;
			}
			if (SuperBlastButton.IsClicked)
			{
				// Eight explosions ring the body one block above it, four on the axes at distance
				// 8 and four on the diagonals at (±7, ±7), each with strength SuperBlastLevel × 5,
				// for example 15 at level 3. The int casts truncate toward zero.
				SuperBlastCoolTime = 450 - subsystemSkill.SuperBlastLevel * 10;
				var v = componentBody.Position;
				subsystemExplosions.AddExplosion((int)(v.X + 8), (int)(v.Y + 1), (int)v.Z, subsystemSkill.SuperBlastLevel * 5, false, true);
				subsystemExplosions.AddExplosion((int)(v.X - 8), (int)(v.Y + 1), (int)v.Z, subsystemSkill.SuperBlastLevel * 5, false, true);
				subsystemExplosions.AddExplosion((int)v.X, (int)(v.Y + 1), (int)(v.Z + 8), subsystemSkill.SuperBlastLevel * 5, false, true);
				subsystemExplosions.AddExplosion((int)v.X, (int)(v.Y + 1), (int)(v.Z - 8), subsystemSkill.SuperBlastLevel * 5, false, true);
				subsystemExplosions.AddExplosion((int)(v.X + 7), (int)(v.Y + 1), (int)(v.Z - 7), subsystemSkill.SuperBlastLevel * 5, false, true);
				subsystemExplosions.AddExplosion((int)(v.X + 7), (int)(v.Y + 1), (int)(v.Z + 7), subsystemSkill.SuperBlastLevel * 5, false, true);
				subsystemExplosions.AddExplosion((int)(v.X - 7), (int)(v.Y + 1), (int)(v.Z - 7), subsystemSkill.SuperBlastLevel * 5, false, true);
				subsystemExplosions.AddExplosion((int)(v.X - 7), (int)(v.Y + 1), (int)(v.Z + 7), subsystemSkill.SuperBlastLevel * 5, false, true);
			}
			
			if (SuperShockButton.IsClicked)
			{
				SuperShockCoolTime = 330 - subsystemSkill.SuperShockLevel * 15;
				var v = componentBody.Position;
				// The box reaches 25 + level horizontally and 8 + level vertically from the body,
				// so at level 2 it spans ±27 by ±10.
				Point3 max = new Point3((int)(v.X + 25 + subsystemSkill.SuperShockLevel), (int)(v.Y + 8 + subsystemSkill.SuperShockLevel), (int)(v.Z + 25 + subsystemSkill.SuperShockLevel));
				Point3 min = new Point3((int)(v.X - 25 - subsystemSkill.SuperShockLevel), (int)(v.Y - 8 - subsystemSkill.SuperShockLevel), (int)(v.Z - 25 - subsystemSkill.SuperShockLevel));
				foreach (var creature in GameManager.Project.FindSubsystem<SubsystemCreatureSpawn>(true).Creatures)
				{
					if (!(creature is ComponentPlayer))
					{
						var creaturePosition = creature.ComponentBody.Position;
						// The bounds test is strict, so a creature lying exactly on a face is not
						// hit. Each creature inside takes SuperShockLevel × 3.3 damage, for
						// example 6.6 at level 2, credited to this player's creature.
						if (creaturePosition.X < max.X && creaturePosition.Y < max.Y && creaturePosition.Z < max.Z && creaturePosition.X > min.X && creaturePosition.Y > min.Y && creaturePosition.Z > min.Z)
						{
							ComponentMiner.AttackBody(creature.ComponentBody, componentPlayer.ComponentMiner.ComponentCreature, componentPlayer.ComponentBody.Position , creaturePosition, subsystemSkill.SuperShockLevel * 3.3f, true);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Components must be found before their current values are stored as originals, because
		/// Update rebuilds every stat from these captures.
		/// </summary>
		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			componentMiner = base.Entity.FindComponent<ComponentMiner>();
			componentHealth = base.Entity.FindComponent<ComponentHealth>();
			componentLocomotion = base.Entity.FindComponent<ComponentLocomotion>();
			componentVitalStats = base.Entity.FindComponent<ComponentVitalStats>();
			subsystemGameInfo = base.Project.FindSubsystem<SubsystemGameInfo>();
			myUpdate = base.Project.FindSubsystem<MyUpdate>();
			
			originalAttackPower = this.componentMiner.AttackPower;
			originalAttackResilience = this.componentHealth.AttackResilience;
			originalFallResilience = this.componentHealth.FallResilience;
			originalFireResilience = this.componentHealth.FireResilience;
			originalJumpSpeed = this.componentLocomotion.JumpSpeed;
			originalWalkSpeed = this.componentLocomotion.WalkSpeed;
			originalAirCapacity = this.componentHealth.AirCapacity;
			originalSwimSpeed = this.componentLocomotion.SwimSpeed;
			
			componentPlayer = base.Entity.FindComponent<ComponentPlayer>();
			componentLevel = base.Entity.FindComponent<ComponentLevel>();
			subsystemSkill = base.Project.FindSubsystem<SubsystemSkill>();
			subsystemExplosions = base.Project.FindSubsystem<SubsystemExplosions>();
			subsystemTime = base.Project.FindSubsystem<SubsystemTime>();
			componentBody = base.Entity.FindComponent<ComponentBody>();

			// Missing keys default to 0, so a new entity starts with every skill ready and none
			// active.
			SuperRecoverTime = valuesDictionary.GetValue<float>("SuperRecoverTime", 0f);
			SuperRecoverCoolTime = valuesDictionary.GetValue<float>("SuperRecoverCoolTime", 0f);
			
			SuperSpeedTime = valuesDictionary.GetValue<float>("SuperSpeedTime", 0f);
			SuperSpeedCoolTime = valuesDictionary.GetValue<float>("SuperSpeedCoolTime", 0f);
			
			SuperDefenseTime = valuesDictionary.GetValue<float>("SuperDefenseTime", 0f);
			SuperDefenseCoolTime = valuesDictionary.GetValue<float>("SuperDefenseCoolTime", 0f);
			
			SuperStrengthTime = valuesDictionary.GetValue<float>("SuperStrengthTime", 0f);
			SuperStrengthCoolTime = valuesDictionary.GetValue<float>("SuperStrengthCoolTime", 0f);
			
			SuperBlastCoolTime = valuesDictionary.GetValue<float>("SuperBlastCoolTime", 0f);

			SuperShockCoolTime = valuesDictionary.GetValue<float>("SuperShockCoolTime", 0f);

			// Panel that receives the generated button columns when the lookup below fails.
			var hotBar = componentPlayer.GameWidget.Children.Find<StackPanelWidget>("MoreContents", true);
			
			// If any one lookup throws, the catch replaces all six buttons with new 60×60 bevelled
			// buttons that carry the same names the lookup searches for. The right column holds
			// recover, defense and blast, the left holds speed, strength and shock, and both
			// columns go into MoreContents.
			try
			{
				SuperRecoverButton = componentPlayer.GameWidget.Children.Find<ButtonWidget>("SuperRecover", true);
				SuperSpeedButton = componentPlayer.GameWidget.Children.Find<ButtonWidget>("SuperSpeed", true);
				SuperDefenseButton = componentPlayer.GameWidget.Children.Find<ButtonWidget>("SuperDefense", true);
				SuperStrengthButton = componentPlayer.GameWidget.Children.Find<ButtonWidget>("SuperStrength", true);
				SuperBlastButton = componentPlayer.GameWidget.Children.Find<ButtonWidget>("SuperBlast", true);
				SuperShockButton = componentPlayer.GameWidget.Children.Find<ButtonWidget>("SuperShock", true);
			}
			catch
			{
				this.SuperRecoverButton = new BevelledButtonWidget {Name = "SuperRecover", Text = "恢", Size = new Vector2(60f, 60f), IsEnabled = true};
				this.SuperSpeedButton = new BevelledButtonWidget { Name = "SuperSpeed", Text = "速", Size = new Vector2(60f, 60f), IsEnabled = true};
				this.SuperDefenseButton = new BevelledButtonWidget { Name = "SuperDefense", Text = "防", Size = new Vector2(60f, 60f), IsEnabled = true};
				this.SuperStrengthButton = new BevelledButtonWidget { Name = "SuperStrength", Text = "力", Size = new Vector2(60f, 60f), IsEnabled = true};
				this.SuperBlastButton = new BevelledButtonWidget { Name = "SuperBlast", Text = "爆", Size = new Vector2(60f, 60f), IsEnabled = true};
				this.SuperShockButton = new BevelledButtonWidget { Name = "SuperShock", Text = "冲", Size = new Vector2(60f, 60f), IsEnabled = true};
				StackPanelWidget stackPanelRight = new StackPanelWidget
				{
					Direction = LayoutDirection.Vertical,
					HorizontalAlignment = WidgetAlignment.Far,
					VerticalAlignment = WidgetAlignment.Far,
					IsHitTestVisible = false
				};
				StackPanelWidget stackPanelLeft = new StackPanelWidget
				{
					Direction = LayoutDirection.Vertical,
					HorizontalAlignment = WidgetAlignment.Far,
					VerticalAlignment = WidgetAlignment.Far,
					IsHitTestVisible = false
				};
				stackPanelRight.Children.Add(SuperRecoverButton);
				stackPanelRight.Children.Add(SuperDefenseButton);
				stackPanelRight.Children.Add(SuperBlastButton);
				stackPanelLeft.Children.Add(SuperSpeedButton);
				stackPanelLeft.Children.Add(SuperStrengthButton);
				stackPanelLeft.Children.Add(SuperShockButton);
				hotBar.Children.Add(stackPanelRight, stackPanelLeft);
			}
		}

		/// <summary>
		/// Writes exactly the keys Load reads, so active times and cooldowns resume where they
		/// stopped after a reload.
		/// </summary>
		public override void Save(ValuesDictionary valuesDictionary, EntityToIdMap entityToIdMap)
		{
			valuesDictionary.SetValue<float>("SuperRecoverTime", SuperRecoverTime);
			valuesDictionary.SetValue<float>("SuperRecoverCoolTime", SuperRecoverCoolTime);
			
			valuesDictionary.SetValue<float>("SuperSpeedTime", SuperSpeedTime);
			valuesDictionary.SetValue<float>("SuperSpeedCoolTime", SuperSpeedCoolTime);
			
			valuesDictionary.SetValue<float>("SuperDefenseTime", SuperDefenseTime);
			valuesDictionary.SetValue<float>("SuperDefenseCoolTime", SuperDefenseCoolTime);
			
			valuesDictionary.SetValue<float>("SuperStrengthTime", SuperStrengthTime);
			valuesDictionary.SetValue<float>("SuperStrengthCoolTime", SuperStrengthCoolTime);
			
			valuesDictionary.SetValue<float>("SuperBlastCoolTime", SuperBlastCoolTime);

			valuesDictionary.SetValue<float>("SuperShockCoolTime", SuperShockCoolTime);
			base.Save(valuesDictionary, entityToIdMap);
		}
	}
}
