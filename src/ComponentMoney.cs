/*
 * Inventory component with three special slots at the end of its slot list (gambling, repair,
 * sell) that also wires three buttons on the player's screen. Load finds or creates the buttons
 * and looks up MyUpdate and the block-entity subsystem. Update then toggles the economy panel,
 * opens the first storage chest or the dialog to buy it, and sells a full heal for 1500.
 * GetSlotCapacity decides which items each special slot accepts, and the price helpers read
 * per-item values from EBlocksManager.
 */
using Game;
using Engine;
using GameEntitySystem;
using TemplatesDatabase;

namespace EconomyAPI
{
    public class ComponentMoney : ComponentInventoryBase, IUpdateable
    {

        public ComponentPlayer componentPlayer;

        public ButtonWidget EButton;

        public ButtonWidget ECButton;

        public ButtonWidget EHButton;//治疗按钮

        public MyUpdate myUpdate;

        public SubsystemBlockEntities entities;

        public UpdateOrder UpdateOrder
        {
            get
            {
                return UpdateOrder.Default;
            }
        }

        /// <summary>
        /// The special slots are counted from the end. With 10 slots, sell is 9, repair is 8 and
        /// gambling is 7.
        /// </summary>
        public int SellSlotIndex
        {
            get
            {
                return SlotsCount-1;
            }
        }

        public int RepairSlotIndex
        {
            get
            {
                return SlotsCount - 2;
            }
        }

        public int GamblingSlotIndex
        {
            get
            {
                return SlotsCount - 3;
            }
        }

        /// <summary>
        /// The gambling slot accepts any item. The sell and repair slots accept only items with a
        /// positive sell or repair price in EBlocksManager. Every other slot, and any item without
        /// price data, gets capacity 0.
        /// </summary>
        public override int GetSlotCapacity(int slotIndex, int value)
        {
            int Content = Terrain.ExtractContents(value);
            int Light = Terrain.ExtractLight(value);
            int Data = Terrain.ExtractData(value);
            if(slotIndex == GamblingSlotIndex)
            {
                return base.GetSlotCapacity(slotIndex, value);
            }

            EBlockData eBlockData = EBlocksManager.GetEBlockData(Content, Light, Data);
            if (eBlockData != null)
            {
                if(slotIndex==SellSlotIndex && eBlockData.sellMoney > 0)
                {
                    return base.GetSlotCapacity(slotIndex, value);
                }
                if(slotIndex==RepairSlotIndex && eBlockData.repairMoney > 0)
                {
                    return base.GetSlotCapacity(slotIndex, value);
                }

            }
            return 0;
        }

        public int SlotItemCount(int slot)
        {
            return this.m_slots[slot].Count;
        }

        public int GetSlotItemContent(int slot)
        {
            return Terrain.ExtractContents(this.m_slots[slot].Value);
        }

        /// <summary>
        /// Returns the unit price of the item in the sell slot. It expects an item known to
        /// EBlocksManager, which GetSlotCapacity requires for that slot.
        /// </summary>
        public int SellSlotItemMoney()
        {
            int v= m_slots[SellSlotIndex].Value;
            int content = Terrain.ExtractContents(v);
            int light = Terrain.ExtractLight(v);
            int data = Terrain.ExtractData(v);
            EBlockData eBlockData = EBlocksManager.GetEBlockData(content, light, data);
            return eBlockData.sellMoney;
        }

        /// <summary>
        /// Gives the total sale value as unit price times stack count. For example, 5 items priced
        /// 20 each give 100.
        /// </summary>
        public int sellMoney()
        {
            return this.SellSlotItemMoney() * this.SlotItemCount(SellSlotIndex);
        }

        /// <summary>
        /// Unlike SellSlotItemMoney, this returns the total already multiplied by the stack count.
        /// </summary>
        public int RepairSlotMoney()
        {
            int v = m_slots[RepairSlotIndex].Value;
            int content = Terrain.ExtractContents(v);
            int light = Terrain.ExtractLight(v);
            int data = Terrain.ExtractData(v);
            EBlockData eBlockData = EBlocksManager.GetEBlockData(content,light,data);
            return eBlockData.repairMoney * this.SlotItemCount(RepairSlotIndex);
        }

        /// <summary>
        /// Empties the slot by removing its whole current count.
        /// </summary>
        public void RemoveItems(int slot)
        {
            this.RemoveSlotItems(slot, SlotItemCount(slot));

        }

        public override void AddSlotItems(int slotIndex, int value, int count)
        {
            base.AddSlotItems(slotIndex, value, count);
        }

        /// <summary>
        /// The S and C buttons toggle: clicking one while its own panel is open closes that panel.
        /// </summary>
        public void Update(float dt)
        {
            if(EButton.IsClicked)
            {
                if(componentPlayer.ComponentGui.ModalPanelWidget is EconomyWidget)
                {
                    componentPlayer.ComponentGui.ModalPanelWidget =null;
                }
                else
                {
                    componentPlayer.ComponentGui.ModalPanelWidget = new EconomyWidget(componentPlayer);
                }

            }
            if(ECButton.IsClicked)
            {
                if (componentPlayer.ComponentGui.ModalPanelWidget is CloudChestWidget)
                {
                    componentPlayer.ComponentGui.ModalPanelWidget = null;
                }
                else if (entities.GetBlockEntity(0,0,0)==null)
                {
                    DialogsManager.ShowDialog(componentPlayer.GameWidget, new BuyCloudDialog(0));
                }
                else
                {
                    componentPlayer.ComponentGui.ModalPanelWidget = new CloudChestWidget(componentPlayer, entities.GetBlockEntity(0, 0, 0).Entity.FindComponent<ComponentChest>(true), 0);
                }
                
            }
            // The heal button is enabled only while the balance covers 1500.
            EHButton.IsEnabled = myUpdate.money >= 1500;
            if(EHButton.IsClicked)
            {
                myUpdate.ConsumeMoney(1500);
                // Air is set to 2, not 1, Temperature to 10, and Wetness is cleared.
                this.componentPlayer.ComponentHealth.Air = 2f;
                this.componentPlayer.ComponentHealth.Health = 1f;
                this.componentPlayer.ComponentVitalStats.Food = 1f;
                this.componentPlayer.ComponentVitalStats.Sleep = 1f;
                this.componentPlayer.ComponentVitalStats.Stamina = 1f;
                this.componentPlayer.ComponentVitalStats.Wetness = 0f;
                this.componentPlayer.ComponentVitalStats.Temperature = 10f;
                // Accumulated satiation is cleared, and the flu and sickness timers are zeroed.
                this.componentPlayer.ComponentVitalStats.m_satiation.Clear();
                this.componentPlayer.ComponentFlu.m_fluDuration = 0f;
                this.componentPlayer.ComponentSickness.m_sicknessDuration = 0f;
                this.componentPlayer.ComponentGui.DisplaySmallMessage("治疗成功，花费1500$", Color.LightYellow, true, false);
            }

        }


        /// <summary>
        /// The buttons are first looked for in the GameWidget. If any lookup throws, new S, C and H
        /// buttons are built. S and C are stacked at (60,0) in ControlsContainer, and H is added to
        /// the MoreContents panel.
        /// </summary>
        public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
        {
            componentPlayer = Entity.FindComponent<ComponentPlayer>();
            try
            {
                EButton = componentPlayer.GameWidget.Children.Find<ButtonWidget>("S");

                ECButton = componentPlayer.GameWidget.Children.Find<ButtonWidget>("C");
                EHButton = componentPlayer.GameWidget.Children.Find<ButtonWidget>("H");
            }
            catch
            {
                EButton = new BevelledButtonWidget { Name = "S", Text = "S", Size = new Vector2(60,60), IsEnabled = true };
                ECButton = new BevelledButtonWidget { Name = "C", Text = "C", Size = new Vector2(60,60), IsEnabled = true };
                EHButton = new BevelledButtonWidget { Name = "H", Text = "H", Size = new Vector2(60,60), IsEnabled = true };
                CanvasWidget p = componentPlayer.GameWidget.Children.Find<CanvasWidget>("ControlsContainer");
                StackPanelWidget stackPanelWidget = new StackPanelWidget
                {
                    Direction = LayoutDirection.Vertical,
                    HorizontalAlignment = WidgetAlignment.Far,
                    VerticalAlignment = WidgetAlignment.Far,
                    IsHitTestVisible = false
                };
                stackPanelWidget.Children.Add(EButton);
                stackPanelWidget.Children.Add(ECButton);
                p.Children.Add(stackPanelWidget);
                p.SetWidgetPosition(stackPanelWidget, new Vector2(60, 0));

                StackPanelWidget panelWidget = componentPlayer.GameWidget.Children.Find<StackPanelWidget>("MoreContents");
                panelWidget.Children.Add(EHButton);


            }
            // The subsystems are looked up before base.Load runs. Update relies on both fields
            // being set.
            myUpdate = Project.FindSubsystem<MyUpdate>();
            entities = Project.FindSubsystem<SubsystemBlockEntities>();
            base.Load(valuesDictionary, idToEntityMap);

        }

    }
}
