using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// How the listed tiles behave when walked on, and what may spawn on them.
/// </summary>
public class InteractionTile : ScriptableObject
{
    public List<TileBase> tiles = new List<TileBase>();
    public bool liquid;
    public float speedMulti = 1;

    [Header("Entities")]
    public bool canSpawnEntities;
    [Range(0, 1)] public float chance;
    public DropTable<Entity> spawns;
}
