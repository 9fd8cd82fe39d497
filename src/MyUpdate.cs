/*
 * Holds per-world economy and progression state on a subsystem: the money balance, six saved home
 * positions and six upgrade levels. Load reads each value from the world's ValuesDictionary with
 * zero defaults, and Save writes each back under the same key, so a key renamed in one must be
 * renamed in the other. Update does nothing per frame. The panels read these public fields
 * directly, and EconomyWidget changes money through ConsumeMoney and AddMoney.
 */
using System.Collections.Generic;
using Engine;
using GameEntitySystem;
using TemplatesDatabase;
using Game;

namespace EconomyAPI
{
    public class MyUpdate : Subsystem, IUpdateable
    {
        public SubsystemBlockEntities subsystemBlockEntities;
        public List<Entity> blockEntities = new List<Entity>();
        public List<Entity> Entities = new List<Entity>();
        public int money;
        public Vector3 Home1;
        public Vector3 Home2;
        public Vector3 Home3;
        public Vector3 Home4;
        public Vector3 Home5;
        public Vector3 Home6;
        public int SpeedLevel;
        public int JumpLevel;
        public int RecoverLevel;
        public int AttackLevel;
        public int DefenseLevel;
        public int WaterLevel;
        public SubsystemTime subsystemTime;
        public double loadGameTime;

        public UpdateOrder UpdateOrder
        {
            get
            {
                return UpdateOrder.Default;
            }
        }
        public void Update(float dt)
        {
        }

        public override void Load(ValuesDictionary valuesDictionary)
        {
            this.subsystemBlockEntities = base.Project.FindSubsystem<SubsystemBlockEntities>(true);
            this.subsystemTime = base.Project.FindSubsystem<SubsystemTime>();
            // The game time at load is kept so EconomyWidget can hold off gambling until more than
            // 50 units of game time have passed in this session.
            loadGameTime = this.subsystemTime.GameTime;
            money = valuesDictionary.GetValue<int>("Money", 0);
            Home1 = valuesDictionary.GetValue<Vector3>("Home1", Vector3.Zero);
            Home2 = valuesDictionary.GetValue<Vector3>("Home2", Vector3.Zero);
            Home3 = valuesDictionary.GetValue<Vector3>("Home3", Vector3.Zero);
            Home4 = valuesDictionary.GetValue<Vector3>("Home4", Vector3.Zero);
            Home5 = valuesDictionary.GetValue<Vector3>("Home5", Vector3.Zero);
            Home6 = valuesDictionary.GetValue<Vector3>("Home6", Vector3.Zero);
            SpeedLevel = valuesDictionary.GetValue<int>("SpeedLevel", 0);
            JumpLevel = valuesDictionary.GetValue<int>("JumpLevel", 0);
            RecoverLevel = valuesDictionary.GetValue<int>("RecoverLevel", 0);
            AttackLevel = valuesDictionary.GetValue<int>("AttackLevel", 0);
            DefenseLevel = valuesDictionary.GetValue<int>("DefenseLevel", 0);
            WaterLevel = valuesDictionary.GetValue<int>("WaterLevel", 0);
            // EBlocksManager is reached statically and its price table is built once, by the first
            // load that finds IsLoad false; later loads reuse it.
            if (!EBlocksManager.IsLoad)
            {
                EBlocksManager.InitializeBlockdata();
            }
        }
        public override void Save(ValuesDictionary valuesDictionary)
        {
            valuesDictionary.SetValue("Money", money);
            valuesDictionary.SetValue("Home1", Home1);
            valuesDictionary.SetValue("Home2", Home2);
            valuesDictionary.SetValue("Home3", Home3);
            valuesDictionary.SetValue("Home4", Home4);
            valuesDictionary.SetValue("Home5", Home5);
            valuesDictionary.SetValue("Home6", Home6);
            valuesDictionary.SetValue("SpeedLevel", SpeedLevel);
            valuesDictionary.SetValue("JumpLevel", JumpLevel);
            valuesDictionary.SetValue("RecoverLevel", RecoverLevel);
            valuesDictionary.SetValue("AttackLevel", AttackLevel);
            valuesDictionary.SetValue("DefenseLevel", DefenseLevel);
            valuesDictionary.SetValue("WaterLevel", WaterLevel);
        }
        /// <summary>
        /// The balance changes only when it covers the whole amount. With 40 held, a request for 50
        /// returns false and leaves 40.
        /// </summary>
        public bool ConsumeMoney(int money)
        {
            if (this.money >= money)
            {
                this.money -= money;
                return true;
            }
            return false;
        }
        public bool AddMoney(int money)
        {
            // A negative balance is reset to 0 and the amount is dropped. The limit is checked on
            // the balance before adding, so 999,999,999 plus 10 is accepted and ends at
            // 1,000,000,009.
            if (this.money < 0)
            {
                this.money = 0;
                return false;
            }
            else if (this.money > 1000000000)
            {
                return false;
            }
            else
            {
                this.money += money;
                return true;
            }
        }
        public bool SetMoney(int money)
        {
            // Accepts any value from 0 to 1,000,000,000 inclusive; any other value returns false
            // and leaves the balance as it was.
            if (money < 0 || money > 1000000000)
            {
                return false;
            }
            this.money = money;
            return true;
        }
    }
}
