using DG.Tweening;
using UnityEngine;

/// <summary>
/// A pickup lying in the world. The player walking over it puts it into the inventory.
/// </summary>
public class ItemScript : MonoBehaviour
{
    [DisplayWithoutEdit] public ItemSlot slot;

    private Collider2D col;

    /// <summary>
    /// Can't be picked up until it has its item and has landed.
    /// </summary>
    public void Init()
    {
        col = GetComponent<Collider2D>();
        col.enabled = false;
    }

    public void UpdateItem(ItemSlot s)
    {
        slot = s;
    }

    public void JumpInTheAir()
    {
        Vector3 to = transform.position + new Vector3(Random.value - 0.5f, Random.value - 0.5f, 0);
        transform.DOJump(to, 0.5f, 1, 0.4f).onComplete += () => col.enabled = true;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.TryGetComponent(out Player _)) return;
        Inventory.PickupItem(slot);
        Destroy(gameObject);
    }
}
