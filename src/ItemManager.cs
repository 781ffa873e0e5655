/*
 * Spawns pickup objects for an item stack from a prefab loaded once from Resources. A large stack
 * is split across at most five objects, plus one for the remainder. Each object is set up and
 * launched in a callback passed to DOAfter with a delay.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public static class ItemManager
{
    private static bool initialized = false;

    private static ItemScript def_ItemScript;

    public static List<ItemScript> SpawnItems(ItemSlot item, Vector2 position, bool stationary = false)
    {
        Init();

        List<ItemScript> items = new List<ItemScript>();

        var s = item.amount > 5 ? 5 : item.amount;
        int amount = item.amount;
        int leftover = 0;

        if (item.amount >= 5)
        {
            // item.amount / 5 is integer division, so 12 gives 2 per object and leftover 2: one
            // object of 2 plus five of 2, totalling 12.
            float f = item.amount / 5;
            amount = Mathf.FloorToInt(f);
            leftover = item.amount % 5;

            if (leftover != 0)
            {
                var go = MonoBehaviour.Instantiate(def_ItemScript, position, Quaternion.identity);
                go.Init();
                go.DOAfter(() =>
                {
                    go.UpdateItem(new ItemSlot(item.item, leftover));
                    go.JumpInTheAir();
                }, 0f);
                items.Add(go);
            }
        }

        for (int i = 0; i < s; i++)
        {
            var go = MonoBehaviour.Instantiate(def_ItemScript, position, Quaternion.identity);
            go.Init();

            go.DOAfter(() =>
            {
                // Below 5 each object carries 1, e.g. a stack of 3 gives three objects of 1.
                go.UpdateItem(new ItemSlot(item.item, item.amount >= 5 ? amount : 1));

                go.JumpInTheAir();
            }, i * 0.05f);

            items.Add(go);
        }

        return items;
    }

    private static void Init()
    {
        if (initialized) return;

        initialized = true;
        def_ItemScript = Resources.Load<ItemScript>("Item");
    }
}
