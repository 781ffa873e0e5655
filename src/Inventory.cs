/*
 * Holds global player state in static fields. Items live in one list where a pickup merges into an
 * existing entry for the same item, five named stats sum to the player level, and XP reports each
 * change to the XP display. PickupItem fires InventoryUpdate so listeners can redraw; Sort only
 * reorders the list and fires nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class Inventory
{
    public static List<ItemSlot> ItemInventory = new List<ItemSlot>();
    public static Action InventoryUpdate;
    public static List<Stat> Stats = new Stat[]
    {
        new Stat() {Name = STRENGTH, Level = 0},
        new Stat() {Name = AGILITY, Level = 0},
        new Stat() {Name = CONTROL, Level = 0},
        new Stat() {Name = ENCHANTMENT, Level = 0},
        new Stat() {Name = FORTUNE, Level = 0}
    }.ToList();
    public static int LevelStartCost = 12;
    public static float LevelCostIncrease = 1.08f;

    public enum InventorySortMode
    {
        Category,
        Amount,
    }

    public static ItemSlot GetSlot(int index)
    {
        // Indices past the end give null, which callers treat as an empty slot; a negative index
        // makes the list indexer throw.
        return index >= ItemInventory.Count ? null : ItemInventory[index];
    }
    public static void PickupItem(ItemSlot slot)
    {
        // A slot whose item is already held adds its amount to that entry; otherwise the passed
        // object itself is stored.
        var index = ItemInventory.FindIndex(x => x.item == slot.item);
        if (index == -1) ItemInventory.Add(slot);
        else ItemInventory[index].amount += slot.amount;
        InventoryUpdate?.Invoke();
    }

    public static void Sort(InventorySortMode sort)
    {
        switch (sort)
        {
            case InventorySortMode.Category:
                ItemInventory.Sort((x, y) => x.item.category.CompareTo(y.item.category));
                break;
            case InventorySortMode.Amount:
                // Ascending, so the smallest stacks come first.
                ItemInventory.Sort((x, y) => x.amount.CompareTo(y.amount));
                break;
        }
    }

    private static int xp;

    public static int XP
    {
        get => xp;
        set
        {
            // The display receives the old and new values before the field changes.
            XPDisplay.Instance?.UpdateText(xp, value);
            xp = value;
        }
    }

    public static int CurrentLevel
    {
        get
        {
            int x = 0;

            // e.g. Strength 2 and Fortune 3 with the rest at 0 give level 5.
            Stats.ForEach(z => x += z.Level);

            return x;
        }
    }

    public static Action UpdateStats;

    public const string STRENGTH = "Strength";
    public const string AGILITY = "Agility";
    public const string CONTROL = "Control";
    public const string ENCHANTMENT = "Enchantment";
    public const string FORTUNE = "Fortune";

    public static Stat GetStat(string name)
    {
        return Stats.Find(x => x.Name == name);
    }
}

[System.Serializable]
public class Stat
{
    public string Name;
    public int Level;
}
