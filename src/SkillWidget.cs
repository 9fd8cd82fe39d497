/*
 * Skill upgrade panel that shows the player's level, the wallet money and six skill levels stored
 * in SubsystemSkill, and lets each skill be raised by spending both player levels and money.
 * Update runs every frame: it rewrites all labels, enables each upgrade button by the same
 * three-part rule, and opens a one-option confirmation dialog for a clicked button. The dialog's
 * selection callback does the purchase by charging money through MyUpdate, lowering
 * PlayerData.Level and incrementing the skill field directly on SubsystemSkill. The six button
 * blocks differ only in which skill field they read and write.
 */
using Engine.Input;
using TemplatesDatabase;
using Engine.Graphics;
using Engine;
using Game;

namespace EconomyAPI
{
    public class SkillWidget : CanvasWidget
    {
        MyUpdate myUpdate;
        SubsystemSkill subsystemSkill;
        ComponentPlayer componentPlayer;
        public SkillWidget(ComponentPlayer componentPlayer)
        {
            this.componentPlayer = componentPlayer;
            // Both subsystems are read on every frame without a null check, so they must be
            // present in the player's project.
            this.myUpdate = componentPlayer.Project.FindSubsystem<MyUpdate>();
            this.subsystemSkill = componentPlayer.Project.FindSubsystem<SubsystemSkill>();
            // The Find calls below depend on these child names in the layout.
            var xml = ContentManager.Get<System.Xml.Linq.XElement>("EconomyWidgets/SkillWidget");
            LoadChildren(this, xml);
            Level = Children.Find<LabelWidget>("Level");
            Money = Children.Find<LabelWidget>("Money");
            SuperSpeedButton = Children.Find<ButtonWidget>("SuperSpeed");
            SuperRecoverButton = Children.Find<ButtonWidget>("SuperRecover");
            SuperDefenseButton = Children.Find<ButtonWidget>("SuperDefense");
            SuperStrengthButton = Children.Find<ButtonWidget>("SuperStrength");
            SuperBlastButton = Children.Find<ButtonWidget>("SuperBlast");
            SuperShockButton = Children.Find<ButtonWidget>("SuperShock");
        }
        LabelWidget Level;
        LabelWidget Money;
        ButtonWidget SuperSpeedButton;
        ButtonWidget SuperRecoverButton;
        ButtonWidget SuperDefenseButton;
        ButtonWidget SuperStrengthButton;
        ButtonWidget SuperBlastButton;
        ButtonWidget SuperShockButton;

        public override void Update()
        {
            Level.Text = string.Format("人物等级:Lv.{0}", (int)componentPlayer.PlayerData.Level);
            Money.Text = string.Format("钱包: {0}$", myUpdate.money);
            SuperSpeedButton.Text = string.Format("超级速度Lv.{0}", this.subsystemSkill.SuperSpeedLevel);
            SuperRecoverButton.Text = string.Format("超级恢复Lv.{0}", this.subsystemSkill.SuperRecoverLevel);
            SuperDefenseButton.Text = string.Format("超级防御Lv.{0}", this.subsystemSkill.SuperDefenseLevel);
            SuperStrengthButton.Text = string.Format("超级力量Lv.{0}", this.subsystemSkill.SuperStrengthLevel);
            SuperBlastButton.Text = string.Format("爆破冲击Lv.{0}", this.subsystemSkill.SuperBlastLevel);
            SuperShockButton.Text = string.Format("震撼冲击Lv.{0}", this.subsystemSkill.SuperShockLevel);
            // The player level is truncated to an int once here for the enable rules, the same way
            // the level label truncates it.
            int clevel = (int)componentPlayer.PlayerData.Level;
            // A skill at level L can be upgraded only while L is below 10, the truncated player
            // level is strictly greater than (L+1)*5, and the wallet holds at least (L+1)*5000.
            // Example: at L=2 the next step needs a player level above 15 and 15000$, so a player
            // at exactly level 15 sees the button disabled. The same rule repeats for the other
            // five skills below.
            SuperSpeedButton.IsEnabled = this.subsystemSkill.SuperSpeedLevel < 10&&clevel> (this.subsystemSkill.SuperSpeedLevel+1)*5&& myUpdate.money>= (this.subsystemSkill.SuperSpeedLevel + 1) *5000;
            SuperRecoverButton.IsEnabled = this.subsystemSkill.SuperRecoverLevel < 10 && clevel > (this.subsystemSkill.SuperRecoverLevel + 1) * 5 && myUpdate.money >= (this.subsystemSkill.SuperRecoverLevel + 1) * 5000;
            SuperStrengthButton.IsEnabled = this.subsystemSkill.SuperStrengthLevel < 10 && clevel > (this.subsystemSkill.SuperStrengthLevel + 1) * 5 && myUpdate.money >= (this.subsystemSkill.SuperStrengthLevel + 1) * 5000;
            SuperDefenseButton.IsEnabled = this.subsystemSkill.SuperDefenseLevel < 10 && clevel > (this.subsystemSkill.SuperDefenseLevel + 1) * 5 && myUpdate.money >= (this.subsystemSkill.SuperDefenseLevel + 1) * 5000;
            SuperBlastButton.IsEnabled = this.subsystemSkill.SuperBlastLevel < 10 && clevel > (this.subsystemSkill.SuperBlastLevel + 1) * 5 && myUpdate.money >= (this.subsystemSkill.SuperBlastLevel + 1) * 5000;
            SuperShockButton.IsEnabled = this.subsystemSkill.SuperShockLevel < 10 && clevel > (this.subsystemSkill.SuperShockLevel + 1) * 5 && myUpdate.money >= (this.subsystemSkill.SuperShockLevel + 1) * 5000;
            if (SuperSpeedButton.IsClicked)
            {
                // The list holds one confirm entry, so the dialog works as a yes prompt for the
                // cost shown in its title.
                string[] options = new string[]
                {
                    "确定"
                };
                // The title shows the cost of the next step from the current level, e.g. at level
                // 0 it asks for 5 levels and 5000$.
                DialogsManager.ShowDialog(null, new ListSelectionDialog(string.Format("这需要{0}个等级,{1}$", 
                    (this.subsystemSkill.SuperSpeedLevel+1)*5,
                    (this.subsystemSkill.SuperSpeedLevel + 1) * 5000 
                    ), options, 56f, delegate (object e)
                {
                    // Each entry is displayed as its own string.
                    return e.ToString();
                }, delegate (object e)
                {
                    // Order matters: both the money and the level cost are computed from the
                    // current skill level, so the increment must come last; moving it first would
                    // charge the price of the following step.
                    myUpdate.ConsumeMoney((this.subsystemSkill.SuperSpeedLevel + 1) * 5000);
                    // If the enable check still holds when this runs, the strict comparison there
                    // leaves the player with at least one level after this subtraction.
                    componentPlayer.PlayerData.Level -= (this.subsystemSkill.SuperSpeedLevel + 1) * 5;
                    subsystemSkill.SuperSpeedLevel ++;
                }));
            }
            if (SuperRecoverButton.IsClicked)
            {
                string[] options = new string[]
                {
                    "确定"
                };
                DialogsManager.ShowDialog(null, new ListSelectionDialog(string.Format("这需要{0}个等级,{1}$",
                   (this.subsystemSkill.SuperRecoverLevel + 1) * 5,
                   (this.subsystemSkill.SuperRecoverLevel + 1) * 5000
                   ), options, 56f, delegate (object e)
                   {
                       return e.ToString();
                   }, delegate (object e)
                   {
                       // Same flow as the speed upgrade: charge (L+1)*5000 and (L+1)*5 levels for
                       // the recover skill before raising it.
                       myUpdate.ConsumeMoney((this.subsystemSkill.SuperRecoverLevel + 1) * 5000);
                       componentPlayer.PlayerData.Level -= (this.subsystemSkill.SuperRecoverLevel + 1) * 5;
                       subsystemSkill.SuperRecoverLevel++;
                   }));
            }
            if (SuperDefenseButton.IsClicked)
            {
                string[] options = new string[]
                {
                    "确定"
                };

                DialogsManager.ShowDialog(null, new ListSelectionDialog(string.Format("这需要{0}个等级,{1}$",
                 (this.subsystemSkill.SuperDefenseLevel + 1) * 5,
                 (this.subsystemSkill.SuperDefenseLevel + 1) * 5000
                 ), options, 56f, delegate (object e)
                 {
                     return e.ToString();
                 }, delegate (object e)
                 {
                     myUpdate.ConsumeMoney((this.subsystemSkill.SuperDefenseLevel + 1) * 5000);
                     componentPlayer.PlayerData.Level -= (this.subsystemSkill.SuperDefenseLevel + 1) * 5;
                     subsystemSkill.SuperDefenseLevel++;
                 }));
            }
            if (SuperStrengthButton.IsClicked)
            {
                string[] options = new string[]
                {
                    "确定"
                };

                DialogsManager.ShowDialog(null, new ListSelectionDialog(string.Format("这需要{0}个等级,{1}$",
                 (this.subsystemSkill.SuperStrengthLevel + 1) * 5,
                 (this.subsystemSkill.SuperStrengthLevel + 1) * 5000
                 ), options, 56f, delegate (object e)
                 {
                     return e.ToString();
                 }, delegate (object e)
                 {
                     myUpdate.ConsumeMoney((this.subsystemSkill.SuperStrengthLevel + 1) * 5000);
                     componentPlayer.PlayerData.Level -= (this.subsystemSkill.SuperStrengthLevel + 1) * 5;
                     subsystemSkill.SuperStrengthLevel++;
                 }));
            }
            if (SuperBlastButton.IsClicked)
            {
                string[] options = new string[]
                {
                    "确定"
                };

                DialogsManager.ShowDialog(null, new ListSelectionDialog(string.Format("这需要{0}个等级,{1}$",
                 (this.subsystemSkill.SuperBlastLevel + 1) * 5,
                 (this.subsystemSkill.SuperBlastLevel + 1) * 5000
                 ), options, 56f, delegate (object e)
                 {
                     return e.ToString();
                 }, delegate (object e)
                 {
                     // Blast upgrade charges from the current level before the increment, matching
                     // the other five skills.
                     myUpdate.ConsumeMoney((this.subsystemSkill.SuperBlastLevel + 1) * 5000);
                     componentPlayer.PlayerData.Level -= (this.subsystemSkill.SuperBlastLevel + 1) * 5;
                     subsystemSkill.SuperBlastLevel++;
                 }));
            }
            if (SuperShockButton.IsClicked)
            {
                string[] options = new string[]
                {
                    "确定"
                };

                DialogsManager.ShowDialog(null, new ListSelectionDialog(string.Format("这需要{0}个等级,{1}$",
                 (this.subsystemSkill.SuperShockLevel + 1) * 5,
                 (this.subsystemSkill.SuperShockLevel + 1) * 5000
                 ), options, 56f, delegate (object e)
                 {
                     return e.ToString();
                 }, delegate (object e)
                 {
                     myUpdate.ConsumeMoney((this.subsystemSkill.SuperShockLevel + 1) * 5000);
                     componentPlayer.PlayerData.Level -= (this.subsystemSkill.SuperShockLevel + 1) * 5;
                     // Incremented last for the same reason as the speed upgrade; this field is
                     // the value SubsystemSkill.Save writes out.
                     subsystemSkill.SuperShockLevel++;
                 }));
            }
        }
    }
}
