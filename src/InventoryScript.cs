/*
 * Builds a fixed grid of 70 slot views that mirror the static Inventory by index, opens and closes
 * it with the UI Inventory input action, and feeds hover details to the info panel. Start
 * subscribes to the input action and to InventoryUpdate, and OnDestroy removes both.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using UnityEngine.InputSystem;

public class InventoryScript : MonoBehaviour
{
    [Header("Defaults")]
    public GameObject itemSlot;

    [Header("References")]
    public Transform slotParent;

    public CanvasGroup group;

    public InfoPanelScript info;

    private List<ItemSlotScript> slots = new List<ItemSlotScript>();

    private const int MAX_SLOTS = 70;

    private bool open;

    private InputMaster input;

    void Start()
    {
        input = InputManager.Input;

        // Subscribed once, and removed in OnDestroy.
        input.UI.Inventory.started += ToggleInput;

        // Views past the inventory's count receive null and show as empty; items beyond index 69
        // have no view.
        for (int i = 0; i < MAX_SLOTS; i++)
        {
            var go = Instantiate(itemSlot, slotParent);

            var slot = go.GetComponent<ItemSlotScript>();

            slot.UpdateSlot(Inventory.GetSlot(i));

            slots.Add(slot);
        }

        Inventory.InventoryUpdate += UpdateInventory;
    }

    void ToggleInput(InputAction.CallbackContext x) => Toggle();

    void OnDestroy()
    {
        input.UI.Inventory.started -= ToggleInput;
        Inventory.InventoryUpdate -= UpdateInventory;
    }

    void Toggle()
    {
        open = !open;
        group.Group(open);

        // Refreshing on open also applies the category sort before the grid is seen.
        if(open) UpdateInventory();
    }

    void UpdateInventory()
    {
        // Sorting before refreshing keeps view i and GetSlot(i) in OnHover on the same entry.
        Inventory.Sort(Inventory.InventorySortMode.Category);

        for (int i = 0; i < slots.Count; i++)
        {
            slots[i].UpdateSlot(Inventory.GetSlot(i));
        }
    }

    /// <summary>
    /// i is the index of the hovered view, which matches the inventory index that UpdateInventory
    /// filled it from.
    /// </summary>
    public void OnHover(int i)
    {
        var slot = Inventory.GetSlot(i);

        if (slot == null)
        {
            info.Show(false);
        } else
        {
            info.UpdateItem(slot.item);

            info.Show(true);
        }
    }
}
