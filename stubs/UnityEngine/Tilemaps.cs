// Stand-in for Unity's Tilemaps module (Tilemap, TileBase, Tile, TilemapRenderer, Grid) and the
// FormerlySerializedAs attribute. A tilemap keeps its cells in a dictionary; origin and size are
// the bounds of the cells set since the last ClearAllTiles.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Grid : Behaviour { }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAs : Attribute
    {
        public FormerlySerializedAs(string oldName) { }
    }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : ScriptableObject { }

    public class Tile : TileBase
    {
        public Sprite sprite;
    }

    public class TilemapRenderer : Renderer { }

    public class Tilemap : Behaviour
    {
        Dictionary<Vector3Int, TileBase> cells = new();
        Vector3Int min, max;

        public Vector3Int origin => cells.Count == 0 ? default : min;
        public Vector3Int size => cells.Count == 0 ? default : new(max.x - min.x + 1, max.y - min.y + 1, 1);

        public TileBase GetTile(Vector3Int position) => cells.GetValueOrDefault(position);

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) { cells.Remove(position); return; }
            if (cells.Count == 0) min = max = position;
            min = new(Math.Min(min.x, position.x), Math.Min(min.y, position.y), 0);
            max = new(Math.Max(max.x, position.x), Math.Max(max.y, position.y), 0);
            cells[position] = tile;
        }

        public void ClearAllTiles() => cells.Clear();
    }
}
