/*
 * Shows a modal list of the creative items the player may buy, one category page at a time, and
 * passes the chosen block value to the caller's handler. UpdateList refills the list from
 * BlocksManager each time the page index changes. The item factory turns each stored int value
 * into a row with its icon and its EBlocksManager prices and level. Picking a row calls the
 * handler and closes the dialog; cancel closes it without calling.
 */
using System;
using System.Collections.Generic;
using Engine;
using GameEntitySystem;
using TemplatesDatabase;
using Game;
using System.Xml.Linq;

namespace EconomyAPI
{
    public class ItemListDialog : Dialog
    {
        private Action<object> m_selectionHandler;
        private ButtonWidget ArrowLeftButton;
        private ButtonWidget ArrowRightButton;
        private LabelWidget NameType;
        private ListPanelWidget listWidget;
        private CanvasWidget contentWidget;
        private ButtonWidget cancelButton;
        /// <summary>
        /// This is the page index into BlocksManager.Categories, where -1 means every category. It
        /// starts at 0, so the dialog opens on the first category rather than on the all page.
        /// </summary>
        private int index;
        private ComponentPlayer componentPlayer;

        public ItemListDialog(Action<object> selectionHandler, ComponentPlayer componentPlayer)
        {
            m_selectionHandler = selectionHandler;
            this.componentPlayer = componentPlayer;
            XElement node = ContentManager.Get<XElement>("EconomyDialog/ListItemsDialog");
            LoadChildren(this, node);
            this.NameType = Children.Find<LabelWidget>("NameType");
            this.listWidget = Children.Find<ListPanelWidget>("ListSelectionDialog.List");
            this.contentWidget = Children.Find<CanvasWidget>("ListSelectionDialog.Content");
            this.ArrowLeftButton = Children.Find<ButtonWidget>("ArrowLeftButton");
            this.ArrowRightButton = Children.Find<ButtonWidget>("ArrowRightButton");
            this.cancelButton = Children.Find<ButtonWidget>("cancelButton");
            this.listWidget.ItemWidgetFactory = delegate (object item)
            {
                // Every item is an int block value boxed by AddItem in UpdateList, so the cast
                // back to int matches.
                var value = (int)item;
                var contents = Terrain.ExtractContents(value);
                var light = Terrain.ExtractLight(value);
                var data = Terrain.ExtractData(value);
                var eBlockData = EBlocksManager.GetEBlockData(contents, light, data);
                var xml = ContentManager.Get<XElement>("Widgets/RecipaediaItem");
                ContainerWidget containerWidget = (ContainerWidget)LoadWidget(this, xml, null);
                var names = $"价格:{eBlockData.money}$,出售价{eBlockData.sellMoney}$,购买等级:{eBlockData.level}";
                BlockIconWidget blockIconWidget = containerWidget.Children.Find<BlockIconWidget>("RecipaediaItem.Icon");
                blockIconWidget.Value = value;
                blockIconWidget.Size = new Vector2(50f, 50f);
                containerWidget.Children.Find<LabelWidget>("RecipaediaItem.Text").Text = names;
                return containerWidget;
            };
            UpdateList();
        }

        public override void Update()
        {
            // Left stays enabled at index 0 so the player can step down to -1, the all page. Right
            // stops at the last category.
            this.ArrowLeftButton.IsEnabled = index > -1;
            this.ArrowRightButton.IsEnabled = index < BlocksManager.Categories.Count - 1;
            if ((this.listWidget.SelectedItem != null))
            {
                // The handler receives the value before the dialog hides, so the caller acts on it
                // in the same frame.
                this.m_selectionHandler((int)this.listWidget.SelectedItem);
                DialogsManager.HideDialog(this);
            }
            if (cancelButton.IsClicked)
            {
                DialogsManager.HideDialog(this);
            }
            if (ArrowLeftButton.IsClicked)
            {
                index--;
                UpdateList();
            }
            if (ArrowRightButton.IsClicked)
            {
                index++;
                UpdateList();
            }
        }
        public void UpdateList()
        {
            var category = "all";
            if (index != -1)
            {
                category = BlocksManager.Categories[index];
            }
            // The scroll position resets before the refill so each new page starts at the top.
            this.listWidget.ScrollPosition = 0;
            listWidget.ClearItems();
            foreach (Block block in BlocksManager.Blocks)
            {
                // A block is listed on the all page, or when the text LanguageControl returns for
                // its DefaultCategory equals this page's category name.
                if (index == -1 || LanguageControl.Get("BlocksManager", block.DefaultCategory) == category)
                {
                    foreach (int v in block.GetCreativeValues())
                    {
                        var contents = Terrain.ExtractContents(v);
                        var light = Terrain.ExtractLight(v);
                        var data = Terrain.ExtractData(v);
                        var eBlockData = EBlocksManager.GetEBlockData(contents, light, data);
                        // Only priced items are kept, and the player's level must be strictly
                        // above the item's level. An item at level 3 shows for a player at level 4
                        // but not for one at level 3.
                        if (eBlockData.money > 0 && this.componentPlayer.PlayerData.Level > eBlockData.level)
                        {
                            this.listWidget.AddItem(v);
                        }
                    }
                }
            }
            // On the all page the heading shows the literal "all".
            NameType.Text = category;
        }
    }
}
