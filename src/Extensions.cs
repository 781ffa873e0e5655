using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Tilemaps;

public static class Extensions
{
    private static List<InteractionTile> iTiles;

    /// <summary>
    /// Calls a after delay seconds.
    /// </summary>
    public static Tween DOAfter(this Component c, Action a, float delay) => DOVirtual.DelayedCall(delay, () => a());

    /// <summary>
    /// Fades the group in or out. Interactivity and raycast blocking switch at once.
    /// </summary>
    public static void Group(this CanvasGroup group, bool show, float duration = 0.25f)
    {
        group.DOFade(show ? 1 : 0, duration);
        group.interactable = show;
        group.blocksRaycasts = show;
    }

    /// <summary>
    /// The layer whose place is nearest to h.
    /// </summary>
    public static GeneratedTiles GetClosest(this List<GeneratedTiles> layers, float h)
    {
        GeneratedTiles closest = null;
        float dist = float.MaxValue;
        foreach (var layer in layers)
        {
            float d = Mathf.Abs(layer.place - h);
            if (d < dist) { dist = d; closest = layer; }
        }
        return closest;
    }

    /// <summary>
    /// The InteractionTile listing this tile, or null. The list is loaded once.
    /// </summary>
    public static InteractionTile GetITile(this Tile tile)
    {
        iTiles ??= Resources.LoadAll<InteractionTile>("InteractionTiles").ToList();
        return iTiles.Find(x => x.tiles.Contains(tile));
    }

    public static Vector3 Unround(this Vector3Int v) => new Vector3(v.x, v.y, v.z);
}
