using UnityEngine;

public class ItemObj : ScriptableObject
{
    public string description;
    /// <summary> The inventory sorts by this. </summary>
    public int category;
}
