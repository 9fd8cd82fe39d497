// A plain stand-in of the game's subsystems and components that the mod uses: not the game's own code.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Engine;
using GameEntitySystem;
using TemplatesDatabase;

namespace Game
{
	public class SubsystemTime : Subsystem
	{
		public double GameTime;
	}

	public class SubsystemGameInfo : Subsystem
	{
		public float TotalElapsedGameTimeDelta;
	}

	public class SubsystemTerrain : Subsystem
	{
		public ConcurrentDictionary<Point3, int> Cells = new ConcurrentDictionary<Point3, int>();

		public void ChangeCell(int x, int y, int z, int value) => Cells[new Point3(x, y, z)] = value;
	}

	public class SubsystemPickables : Subsystem
	{
		public List<(int Value, int Count, Vector3 Position)> Pickables = new List<(int, int, Vector3)>();

		/// <summary>
		/// Velocity and the stuck matrix are ignored and the pickable is only recorded, unlike the
		/// game, where a new pickable starts with the given velocity.
		/// </summary>
		public void AddPickable(int value, int count, Vector3 position, Vector3? velocity, Matrix? stuckMatrix) => Pickables.Add((value, count, position));
	}

	public class SubsystemExplosions : Subsystem
	{
		public List<(Point3 Point, float Pressure)> Explosions = new List<(Point3, float)>();

		/// <summary>
		/// Only the point and pressure are recorded: no blocks or bodies are harmed, and the
		/// incendiary and sound flags are ignored. In the game, an explosion damages its
		/// surroundings.
		/// </summary>
		public void AddExplosion(int x, int y, int z, float pressure, bool isIncendiary, bool noExplosionSound) => Explosions.Add((new Point3(x, y, z), pressure));
	}

	public class SubsystemBlockEntities : Subsystem
	{
		public ComponentBlockEntity GetBlockEntity(int x, int y, int z)
		{
			return Project.Entities.Select(e => e.FindComponent<ComponentBlockEntity>()).FirstOrDefault(b => b != null && b.Coordinates == new Point3(x, y, z));
		}
	}

	public class SubsystemCreatureSpawn : Subsystem
	{
		public IEnumerable<ComponentCreature> Creatures => Project.Entities.Select(e => e.FindComponent<ComponentCreature>()).Where(c => c != null);
	}

	public class ComponentBlockEntity : Component
	{
		public Point3 Coordinates;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap) => Coordinates = valuesDictionary.GetValue<Point3>("Coordinates");

		public override void Save(ValuesDictionary valuesDictionary, EntityToIdMap entityToIdMap) => valuesDictionary.SetValue("Coordinates", Coordinates);
	}

	public class ComponentBody : Component
	{
		public Vector3 Position;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap) => Position = valuesDictionary.GetValue("Position", Vector3.Zero);

		public override void Save(ValuesDictionary valuesDictionary, EntityToIdMap entityToIdMap) => valuesDictionary.SetValue("Position", Position);
	}

	public class ComponentHealth : Component
	{
		public float Health;
		public float Air = 1f;
		public float AttackResilience;
		public float FireResilience;
		public float FallResilience;
		public float AirCapacity;

		public void Heal(float amount)
		{
			if (amount > 0f && Health > 0f)
			{
				Health = Math.Min(Health + amount, 1f);
			}
		}

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			Health = valuesDictionary.GetValue("Health", 1f);
			AttackResilience = valuesDictionary.GetValue<float>("AttackResilience");
			FireResilience = valuesDictionary.GetValue<float>("FireResilience");
			FallResilience = valuesDictionary.GetValue<float>("FallResilience");
			AirCapacity = valuesDictionary.GetValue<float>("AirCapacity");
		}

		public override void Save(ValuesDictionary valuesDictionary, EntityToIdMap entityToIdMap) => valuesDictionary.SetValue("Health", Health);
	}

	public class ComponentVitalStats : Component
	{
		public float Food;
		public float Sleep;
		public float Stamina;
		public float Wetness;
		public float Temperature;
		public Dictionary<int, float> m_satiation = new Dictionary<int, float>();

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			Food = valuesDictionary.GetValue("Food", 1f);
			Sleep = valuesDictionary.GetValue("Sleep", 1f);
			Stamina = valuesDictionary.GetValue("Stamina", 1f);
			Wetness = valuesDictionary.GetValue("Wetness", 0f);
			Temperature = valuesDictionary.GetValue("Temperature", 12f);
		}

		public override void Save(ValuesDictionary valuesDictionary, EntityToIdMap entityToIdMap)
		{
			valuesDictionary.SetValue("Food", Food);
			valuesDictionary.SetValue("Sleep", Sleep);
			valuesDictionary.SetValue("Stamina", Stamina);
			valuesDictionary.SetValue("Wetness", Wetness);
			valuesDictionary.SetValue("Temperature", Temperature);
		}
	}

	public class ComponentFlu : Component
	{
		public float m_fluDuration;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap) => m_fluDuration = valuesDictionary.GetValue("FluDuration", 0f);

		public override void Save(ValuesDictionary valuesDictionary, EntityToIdMap entityToIdMap) => valuesDictionary.SetValue("FluDuration", m_fluDuration);
	}

	public class ComponentSickness : Component
	{
		public float m_sicknessDuration;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap) => m_sicknessDuration = valuesDictionary.GetValue("SicknessDuration", 0f);

		public override void Save(ValuesDictionary valuesDictionary, EntityToIdMap entityToIdMap) => valuesDictionary.SetValue("SicknessDuration", m_sicknessDuration);
	}

	public class ComponentLocomotion : Component
	{
		public float WalkSpeed;
		public float JumpSpeed;
		public float SwimSpeed;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			WalkSpeed = valuesDictionary.GetValue<float>("WalkSpeed");
			JumpSpeed = valuesDictionary.GetValue<float>("JumpSpeed");
			SwimSpeed = valuesDictionary.GetValue<float>("SwimSpeed");
		}
	}

	public class ComponentMiner : Component
	{
		public float AttackPower;
		public ComponentCreature ComponentCreature;
		public ComponentInventory Inventory;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			AttackPower = valuesDictionary.GetValue<float>("AttackPower");
			ComponentCreature = Entity.FindComponent<ComponentCreature>(true);
			Inventory = Entity.FindComponent<ComponentInventory>(true);
		}

		// The target loses the attack power divided by its attack resilience.
		public static void AttackBody(ComponentBody target, ComponentCreature attacker, Vector3 hitPoint, Vector3 hitDirection, float attackPower, bool isMeleeAttack)
		{
			// Only health changes in this stub, and the attacker, hit point, direction and melee
			// flag go unused. The game also pushes the hit body and passes the attacker on with
			// the injury.
			ComponentHealth health = target.Entity.FindComponent<ComponentHealth>(true);
			health.Health = Math.Max(health.Health - attackPower / health.AttackResilience, 0f);
		}
	}

	public class ComponentCreature : Component
	{
		public ComponentBody ComponentBody;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap) => ComponentBody = Entity.FindComponent<ComponentBody>(true);
	}

	public class PlayerData
	{
		public float Level;
	}

	public class ComponentLevel : Component
	{
	}

	// Holds the player's HUD: a canvas ControlsContainer and a stack panel MoreContents.
	public class ComponentPlayer : ComponentCreature
	{
		public CanvasWidget GameWidget;
		public PlayerData PlayerData;
		public ComponentGui ComponentGui;
		public ComponentHealth ComponentHealth;
		public ComponentVitalStats ComponentVitalStats;
		public ComponentFlu ComponentFlu;
		public ComponentSickness ComponentSickness;
		public ComponentMiner ComponentMiner;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			base.Load(valuesDictionary, idToEntityMap);
			PlayerData = new PlayerData { Level = valuesDictionary.GetValue("Level", 1f) };
			GameWidget = new CanvasWidget();
			GameWidget.Children.Add(new CanvasWidget { Name = "ControlsContainer" }, new StackPanelWidget { Name = "MoreContents" });
			ComponentGui = Entity.FindComponent<ComponentGui>(true);
			ComponentHealth = Entity.FindComponent<ComponentHealth>(true);
			ComponentVitalStats = Entity.FindComponent<ComponentVitalStats>(true);
			ComponentFlu = Entity.FindComponent<ComponentFlu>(true);
			ComponentSickness = Entity.FindComponent<ComponentSickness>(true);
			ComponentMiner = Entity.FindComponent<ComponentMiner>(true);
		}

		public override void Save(ValuesDictionary valuesDictionary, EntityToIdMap entityToIdMap) => valuesDictionary.SetValue("Level", PlayerData.Level);
	}

	public class ComponentGui : Component
	{
		public Widget ModalPanelWidget { get; set; }

		/// <summary>
		/// Writes the text to the console and ignores colour, blinking and sound, whereas the game
		/// shows the message on screen.
		/// </summary>
		public void DisplaySmallMessage(string text, Color color, bool blinking, bool playNotificationSound) => Console.WriteLine("消息: " + text);
	}

	// Slots of value and count; a slot takes up to its block's MaxStacking.
	public class ComponentInventoryBase : Component
	{
		public class Slot
		{
			public int Value;
			public int Count;
		}

		public List<Slot> m_slots = new List<Slot>();

		public int SlotsCount => m_slots.Count;

		public virtual int GetSlotValue(int slotIndex) => m_slots[slotIndex].Value;

		public virtual int GetSlotCount(int slotIndex) => m_slots[slotIndex].Count;

		public virtual int GetSlotCapacity(int slotIndex, int value) => BlocksManager.Blocks[Terrain.ExtractContents(value)].MaxStacking;

		public virtual void AddSlotItems(int slotIndex, int value, int count)
		{
			Slot slot = m_slots[slotIndex];
			if (slot.Count == 0)
			{
				slot.Value = value;
			}
			if (slot.Value == value)
			{
				slot.Count += count;
			}
		}

		public virtual int RemoveSlotItems(int slotIndex, int count)
		{
			Slot slot = m_slots[slotIndex];
			count = Math.Min(count, slot.Count);
			slot.Count -= count;
			if (slot.Count == 0)
			{
				slot.Value = 0;
			}
			return count;
		}

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			ValuesDictionary slots = valuesDictionary.GetValue("Slots", new ValuesDictionary());
			for (int i = 0; i < valuesDictionary.GetValue<int>("SlotsCount"); i++)
			{
				ValuesDictionary slot = slots.GetValue<ValuesDictionary>("Slot" + i, null);
				m_slots.Add(new Slot { Value = slot?.GetValue<int>("Contents") ?? 0, Count = slot?.GetValue<int>("Count") ?? 0 });
			}
		}

		public override void Save(ValuesDictionary valuesDictionary, EntityToIdMap entityToIdMap)
		{
			ValuesDictionary slots = new ValuesDictionary();
			for (int i = 0; i < m_slots.Count; i++)
			{
				if (m_slots[i].Count > 0)
				{
					ValuesDictionary slot = new ValuesDictionary();
					slot.SetValue("Contents", m_slots[i].Value);
					slot.SetValue("Count", m_slots[i].Count);
					slots.SetValue("Slot" + i, slot);
				}
			}
			valuesDictionary.SetValue("Slots", slots);
		}
	}

	public class ComponentInventory : ComponentInventoryBase
	{
	}

	public class ComponentChest : ComponentInventoryBase
	{
	}
}
