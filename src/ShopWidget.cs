/*
 * Shop panel where the player picks a block, chooses a quantity with a slider and buys it with
 * wallet money held by the MyUpdate subsystem. The constructor loads an XML layout and binds its
 * named children, and Update then runs each frame, rereading the selected block's price,
 * refreshing the labels and button states, and handling clicks. Apart from the slider, the only
 * state kept between frames is the block value set by the item dialog's callback. A purchase drops
 * the items as a pickable at the player's position and then charges price times quantity.
 */
using Engine.Input;
using System.Linq;
using TemplatesDatabase;
using Engine.Graphics;
using Engine;
using Game;

namespace EconomyAPI
{
    public class ShopWidget:CanvasWidget
    {
        MyUpdate myUpdate;
        ComponentPlayer componentPlayer;
        public ShopWidget(ComponentPlayer componentPlayer)
        {
            this.componentPlayer = componentPlayer;
            myUpdate = componentPlayer.Project.FindSubsystem<MyUpdate>(true);
            subsystemPickables = GameManager.Project.FindSubsystem<SubsystemPickables>(true);
            // The Find calls below look up children by name, so renaming a widget in this layout
            // means changing the matching Find call.
            var xml = ContentManager.Get<System.Xml.Linq.XElement>("EconomyWidgets/ShopWidget");
            LoadChildren(this, xml);
            Number = Children.Find<SliderWidget>("Number");
            NumberText = Children.Find<LabelWidget>("NumberText");
            money = Children.Find<LabelWidget>("Money");
            Items = Children.Find<ButtonWidget>("Items");
            okButton = Children.Find<ButtonWidget>("OK");
            cancelButton = Children.Find<ButtonWidget>("Cancel");
            MinusButton = Children.Find<ButtonWidget>("MinusButton");
            PlusButton = Children.Find<ButtonWidget>("PlusButton");
            Icon = Children.Find<BlockIconWidget>("Icon");
        }
        ButtonWidget okButton;
        ButtonWidget cancelButton;
        ButtonWidget MinusButton;
        ButtonWidget PlusButton;
        ButtonWidget Items;
        SliderWidget Number;
        LabelWidget NumberText;
        LabelWidget money;
        BlockIconWidget Icon;
        SubsystemPickables subsystemPickables;
        /// <summary>
        /// Packed block value of the current selection; it is decoded every frame and is replaced
        /// only by a non-null result from the item list dialog.
        /// </summary>
        int BlockValue = 0;

        public override void Update()
        {
            money.Text = string.Format("钱包:{0}$", myUpdate.money);
      
            int itemContents = Terrain.ExtractContents(BlockValue);
            int itemLight = Terrain.ExtractLight(BlockValue);
            int itemData = Terrain.ExtractData(BlockValue);
            // Price lookup for the selected block; a null result or a price of zero or less shows
            // the select-an-item prompt and keeps OK disabled.
            var eblock = EBlocksManager.GetEBlockData(itemContents, itemLight, itemData);
            if (cancelButton.IsClicked)
            {
                componentPlayer.ComponentGui.ModalPanelWidget = null;
            }
            if (Items.IsClicked)
            {
                DialogsManager.ShowDialog(componentPlayer.GameWidget, new ItemListDialog(delegate (object c)
                {
                    if(c!=null)
                    {
                        BlockValue = (int)c;
                        Icon.Value = (int)c;
                    }
                }, componentPlayer));
            }
            MinusButton.IsEnabled = Number.Value > Number.MinValue;
            PlusButton.IsEnabled = Number.Value < Number.MaxValue;
            if (eblock != null&&eblock.money>0)
            {
                NumberText.Text = string.Format("{0} 物品 , {1}$", (int)Number.Value,eblock.money * (int)Number.Value);
            }
            else
            {
                NumberText.Text = "请选择物品";
            }
            // Example: a price of 20 with the slider at 3 costs 60, so OK is enabled only while
            // the wallet holds at least 60.
            okButton.IsEnabled = eblock != null && eblock.money > 0 && eblock.money * (int)Number.Value <= myUpdate.money;
            if (MinusButton.IsClicked)
            {
                Number.Value = MathUtils.Min(Number.Value - 1f, (int)Number.MaxValue);
            }
            if (PlusButton.IsClicked)
            {
                Number.Value = MathUtils.Min(Number.Value + 1f, (int)Number.MaxValue);
            }
            if (this.okButton.IsClicked)
            {
                this.subsystemPickables.AddPickable(this.BlockValue, (int)Number.Value, this.componentPlayer.ComponentBody.Position, Vector3.Zero, null);
                myUpdate.ConsumeMoney(eblock.money * (int)Number.Value);
            }
        }
    }
}
