using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class InventoryTests
{
    static Tree NearestTree() => TileGenerator.Instance.generatedEntities.OrderBy(e => ((Vector2)e.transform.position).magnitude).First().GetComponent<Tree>();

    [Fact]
    public void Tree_BreaksUnderTheSword_DropsItsItems_AndTheyArePickedUp()
    {
        Fresh.MainScene();
        var tree = NearestTree();
        var disabler = tree.GetComponent<EntityDisabler>();
        Vector2 at = tree.transform.position;
        Fresh.Run($"aim {at.x} {at.y}\nhold leftButton 0.3");
        Assert.Equal(10, tree.health);
        Fresh.Run("hold leftButton 0.5");
        Assert.True(tree == null);
        Assert.DoesNotContain(disabler, Runtime.All<EntityDisabler>());

        var pickups = Runtime.All<ItemScript>().ToList();
        Assert.Equal(8, pickups.Count);
        Assert.All(pickups, p => Assert.True(Vector2.Distance(p.transform.position, at) < 0.75f));
        Assert.Equal(new[] { 1, 1, 1, 1, 1, 1, 1, 2 }, pickups.Select(p => p.slot.amount).OrderBy(a => a));

        Fresh.Run($"move {at.x} {at.y} 0.5\nmove -1 0 0.3\nmove 0 -1 0.3\nmove 1 0 0.3\nmove 0 1 0.3");
        Assert.Empty(Runtime.All<ItemScript>());
        Assert.Equal(new[] { "Wood x7", "Apple x2" }, Inventory.ItemInventory.Select(s => $"{s.item.name} x{s.amount}"));
    }

    [Theory]
    [InlineData(3, new[] { 1, 1, 1 })]
    [InlineData(5, new[] { 1, 1, 1, 1, 1 })]
    [InlineData(13, new[] { 2, 2, 2, 2, 2, 3 })]
    public void SpawnItems_SplitsIntoAtMostFivePickupsPlusTheRemainder(int amount, int[] split)
    {
        Fresh.MainScene();
        var items = ItemManager.SpawnItems(new ItemSlot(Scenes.Wood, amount), Vector2.zero);
        Assert.All(items, i => Assert.Null(i.slot));
        Fresh.Run("wait 0.3");
        Assert.Equal(split, items.Select(i => i.slot.amount).OrderBy(a => a));
        Assert.All(items, i => Assert.Same(Scenes.Wood, i.slot.item));
    }

    [Fact]
    public void Window_TogglesSortsByCategory_AndHoverShowsTheItem()
    {
        Fresh.MainScene();
        var window = Object.FindObjectOfType<InventoryScript>();
        Inventory.PickupItem(new ItemSlot(Scenes.Apple, 2));
        Inventory.PickupItem(new ItemSlot(Scenes.Wood, 3));
        Fresh.Run("hold tab 0.1\nwait 0.2");
        Assert.True(window.group.interactable && window.group.alpha == 1);
        string Slot(int i) => window.slotParent.GetChild(i).GetComponentInChildren<TextMeshProUGUI>().text;
        Assert.Equal(70, window.slotParent.childCount);
        Assert.Equal(("Wood x3", "Apple x2", ""), (Slot(0), Slot(1), Slot(2)));
        Inventory.PickupItem(new ItemSlot(Scenes.Wood, 1));
        Assert.Equal("Wood x4", Slot(0));

        Fresh.Run("hover 1");
        Assert.Equal(1, window.info.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(("Apple", "Fell from a tree."), (window.info.title.text, window.info.desc.text));
        Fresh.Run("hover 2");
        Assert.Equal(0, window.info.GetComponent<CanvasGroup>().alpha);

        Fresh.Run("hold tab 0.1\nwait 0.2");
        Assert.False(window.group.interactable || window.group.blocksRaycasts);
        Assert.Equal(0, window.group.alpha);
    }

    [Fact]
    public void Inventory_StacksByItem_SortsByCategoryOrAmount_AndHasNoSlotPastTheEnd()
    {
        Fresh.Reset();
        var stone = ScriptableObject.CreateInstance<ItemObj>();
        stone.category = 2;
        Inventory.PickupItem(new ItemSlot(stone, 1));
        Inventory.PickupItem(new ItemSlot(Scenes.Wood, 5));
        Inventory.PickupItem(new ItemSlot(Scenes.Apple, 3));
        Inventory.PickupItem(new ItemSlot(stone, 2));
        Assert.Equal(3, Inventory.ItemInventory.Count);
        Inventory.Sort(Inventory.InventorySortMode.Category);
        Assert.Equal(new[] { Scenes.Wood, Scenes.Apple, stone }, Inventory.ItemInventory.Select(s => s.item));
        Inventory.Sort(Inventory.InventorySortMode.Amount);
        Assert.Equal(new[] { 3, 3, 5 }, Inventory.ItemInventory.Select(s => s.amount));
        Assert.Null(Inventory.GetSlot(3));
    }
}
