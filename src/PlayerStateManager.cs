/*
 * Looks up which interaction tile is under the player and publishes its liquid flag as swimming
 * and its speed multiplier for PlayerMovement. When no loaded InteractionTile lists the tile under
 * the player, the water tile's values are used.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.InputSystem;
using DG.Tweening;
using System.Linq;

public class PlayerStateManager : MonoBehaviour
{
    Player player;

    [Header("Values")]
    public float speedMulti = 1;
    public bool swimming = false;
    public bool moving = false;

    public Tilemap tilemap;

    [Header("Debug")]
    [DisplayWithoutEdit] public InteractionTile tile;
    List<InteractionTile> _itiles;
    public InteractionTile waterTile;

    void Start()
    {
        player = GetComponent<Player>();

        _itiles = Resources.LoadAll<InteractionTile>("InteractionTiles").ToList();

        // The first check is delayed 0.1 seconds after Start.
        this.DOAfter(() => CheckState(), 0.1f);
    }

    public void CheckState()
    {
        Vector3 pos = transform.position;
        // Positions are doubled and y is shifted by 0.88 before rounding, so (1.3, 0.7) maps to
        // cell (3, 1).
        Vector3Int cell = new(Mathf.RoundToInt(pos.x*2), Mathf.RoundToInt(pos.y*2-0.88f), 0);
        TileBase t = tilemap.GetTile(cell);
        tile = _itiles.Find(x => x.tiles.Contains(t));
        moving = PlayerMovement.Movement != Vector2.zero;
        if(tile != null)
        {
            swimming = tile.liquid;
            speedMulti = tile.speedMulti;
        }
        else
        {
            swimming = waterTile.liquid;
            speedMulti = waterTile.speedMulti;
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Vector3 pos = transform.position;
        Gizmos.DrawWireSphere(new(pos.x, pos.y - 0.4f, 0), 0.3f);
    }
}
