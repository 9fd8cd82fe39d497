/*
 * Lets the player spend character levels on six upgrades whose levels are stored on MyUpdate:
 * speed, jump, recovery, attack, defense and water. Each frame Update shows the player's level,
 * enables each upgrade button by the same rule, opens a confirmation dialog for a clicked button,
 * and rewrites the six level labels. The level deduction and the increment happen later, inside
 * the dialog's handler, not at the click.
 */
using Engine;
using GameEntitySystem;
using TemplatesDatabase;
using Game;
using System.Xml.Linq;

namespace EconomyAPI
{
    public class PowerWidget : CanvasWidget
    {
        private MyUpdate myUpdate;
        private ComponentPlayer componentPlayer;
        private LabelWidget Level;
        private ButtonWidget SpeedLevel;
        private ButtonWidget JumpLevel;
        private ButtonWidget RecoverLevel;
        private ButtonWidget AttackLevel;
        private ButtonWidget DefenseLevel;
        private ButtonWidget WaterLevel;

        private LabelWidget SpeedLevelNumber;
        private LabelWidget JumpLevelNumber;
        private LabelWidget RecoverLevelNumber;
        private LabelWidget AttackLevelNumber;
        private LabelWidget DefenseLevelNumber;
        private LabelWidget WaterLevelNumber;

        /// <summary>
        /// Finds the level label, the six upgrade buttons and the six number labels by name in the
        /// PowerWidget layout. Buttons and labels pair by name, for example SpeedLevel with
        /// SpeedLevelNumber.
        /// </summary>
        public PowerWidget(ComponentPlayer componentPlayer)
        {
            this.componentPlayer = componentPlayer;
            this.myUpdate = componentPlayer.Project.FindSubsystem<MyUpdate>();
            var xml = ContentManager.Get<XElement>("EconomyWidgets/PowerWidget");
            LoadChildren(this, xml);

            Level = Children.Find<LabelWidget>("Level");
            SpeedLevel = Children.Find<ButtonWidget>("SpeedLevel");
            JumpLevel = Children.Find<ButtonWidget>("JumpLevel");
            RecoverLevel = Children.Find<ButtonWidget>("RecoverLevel");
            AttackLevel = Children.Find<ButtonWidget>("AttackLevel");
            DefenseLevel = Children.Find<ButtonWidget>("DefenseLevel");
            WaterLevel = Children.Find<ButtonWidget>("WaterLevel");
            SpeedLevelNumber = Children.Find<LabelWidget>("SpeedLevelNumber");

            JumpLevelNumber = Children.Find<LabelWidget>("JumpLevelNumber");
            RecoverLevelNumber = Children.Find<LabelWidget>("RecoverLevelNumber");
            AttackLevelNumber = Children.Find<LabelWidget>("AttackLevelNumber");
            DefenseLevelNumber = Children.Find<LabelWidget>("DefenseLevelNumber");
            WaterLevelNumber = Children.Find<LabelWidget>("WaterLevelNumber");
        }

        public override void Update()
        {
            Level.Text = $"人物等级:Lv.{(int)componentPlayer.PlayerData.Level}";
            var level = (int)componentPlayer.PlayerData.Level;
            // An upgrade is offered while its level is below 20 and the player's level, cast to
            // int, minus 2 is at least twice the upgrade level. At upgrade level 3 the player
            // needs level 8, and the cost of 3*2+1 = 7 leaves at least 1. At level 0 the player
            // needs 2 and pays 1, and the last step, from 19, needs 40 and costs 39.
            SpeedLevel.IsEnabled = myUpdate.SpeedLevel < 20 && level - 2 >= myUpdate.SpeedLevel * 2;
            JumpLevel.IsEnabled = myUpdate.JumpLevel < 20 && level - 2 >= myUpdate.JumpLevel * 2;
            RecoverLevel.IsEnabled = myUpdate.RecoverLevel < 20 && level - 2 >= myUpdate.RecoverLevel * 2;
            AttackLevel.IsEnabled = myUpdate.AttackLevel < 20 && level - 2 >= myUpdate.AttackLevel * 2;
            DefenseLevel.IsEnabled = myUpdate.DefenseLevel < 20 && level - 2 >= myUpdate.DefenseLevel * 2;
            WaterLevel.IsEnabled = myUpdate.WaterLevel < 20 && level - 2 >= myUpdate.WaterLevel * 2;
            if (SpeedLevel.IsClicked)
            {
                string[] items = new string[] { "确定" };
                // The title shows the cost at click time, and the handler works the cost out again
                // from SpeedLevel when it runs. The deduction comes before the increment so the
                // price is that of the current step; swapping the two lines would charge the next
                // step's price. The chosen entry is ignored because 确定 is the only one.
                DialogsManager.ShowDialog(null, new ListSelectionDialog($"这需要{myUpdate.SpeedLevel * 2 + 1}个等级", items, 56f, (object obj) => obj.ToString(), delegate (object e)
                {
                    componentPlayer.PlayerData.Level -= myUpdate.SpeedLevel * 2 + 1;
                    myUpdate.SpeedLevel += 1;
                }));
            }
            // The other five buttons follow the speed pattern, each on its own MyUpdate field,
            // with the same cost formula and the same order of deduction before increment.
            if (JumpLevel.IsClicked)
            {
                string[] items = new string[] { "确定" };
                DialogsManager.ShowDialog(null, new ListSelectionDialog($"这需要{myUpdate.JumpLevel * 2 + 1}个等级", items, 56f, (object obj) => obj.ToString(), delegate (object e)
                {
                    componentPlayer.PlayerData.Level -= myUpdate.JumpLevel * 2 + 1;
                    myUpdate.JumpLevel += 1;
                }));
            }
            if (RecoverLevel.IsClicked)
            {
                string[] items = new string[] { "确定" };
                DialogsManager.ShowDialog(null, new ListSelectionDialog($"这需要{myUpdate.RecoverLevel * 2 + 1}个等级", items, 56f, (object obj) => obj.ToString(), delegate (object e)
                {
                    componentPlayer.PlayerData.Level -= myUpdate.RecoverLevel * 2 + 1;
                    myUpdate.RecoverLevel += 1;
                }));
            }
            if (AttackLevel.IsClicked)
            {
                string[] items = new string[] { "确定" };
                DialogsManager.ShowDialog(null, new ListSelectionDialog($"这需要{myUpdate.AttackLevel * 2 + 1}个等级", items, 56f, (object obj) => obj.ToString(), delegate (object e)
                {
                    componentPlayer.PlayerData.Level -= myUpdate.AttackLevel * 2 + 1;
                    myUpdate.AttackLevel += 1;
                }));
            }
            if (DefenseLevel.IsClicked)
            {
                string[] items = new string[] { "确定" };
                DialogsManager.ShowDialog(null, new ListSelectionDialog($"这需要{myUpdate.DefenseLevel * 2 + 1}个等级", items, 56f, (object obj) => obj.ToString(), delegate (object e)
                {
                    componentPlayer.PlayerData.Level -= myUpdate.DefenseLevel * 2 + 1;
                    myUpdate.DefenseLevel += 1;
                }));
            }
            if (WaterLevel.IsClicked)
            {
                string[] items = new string[] { "确定" };
                DialogsManager.ShowDialog(null, new ListSelectionDialog($"这需要{myUpdate.WaterLevel * 2 + 1}个等级", items, 56f, (object obj) => obj.ToString(), delegate (object e)
                {
                    componentPlayer.PlayerData.Level -= myUpdate.WaterLevel * 2 + 1;
                    myUpdate.WaterLevel += 1;
                }));
            }
            // The labels read MyUpdate every frame, so they pick up an increment made by a dialog
            // handler without any other refresh.
            JumpLevelNumber.Text = myUpdate.JumpLevel.ToString();
            SpeedLevelNumber.Text = myUpdate.SpeedLevel.ToString();
            RecoverLevelNumber.Text = myUpdate.RecoverLevel.ToString();
            DefenseLevelNumber.Text = myUpdate.DefenseLevel.ToString();
            AttackLevelNumber.Text = myUpdate.AttackLevel.ToString();
            WaterLevelNumber.Text = myUpdate.WaterLevel.ToString();
        }
    }
}
