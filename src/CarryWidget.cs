/*
 * Shows a panel of six waypoints kept in MyUpdate (Home1 to Home6) and the player's current
 * coordinates. A toggle button switches one flag between teleport mode and set mode. Each frame,
 * Update redraws button colours from that flag and from which homes are set, enables each waypoint
 * button from the mode and the balance, then handles clicks. In teleport mode a click charges the
 * waypoint's price and moves the player there; in set mode it charges the price and stores the
 * current position. A waypoint counts as unset while it equals the zero vector.
 */
using System.Xml.Linq;
using GameEntitySystem;
using TemplatesDatabase;
using Engine;
using Game;

namespace EconomyAPI
{
    public class CarryWidget : CanvasWidget
    {
        private ComponentPlayer player;
        private ButtonWidget CarryButton;
        private ButtonWidget t1;
        private ButtonWidget t2;
        private ButtonWidget t3;
        private ButtonWidget t4;
        private ButtonWidget t5;
        private ButtonWidget t6;
        private MyUpdate myUpdate;
        private LabelWidget xyz;
        /// <summary>
        /// True means teleport mode and false means set mode; the widget starts in teleport mode.
        /// </summary>
        private bool carry;

        public CarryWidget(ComponentPlayer player)
        {
            carry = true;
            this.player = player;
            this.myUpdate = player.Project.FindSubsystem<MyUpdate>(true);
            XElement node = ContentManager.Get<XElement>("EconomyWidgets/CarryWidget");
            LoadChildren(this, node);
            CarryButton = Children.Find<ButtonWidget>("Carry");
            t1 = Children.Find<ButtonWidget>("t1");
            t2 = Children.Find<ButtonWidget>("t2");
            t3 = Children.Find<ButtonWidget>("t3");
            t4 = Children.Find<ButtonWidget>("t4");
            t5 = Children.Find<ButtonWidget>("t5");
            t6 = Children.Find<ButtonWidget>("t6");
            xyz = Children.Find<LabelWidget>("xyz");
        }

        public override void Update()
        {
            // Each click flips the mode and relabels the toggle button, which turns yellow while
            // in set mode.
            if (CarryButton.IsClicked)
            {
                if (carry)
                {
                    CarryButton.Text = "重设";
                    CarryButton.Color = new Color(255, 255, 0);
                    carry = false;
                }
                else
                {
                    CarryButton.Text = "传送";
                    CarryButton.Color = Color.White;
                    carry = true;
                }

            }
            // Every waypoint button is reset to the mode's base colour each frame before
            // highlighting, so green highlights from teleport mode don't linger after switching to
            // set mode.
            if(carry)
            {
                Color color = Color.White;
                t1.Text = "传送点[1]_1000$";
                t1.Color = color;
                t2.Color = color;
                t3.Color = color;
                t4.Color = color;
                t5.Color = color;
                t6.Color = color;
            }
            else
            {
                Color color = new Color(255, 42, 105);
                t1.Text = "传送点[1]_1000$";
                t1.Color = color;
                t2.Color = color;
                t3.Color = color;
                t4.Color = color;
                t5.Color = color;
                t6.Color = color;
            }
            // In teleport mode, each waypoint that is already set is shown green. A home stored
            // exactly at the origin reads as unset.
            if (carry)
            {
                Color green = new Color(0, 255, 30);
                if (myUpdate.Home1 != default(Vector3)) { t1.Color = green; }
                if (myUpdate.Home2 != default(Vector3)) { t2.Color = green; }
                if (myUpdate.Home3 != default(Vector3)) { t3.Color = green; }
                if (myUpdate.Home4 != default(Vector3)) { t4.Color = green; }
                if (myUpdate.Home5 != default(Vector3)) { t5.Color = green; }
                if (myUpdate.Home6 != default(Vector3)) { t6.Color = green; }
            }
            // The position is read once and used both for the label and for set-mode clicks. The
            // int cast truncates toward zero, so X = -3.7 shows as -3.
            Vector3 pos = player.ComponentBody.Position;
            xyz.Text = $"X:{(int)pos.X},Y:{(int)pos.Y},Z:{(int)pos.Z}";

            // Waypoint 1 is always enabled while unset so the free first placement works; once
            // set, teleporting or moving it needs the 1000 that the click charges.
            t1.IsEnabled = (myUpdate.Home1 ==default(Vector3)) || (myUpdate.money >= 1000) && (carry || !(myUpdate.money < 1000));
            // Waypoints 2 to 6 cost 1000, 2000, 3000, 4000 and 5000. In set mode a button is
            // enabled when the balance covers its price; in teleport mode the waypoint must also
            // be set. For example, with 2500 in set mode only t2 and t3 are enabled.
            t2.IsEnabled = (!carry && myUpdate.money >= 1000) || (myUpdate.Home2 != default(Vector3)) && !(myUpdate.money < 1000);
            t3.IsEnabled = (!carry && myUpdate.money >= 2000) || (myUpdate.Home3 != default(Vector3)) && !(myUpdate.money < 2000);
            t4.IsEnabled = (!carry && myUpdate.money >= 3000) || (myUpdate.Home4 != default(Vector3)) && !(myUpdate.money < 3000);
            t5.IsEnabled = (!carry && myUpdate.money >= 4000) || (myUpdate.Home5 != default(Vector3)) && !(myUpdate.money < 4000);
            t6.IsEnabled = (!carry && myUpdate.money >= 5000) || (myUpdate.Home6 != default(Vector3)) && !(myUpdate.money < 5000);


            // While Home1 is unset, this free-first-placement label overrides the text assigned
            // above.
            if (myUpdate.Home1 == default(Vector3))
            {
                t1.Text = "传送点[1]_首次免费";
            }
            // Waypoint 1 has three outcomes. If unset, the position is stored at no charge in
            // either mode. In teleport mode the player is charged 1000 and then moved. In set mode
            // the player is charged and the waypoint is moved to the current position.
            if (t1.IsClicked)
            {
                if(myUpdate.Home1 == default(Vector3))
                {
                    myUpdate.Home1 = pos;
                    player.ComponentGui.DisplaySmallMessage("设置传送点[1]成功", Color.LightYellow, true, true);
                }
                else if(carry)
                {
                    // The teleport happens only when ConsumeMoney reports success. Otherwise a
                    // message is shown and the player stays in place.
                    if(myUpdate.ConsumeMoney(1000))
                    {
                        player.ComponentBody.Position = myUpdate.Home1;
                    }
                    else
                    {
                        player.ComponentGui.DisplaySmallMessage("Home Failure", Color.LightYellow, true, true);

                    }
                }
                else
                {
                    myUpdate.ConsumeMoney(1000);
                    myUpdate.Home1 = pos;
                    player.ComponentGui.DisplaySmallMessage("设置传送点[1]成功", Color.LightYellow, true, true);
                }
            }
            // Waypoints 2 to 6 follow the same pattern without a free first use. The same price is
            // charged for teleporting and for resetting.
            if (t2.IsClicked)
            {
                if(carry)
                {
                    if (myUpdate.ConsumeMoney(1000))
                    {
                        player.ComponentBody.Position = myUpdate.Home2;
                    }
                    else
                    {
                        player.ComponentGui.DisplaySmallMessage("Home2 Failure", Color.LightYellow, true, true);
                    }
                }
                else
                {
                    // In set mode the charge runs before the new position is stored. The button
                    // was enabled only if the balance covered this price.
                    myUpdate.ConsumeMoney(1000);
                    myUpdate.Home2 = pos;
                    player.ComponentGui.DisplaySmallMessage("设置传送点[2]成功", Color.LightYellow, true, true);
                }
                
            }
            if (t3.IsClicked)
            {
                if (carry)
                {
                    if (myUpdate.ConsumeMoney(2000))
                    {
                        player.ComponentBody.Position = myUpdate.Home3;
                    }
                    else
                    {
                        player.ComponentGui.DisplaySmallMessage("Home3 Failure", Color.LightYellow, true, true);
                    }
                }
                else
                {
                    myUpdate.ConsumeMoney(2000);
                    myUpdate.Home3 = pos;
                    player.ComponentGui.DisplaySmallMessage("设置传送点[3]成功", Color.LightYellow, true, true);
                }
            }
            if (t4.IsClicked)
            {
                if (carry)
                {

                    if (myUpdate.ConsumeMoney(3000))
                    {
                        player.ComponentBody.Position = myUpdate.Home4;
                    }
                    else
                    {
                        player.ComponentGui.DisplaySmallMessage("Home4 Failure", Color.LightYellow, true, true);
                    }
                }
                else
                {
                    myUpdate.ConsumeMoney(3000);
                    myUpdate.Home4 = pos;
                    player.ComponentGui.DisplaySmallMessage("设置传送点[4]成功", Color.LightYellow, true, true);
                }

            }
            // Waypoint 5 costs 4000 for both actions.
            if (t5.IsClicked)
            {
                if (carry)
                {
                    if (myUpdate.ConsumeMoney(4000))
                    {
                        player.ComponentBody.Position = myUpdate.Home5;
                    }
                    else
                    {
                        player.ComponentGui.DisplaySmallMessage("Home5 Failure", Color.LightYellow, true, true);
                    }
                }
                else
                {
                    myUpdate.ConsumeMoney(4000);
                    myUpdate.Home5 = pos;
                    player.ComponentGui.DisplaySmallMessage("设置传送点[5]成功", Color.LightYellow, true, true);
                }
            }
            // Waypoint 6 is the most expensive at 5000. Storing a new position here overwrites any
            // earlier Home6.
            if (t6.IsClicked)
            {
                if (carry)
                {

                    if (myUpdate.ConsumeMoney(5000))
                    {
                        player.ComponentBody.Position = myUpdate.Home6;
                    }
                    else
                    {
                        player.ComponentGui.DisplaySmallMessage("Home6 Failure", Color.LightYellow, true, true);
                    }
                }
                else
                {
                    myUpdate.ConsumeMoney(5000);
                    myUpdate.Home6 = pos;
                    player.ComponentGui.DisplaySmallMessage("设置传送点[6]成功", Color.LightYellow, true, true);
                }
            }
        }
    }
}
