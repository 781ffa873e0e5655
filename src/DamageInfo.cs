/*
 * One hit's data: its damage, direction, knockback strength and burn and freeze flags; the second
 * constructor copies every field of another hit.
 */
using UnityEngine;

[System.Serializable]
public class DamageInfo
{
    public int damage;
    public Vector2 dir;
    public float knockStrength;
    public bool burn;
    public bool freeze;

    public DamageInfo() { }

    public DamageInfo(DamageInfo other)
    {
        damage = other.damage;
        dir = other.dir;
        knockStrength = other.knockStrength;
        burn = other.burn;
        freeze = other.freeze;
    }
}
