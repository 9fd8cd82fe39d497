/*
 * Holds the six skill levels as public integers that the skill panel reads and increments, and
 * persists them through the project's values dictionary.
 */
using Engine;
using GameEntitySystem;
using TemplatesDatabase;

namespace EconomyAPI
{
    public class SubsystemSkill:Subsystem
    {
        public int SuperRecoverLevel = 0;
        public int SuperSpeedLevel = 0;
        public int SuperDefenseLevel = 0;
        public int SuperStrengthLevel = 0;
        public int SuperBlastLevel = 0;
        public int SuperShockLevel = 0;

        /// <summary>
        /// Each level is read under its own field's name and falls back to 0 when that key is
        /// absent.
        /// </summary>
        public override void Load(ValuesDictionary valuesDictionary)
        {
            SuperRecoverLevel = valuesDictionary.GetValue<int>("SuperRecoverLevel", 0);
            SuperSpeedLevel = valuesDictionary.GetValue<int>("SuperSpeedLevel", 0);
            SuperDefenseLevel = valuesDictionary.GetValue<int>("SuperDefenseLevel", 0);
            SuperStrengthLevel = valuesDictionary.GetValue<int>("SuperStrengthLevel", 0);
            SuperBlastLevel = valuesDictionary.GetValue<int>("SuperBlastLevel", 0);
            SuperShockLevel = valuesDictionary.GetValue<int>("SuperShockLevel", 0);
        }

        /// <summary>
        /// Writes the same six keys that Load reads; renaming a key in only one of the two methods
        /// makes that level reset to 0 on the next load.
        /// </summary>
        public override void Save(ValuesDictionary valuesDictionary)
        {
            valuesDictionary.SetValue<int>("SuperRecoverLevel", SuperRecoverLevel);
            valuesDictionary.SetValue<int>("SuperSpeedLevel", SuperSpeedLevel);
            valuesDictionary.SetValue<int>("SuperDefenseLevel", SuperDefenseLevel);
            valuesDictionary.SetValue<int>("SuperStrengthLevel", SuperStrengthLevel);
            valuesDictionary.SetValue<int>("SuperBlastLevel", SuperBlastLevel);
            valuesDictionary.SetValue<int>("SuperShockLevel", SuperShockLevel);
        }
    }
}
