/*
 * Splits a painted base tilemap into generated layers. For each painted cell it finds the first
 * tile layer whose biome tables contain that tile, draws a replacement from that table and places
 * it on the layer's own tilemap. Tiles found in no table are copied to a bottom tilemap, and water
 * tiles are skipped. Start builds those tilemaps from the Tilemap resource under the grid, hides
 * the base renderer and then runs Generate once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.Serialization;
using System.Linq;

public class TileCorrector : MonoBehaviour
{
    /// <summary> Tilemaps that correspond to the names in tiles </summary>
    [HideInInspector] public Dictionary<string, Tilemap> tilemapLayers = new();

    public static TileCorrector Instance { get; private set; }

    [HideInInspector] public Tilemap baseTilemap;
    Tilemap bottomMap;
    static Tilemap _defaultTilemap;

    static Grid grid;

    [FormerlySerializedAs("tiles")] public List<GeneratedTiles> tileLayers;

    [Header("Debug")]
    public bool recordTime = false;
    public bool regenerateOnValidate = false;

    public Tile waterTile;

    void Awake()
    {
        // A second instance destroys its own object, leaving the first as Instance.
        if(Instance == null) Instance = this;
        else Destroy(gameObject);

        foreach (var t in tileLayers) t.Init();
    }

    void Start()
    {
        baseTilemap = GetComponentInChildren<Tilemap>();
        grid = GetComponentInChildren<Grid>();
        _defaultTilemap = Resources.Load<Tilemap>("Tilemap");

        bottomMap = Instantiate(_defaultTilemap, Vector2.zero, Quaternion.identity);
        bottomMap.transform.parent = grid.transform;
        bottomMap.gameObject.name = "Bottom (/Tiles with no layer)";
        bottomMap.GetComponent<TilemapRenderer>().sortingOrder = -5;

        baseTilemap.GetComponent<TilemapRenderer>().enabled = false;

        foreach (var x in tileLayers)
        {
            Tilemap m = Instantiate(_defaultTilemap, Vector2.zero, Quaternion.identity);
            m.transform.parent = grid.transform;
            m.gameObject.name = x.name;
            m.GetComponent<TilemapRenderer>().sortingOrder = x.layer;

            // Dictionary.Add throws on a repeated key, so layer names must be unique.
            tilemapLayers.Add(x.name, m);
        }

        Generate();
    }

    void Generate()
    {
        float startTime = Time.realtimeSinceStartup; // starts the generation timer

        Vector3Int size = baseTilemap.size;
        Vector2Int origin = new(baseTilemap.origin.x, baseTilemap.origin.y);

        for (int y = 0; y < size.y; y++)
        {
            for (int x = 0; x < size.x; x++)
            {
                Tile b = (Tile)baseTilemap.GetTile(new Vector3Int(origin.x + x, origin.y + y, 0));
                if(b == waterTile) continue;

                GeneratedTiles t = null;
                DropTable<Tile> c = null; 
                        
                // The nested Find stops at the first biome whose table holds the tile, and the
                // lambda stores that table in c as a side effect.
                t = tileLayers.Find(x => x.biome.Find(y => 
                {
                    if(y.table.items.Any(x => x.item == b))
                    {
                        c = y.table;
                        return true;
                    }
                    else return false;
                }) != null);

                if(c == null) 
                {
                    bottomMap.SetTile(new Vector3Int(origin.x + x, origin.y + y, 0), b);
                    continue;
                }

                Tile pick = c.GetItem();
                // A water pick leaves the cell empty on every tilemap.
                if(pick == waterTile) continue;
                tilemapLayers[t.name].SetTile(new Vector3Int(origin.x + x, origin.y + y, 0), pick);
            }
        }

        float endTime = Time.realtimeSinceStartup - startTime; // records generating time
        // Rounds to two decimals, so 0.1234 seconds becomes 0.12.
        endTime = Mathf.Round(endTime * 100)/100;
        if(recordTime) print($"Generating took {endTime} seconds.");
        DebugExt.SaveTime(endTime);
    }
}
