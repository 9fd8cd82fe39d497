/*
 * Shows one of six storage chests next to the player's inventory, with left and right arrows to
 * step between them. The constructor fills the chest grid with slot widgets bound to the given
 * chest and the inventory grid with slots from the player's inventory. Moving to another index
 * either opens the chest found at block coordinates (index,0,0) as a new widget, or shows the buy
 * dialog if no chest is there.
 */
using System.Xml.Linq;
using Engine;
using GameEntitySystem;
using TemplatesDatabase;
using Game;

namespace EconomyAPI
{
    public class CloudChestWidget : CanvasWidget
    {
        private SubsystemBlockEntities entities;
        private ComponentPlayer player;
        private ComponentChest cloudchest;
        private GridPanelWidget inventoryGrid;
        private GridPanelWidget chestGrid;
        private ButtonWidget ArrowRightButton;
        private ButtonWidget ArrowLeftButton;
        private int index;//当前云打开的下标

        public CloudChestWidget(ComponentPlayer player,ComponentChest chest,int index)
        {
            cloudchest = chest;
            entities = player.Project.FindSubsystem<SubsystemBlockEntities>(true);
            this.player = player;
            this.index = index;
            XElement node = ContentManager.Get<XElement>("EconomyWidgets/CloudChestWidget");
            LoadChildren(this, node);
            inventoryGrid = Children.Find<GridPanelWidget>("InventoryGrid");
            chestGrid = Children.Find<GridPanelWidget>("ChestGrid");
            ArrowLeftButton = Children.Find<ButtonWidget>("ArrowLeftButton");
            ArrowRightButton = Children.Find<ButtonWidget>("ArrowRightButton");
            // Chest slots are numbered row by row. In a grid with 4 columns, row 1, column 2 gets
            // slot 6.
            int n = 0;
            for (int i = 0; i < chestGrid.RowsCount;i++)
            {
                for (int j = 0; j < chestGrid.ColumnsCount;j++)
                {
                    InventorySlotWidget inventorySlotWidget =new InventorySlotWidget();
                    inventorySlotWidget.Size = new Vector2(55f);
                    inventorySlotWidget.AssignInventorySlot(chest, n++);
                    chestGrid.Children.Add(inventorySlotWidget);
                    chestGrid.SetWidgetCell(inventorySlotWidget, new Point2(j, i));
                }
            }
            // Inventory numbering starts at 6, so the player's inventory slots 0 to 5 are not
            // shown in this grid.
            n = 6;
            for(int i = 0; i < inventoryGrid.RowsCount; i++)
            {
                for (int j = 0; j < inventoryGrid.ColumnsCount; j++)
                {
                    InventorySlotWidget inventorySlotWidget = new InventorySlotWidget();
                    inventorySlotWidget.AssignInventorySlot(player.ComponentMiner.Inventory, n++);
                    inventoryGrid.Children.Add(inventorySlotWidget);
                    inventoryGrid.SetWidgetCell(inventorySlotWidget, new Point2(j, i));
                }
            }
        }

        /// <summary>
        /// On success, this replaces the modal panel with a new widget for the target chest instead
        /// of updating this one. When no block entity exists at (index,0,0), the buy dialog is
        /// shown and this widget stays open.
        /// </summary>
        private void SwitchWidget(int index)
        {
            if (entities.GetBlockEntity(index, 0,0) == null)
            {
                DialogsManager.ShowDialog(player.GameWidget, new BuyCloudDialog(index));
            }
            else
            {
                player.ComponentGui.ModalPanelWidget = new CloudChestWidget(player, entities.GetBlockEntity(index, 0,0).Entity.FindComponent<ComponentChest>(true), index);
            }
        }

        public override void Update()
        {
            // The arrows keep the index within 0..5, matching the six positions where the buy
            // dialog can place a chest.
            ArrowLeftButton.IsEnabled = index > 0;
            ArrowRightButton.IsEnabled = index < 5;
            if(ArrowRightButton.IsClicked)
            {
                SwitchWidget(index + 1);
            }
            if(ArrowLeftButton.IsClicked)
            {
                SwitchWidget(index - 1);
            }
        }
    }
}
