/// <summary>
/// An amount of one item.
/// </summary>
[System.Serializable]
public class ItemSlot
{
    public ItemObj item;
    public int amount;

    public ItemSlot(ItemObj item, int amount)
    {
        this.item = item;
        this.amount = amount;
    }
}
