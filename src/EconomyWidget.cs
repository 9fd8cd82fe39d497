/*
 * Builds the player's economy panel from the EconomyWidget layout and runs it every frame. Items
 * placed in three slots held by ComponentMoney can be sold, repaired or gambled on, prebuilt
 * houses can be bought, and other buttons open the shop, carry, power and skill panels. Sales,
 * repairs, gambles and house purchases all add to or take from MyUpdate.money, which the balance
 * label reads back. Update first sets which buttons are enabled, then handles clicks, then
 * rewrites the price and balance labels so they show the state after this frame's actions.
 */
using System;
using Engine;
using GameEntitySystem;
using TemplatesDatabase;
using Game;
using System.Xml.Linq;

namespace EconomyAPI
{
    public class EconomyWidget : CanvasWidget
    {
        private MyUpdate myUpdate;
        private ComponentPlayer componentPlayer;

        private LabelWidget moneyLabel;
        private LabelWidget sellMoneyLabel;
        private LabelWidget repairMoneyLabel;
        private LabelWidget gamblingLabel;
        private InventorySlotWidget sellSlot;
        private InventorySlotWidget repairSlot;
        private InventorySlotWidget gamblingSlot;
        private ButtonWidget sellButton;
        private ButtonWidget repairButton;
        private ButtonWidget gamblingButton;
        private ButtonWidget shopButton;
        private ButtonWidget carryButton;
        private ButtonWidget houseButton;
        private ButtonWidget skillButton;
        private ComponentMoney componentMoney;
        private Game.Random random;
        private GridPanelWidget inventoryGrid;
        private SubsystemTerrain subsystemTerrain;
        private SubsystemBlockEntities entities;
        private ButtonWidget powerButton;

        /// <summary>
        /// Every lookup passes true, the form that throws when the target is missing. The panel
        /// therefore needs MyUpdate, SubsystemTerrain, SubsystemBlockEntities and a ComponentMoney
        /// on the player entity, and the named children come from the layout loaded just before.
        /// </summary>
        public EconomyWidget(ComponentPlayer componentPlayer)
        {
            random = new Game.Random();
            this.componentPlayer = componentPlayer;
            this.entities = componentPlayer.Project.FindSubsystem<SubsystemBlockEntities>(true);
            this.subsystemTerrain = componentPlayer.Project.FindSubsystem<SubsystemTerrain>(true);
            this.myUpdate = componentPlayer.Project.FindSubsystem<MyUpdate>(true);
            this.componentMoney = componentPlayer.Entity.FindComponent<ComponentMoney>(true);
            var xml = ContentManager.Get<XElement>("EconomyWidgets/EconomyWidget");
            LoadChildren(this, xml);


            inventoryGrid = Children.Find<GridPanelWidget>("InventoryGrid");
            moneyLabel = Children.Find<LabelWidget>("Money");
            sellMoneyLabel = Children.Find<LabelWidget>("sellMoney");
            repairMoneyLabel = Children.Find<LabelWidget>("RepairMoney");
            gamblingLabel = Children.Find<LabelWidget>("GamblingText");
            sellSlot = Children.Find<InventorySlotWidget>("SellSlot");
            repairSlot = Children.Find<InventorySlotWidget>("RepairSlot");
            gamblingSlot = Children.Find<InventorySlotWidget>("GamblingSlot");
            sellButton = Children.Find<ButtonWidget>("Sell");
            repairButton = Children.Find<ButtonWidget>("Repair");
            gamblingButton = Children.Find<ButtonWidget>("Gambling");
            shopButton = Children.Find<ButtonWidget>("Shop");
            carryButton = Children.Find<ButtonWidget>("Carry");
            houseButton = Children.Find<ButtonWidget>("House");
            powerButton = Children.Find<ButtonWidget>("Power");
            skillButton = Children.Find<ButtonWidget>("Skill");

            // 创建背包物品栏
            int num = 6;
            // Slots are filled row by row from inventory index 6, with j as the column and i as
            // the row. For a 2×3 grid, row 0 gets 6, 7, 8 and row 1 gets 9, 10, 11, so the grid
            // shows a contiguous run of the miner's inventory.
            for (int i = 0; i < inventoryGrid.RowsCount; i++)
            {
                for (int j = 0; j < inventoryGrid.ColumnsCount; j++)
                {
                    InventorySlotWidget inventorySlotWidget = new InventorySlotWidget();
                    inventorySlotWidget.AssignInventorySlot(componentPlayer.ComponentMiner.Inventory, num++);
                    inventoryGrid.Children.Add(inventorySlotWidget);
                    inventoryGrid.SetWidgetCell(inventorySlotWidget, new Point2(j, i));
                }
            }
            // The three trade slots are bound to ComponentMoney's own inventory at indexes it
            // defines, not to the player's inventory, so Update reads and empties them through
            // ComponentMoney.
            sellSlot.AssignInventorySlot(this.componentMoney, componentMoney.SellSlotIndex);
            sellSlot.Size = new Vector2(50, 50);
            repairSlot.AssignInventorySlot(this.componentMoney, componentMoney.RepairSlotIndex);
            repairSlot.Size = new Vector2(50, 50);
            gamblingSlot.AssignInventorySlot(this.componentMoney, componentMoney.GamblingSlotIndex);
            gamblingSlot.Size = new Vector2(50, 50);
        }

        public override void Update()
        {
            // Repair needs an item in the slot and a balance strictly above the repair price. With
            // a price of 30, a balance of exactly 30 keeps the button off.
            repairButton.IsEnabled = componentMoney.SlotItemCount(componentMoney.RepairSlotIndex) > 0 && myUpdate.money > componentMoney.RepairSlotMoney();
            // Gambling needs four things: a non-empty slot, a stack whose double stays below the
            // block's MaxStacking, at least 50 money, and more than 50 units of game time since
            // MyUpdate loaded. With MaxStacking 40, a stack of 19 passes (38 < 40) and a stack of
            // 20 does not.
            gamblingButton.IsEnabled = componentMoney.SlotItemCount(componentMoney.GamblingSlotIndex) > 0 && componentMoney.SlotItemCount(componentMoney.GamblingSlotIndex) * 2 < BlocksManager.Blocks[Terrain.ExtractContents(componentMoney.GetSlotValue(componentMoney.GamblingSlotIndex))].MaxStacking && myUpdate.money >= 50 && myUpdate.subsystemTime.GameTime - myUpdate.loadGameTime > 50;
            sellButton.IsEnabled = componentMoney.sellMoney() > 0;
            // sellMoney is read before RemoveItems empties the slot, because the price is worked
            // out from what is still in it.
            if (sellButton.IsClicked)
            {
                myUpdate.AddMoney(this.componentMoney.sellMoney());
                this.componentMoney.RemoveItems(this.componentMoney.SellSlotIndex);
            }

            if (gamblingButton.IsClicked)
            {
                // The 50 is taken before the roll. The enable check already required a balance of
                // at least 50, and selling earlier in the frame only adds to it.
                myUpdate.ConsumeMoney(50);
                // Count and value are read before either branch. The win branch hands AddSlotItems
                // the same value and count already in the slot, and the enable check kept that
                // count below half of MaxStacking.
                var count = componentMoney.SlotItemCount(componentMoney.GamblingSlotIndex);
                var value = componentMoney.GetSlotValue(componentMoney.GamblingSlotIndex);
                // A Float(0, 1) draw below 0.33 wins, about one roll in three; any other draw
                // removes the stack.
                if (random.Float(0, 1) < 0.33f)
                {
                    componentMoney.AddSlotItems(componentMoney.GamblingSlotIndex, value, count);
                    gamblingLabel.Text = "花了50$,中奖";
                }
                else
                {
                    componentMoney.RemoveItems(componentMoney.GamblingSlotIndex);
                    gamblingLabel.Text = "花了50$,没中";
                }
            }
            if (repairButton.IsClicked)
            {
                // The price is charged while the item is still in the slot. The value is saved
                // before RemoveItems clears the slot, so the repaired item can be rebuilt from it.
                myUpdate.ConsumeMoney(componentMoney.RepairSlotMoney());
                var value = componentMoney.GetSlotValue(componentMoney.RepairSlotIndex);
                this.componentMoney.RemoveItems(this.componentMoney.RepairSlotIndex);
                var contents = Terrain.ExtractContents(value);
                var light = Terrain.ExtractLight(value);
                var data = Terrain.ExtractData(value);
                // The value is split into its fields so EBlocksManager can find the entry for this
                // exact item. Every branch below puts back a single item.
                var eBlockData = EBlocksManager.GetEBlockData(contents, light, data);
                // A nonzero data field on the looked-up entry sends the item down a per-contents
                // path, where other contents come back unchanged; otherwise the item comes back
                // with its data reset to 0 and its contents and light kept.
                if (eBlockData.data != 0)
                {
                    if (contents == 203)
                    {
                        // Only the low 8 bits of data survive and light becomes 0, so data 0x1234
                        // comes back as 0x34.
                        data &= 255;
                        componentMoney.AddSlotItems(componentMoney.RepairSlotIndex, Terrain.MakeBlockValue(contents, 0, data), 1);
                    }
                    else if (contents > 950)
                    {
                        // The raw value is kept with every bit of the constant mask cleared,
                        // without being split into fields first.
                        var val = value & ~16760832;
                        componentMoney.AddSlotItems(componentMoney.RepairSlotIndex, val, 1);
                    }
                    else
                    {
                        componentMoney.AddSlotItems(componentMoney.RepairSlotIndex, value, 1);
                    }
                }
                else
                {
                    componentMoney.AddSlotItems(componentMoney.RepairSlotIndex, Terrain.MakeBlockValue(Terrain.ExtractContents(value), Terrain.ExtractLight(value), 0), 1);
                }
            }
            // The ":0" format prints each amount with no decimal places.
            repairMoneyLabel.Text = $"{this.componentMoney.RepairSlotMoney():0}$";
            sellMoneyLabel.Text = $"{this.componentMoney.sellMoney():0}$";
            moneyLabel.Text = $"{this.myUpdate.money:0}$";
            if (shopButton.IsClicked)
            {
                // Each of these buttons replaces the GUI's modal panel with a newly built panel
                // for the same player.
                this.componentPlayer.ComponentGui.ModalPanelWidget = new ShopWidget(componentPlayer);
            }
            if (carryButton.IsClicked)
            {
                this.componentPlayer.ComponentGui.ModalPanelWidget = new CarryWidget(componentPlayer);
            }
            if (houseButton.IsClicked)
            {
                // Each non-empty line of the price list becomes one choice, shown as written. The
                // handler expects a file name, a space, then an integer price. For example, the
                // line "small 500" builds from EconomyHouses/small for 500.
                string[] items = ContentManager.Get<string>("EconomyHouses/价位").Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                DialogsManager.ShowDialog(null, new ListSelectionDialog("选择房子", items, 56f, (object obj) => obj.ToString(), delegate (object e)
                {
                    var value = e.ToString();
                    // Any choice other than 取消 is parsed. A line without a second field throws
                    // IndexOutOfRangeException and a non-numeric price throws FormatException, and
                    // the catch below reports both as a small message.
                    if (value != "取消")
                    {
                        var datas = value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        try
                        {
                            if (int.Parse(datas[1]) > myUpdate.money)
                            {
                                this.componentPlayer.ComponentGui.DisplaySmallMessage("你的钱不够", Color.LightYellow, blinking: true, playNotificationSound: false);
                            }
                            else
                            {
                                // The house file is read and placed here on the game thread,
                                // inside this try, so a missing file or a malformed line shows the
                                // error message. The player's position is sampled once, before the
                                // build, and money is taken only once every cell is placed.
                                string[] lines = ContentManager.Get<string>("EconomyHouses/" + datas[0]).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                                var pos = componentPlayer.ComponentBody.Position;
                                // Casting truncates toward zero, so a position of (10.7, 64.2,
                                // -3.5) gives the origin (10, 64, -3).
                                var x1 = (int)pos.X;
                                var y1 = (int)pos.Y;
                                var z1 = (int)pos.Z;
                                foreach (var item in lines)
                                {
                                    if (item == null || item.Length <= 0)
                                        continue;
                                    load(item.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                                }
                                void load(string[] cells)
                                {
                                    var x = x1 + int.Parse(cells[0]);
                                    var y = y1 - 1 + int.Parse(cells[1]);
                                    var z = z1 + int.Parse(cells[2]);
                                    var cellValue = int.Parse(cells[3]);
                                    this.subsystemTerrain.ChangeCell(x, y, z, cellValue);
                                }
                                this.myUpdate.ConsumeMoney(int.Parse(datas[1]));
                                this.componentPlayer.ComponentGui.DisplaySmallMessage("购买成功", Color.LightYellow, blinking: true, playNotificationSound: false);
                            }
                        }
                        catch (Exception e2)
                        {
                            this.componentPlayer.ComponentGui.DisplaySmallMessage("发生了一个错误:" + e2.Message, Color.LightYellow, blinking: true, playNotificationSound: false);
                        }
                    }
                }));
            }
            if (powerButton.IsClicked)
            {
                this.componentPlayer.ComponentGui.ModalPanelWidget = new PowerWidget(componentPlayer);
            }
            if (skillButton.IsClicked)
            {
                this.componentPlayer.ComponentGui.ModalPanelWidget = new SkillWidget(componentPlayer);
            }
        }
    }
}
