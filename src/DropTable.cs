using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks one of its items at random, each as likely as its weight.
/// </summary>
[System.Serializable]
public class DropTable<T>
{
    public List<Drop> items = new List<Drop>();

    private float total;

    [System.Serializable]
    public class Drop
    {
        public T item;
        public float weight = 1;
    }

    /// <summary>
    /// Sums the weights. Items with no weight never drop.
    /// </summary>
    public void Init()
    {
        total = 0;
        foreach (var d in items)
            if (d.weight > 0) total += d.weight;
    }

    public T GetItem()
    {
        if (total <= 0) Init();
        // Summed in the same order as Init, so a roll of exactly 1 still lands on the last item.
        float roll = Random.value * total, sum = 0;
        foreach (var d in items)
        {
            if (d.weight <= 0) continue;
            sum += d.weight;
            if (roll <= sum) return d.item;
        }
        return default;
    }
}
