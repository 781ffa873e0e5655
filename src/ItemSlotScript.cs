using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One inventory slot. Pointing at it shows its item in the info panel.
/// </summary>
public class ItemSlotScript : MonoBehaviour, IPointerEnterHandler
{
    public TextMeshProUGUI text;

    public void UpdateSlot(ItemSlot slot)
    {
        text.text = slot == null ? "" : $"{slot.item.name} x{slot.amount}";
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        GetComponentInParent<InventoryScript>().OnHover(transform.GetSiblingIndex());
    }
}
