/*
 * Tests the shop panel. Its item list dialog pages through categories and lists only priced items
 * that the player's level allows. Its buying controls set a count, show its cost and drop the
 * items at the player. OpenItems clicks Items and expects exactly one dialog to open.
 */
using System.Linq;
using Engine;
using Game;
using Xunit;
using static EconomyAPI.Tests.World;

namespace EconomyAPI.Tests
{
	public class ShopTests
	{
		static ItemListDialog OpenItems()
		{
			Click("Items");
			return Assert.IsType<ItemListDialog>(DialogsManager.Dialogs.Single());
		}

		[Fact]
		public void ItemsListsPricedItemsBelowThePlayersLevelByCategory()
		{
			Open(Money(500), Level(3));
			Click("S");
			Click("Shop");
			ItemListDialog dialog = OpenItems();
			ListPanelWidget list = dialog.Children.Find<ListPanelWidget>("ListSelectionDialog.List");
			Assert.Equal("Terrain", dialog.Children.Find<LabelWidget>("NameType").Text);
			// At level 3, Terrain shows items 2, 3 and 5; the first row gives price 10, sell price
			// 5 and level 0.
			Assert.Equal(new object[] { 2, 3, 5 }, list.Items);
			Assert.Equal("价格:10$,出售价5$,购买等级:0", ((ContainerWidget)list.Children.First()).Children.Find<LabelWidget>("RecipaediaItem.Text").Text);
			Click("ArrowRightButton");
			Assert.Equal(new object[] { 20 }, list.Items);
			// Two steps left from Terrain reach the all category, which comes first. There data
			// matters: 203 with data 1 is listed but 203 with data 2 is not, and 21 is not listed
			// either.
			Click("ArrowLeftButton");
			Click("ArrowLeftButton");
			Assert.Equal("all", dialog.Children.Find<LabelWidget>("NameType").Text);
			Assert.Contains(203 | 1 << 14, list.Items);
			Assert.DoesNotContain(203 | 2 << 14, list.Items);
			Assert.DoesNotContain(21, list.Items);
			GameManager.Frame();
			Assert.False(dialog.Children.Find<ButtonWidget>("ArrowLeftButton").IsEnabled);
			// Five steps right from all reach the last category, so there are six categories.
			Click("ArrowRightButton");
			Click("ArrowRightButton");
			Click("ArrowRightButton");
			Click("ArrowRightButton");
			Click("ArrowRightButton");
			GameManager.Frame();
			Assert.False(dialog.Children.Find<ButtonWidget>("ArrowRightButton").IsEnabled);
			Click("cancelButton");
			Assert.Empty(DialogsManager.Dialogs);
		}

		[Fact]
		public void OkDropsTheChosenItemsAtThePlayerAndCharges()
		{
			Open(Money(500), Level(3) + Position(4, 5, 6));
			Click("S");
			Click("Shop");
			Assert.Equal("请选择物品", Find<LabelWidget>("NumberText").Text);
			Assert.False(Find<ButtonWidget>("OK").IsEnabled);
			Assert.False(Find<ButtonWidget>("MinusButton").IsEnabled);
			OpenItems();
			// Index 1 of the list that opens is item 3.
			Assert.True(Engine.Input.Pointer.Select(1));
			Assert.Empty(DialogsManager.Dialogs);
			Assert.Equal(3, Find<BlockIconWidget>("Icon").Value);
			Click("PlusButton");
			Click("PlusButton");
			GameManager.Frame();
			// Two plus clicks make a count of 3, and at 18 each that is 54$.
			Assert.Equal("3 物品 , 54$", Find<LabelWidget>("NumberText").Text);
			Economy.money = 53;
			GameManager.Frame();
			// 53 is one short, so OK is disabled.
			Assert.False(Find<ButtonWidget>("OK").IsEnabled);
			Economy.money = 500;
			Click("OK");
			// OK drops one pickable of item 3 with count 3 at the player's position and charges
			// 54, so 500 becomes 446.
			Assert.Equal((3, 3, new Vector3(4, 5, 6)), GameManager.Project.FindSubsystem<SubsystemPickables>().Pickables.Single());
			Assert.Equal(446, Economy.money);
			Find<SliderWidget>("Number").Value = 64;
			GameManager.Frame();
			// 64 is the slider's top, so plus is disabled, and minus steps down by one.
			Assert.False(Find<ButtonWidget>("PlusButton").IsEnabled);
			Click("MinusButton");
			Assert.Equal(63, Find<SliderWidget>("Number").Value);
			Click("Cancel");
			Assert.Null(Player.ComponentGui.ModalPanelWidget);
		}
	}
}
