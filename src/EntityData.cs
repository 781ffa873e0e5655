using UnityEngine;

public class EntityData : ScriptableObject
{
    public int Health = 10;
    /// <summary> The damage a hit needs to knock the entity back. </summary>
    public float Balance = 1;
}
