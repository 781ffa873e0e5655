using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An entity that loses health to hits and, at 0, drops its items and is destroyed.
/// </summary>
public class DestructableEntity : Entity, IDamageable
{
    public EntityData data;
    public List<ItemSlot> drops = new List<ItemSlot>();

    [DisplayWithoutEdit] public int health;

    void Start()
    {
        health = data.Health;
    }

    public void Damage(DamageInfo info)
    {
        health -= info.damage;
        if (health > 0) return;

        foreach (var drop in drops) ItemManager.SpawnItems(drop, transform.position);
        Destroy(gameObject);
    }
}
