/*
 * Generates a square island on a grid of tilemaps. Start picks a seed, makes one tilemap per entry
 * in tileLayers and calls Generate. Generate resizes and scans the pathfinding graph and builds an
 * edge falloff. For each cell it subtracts the falloff from a height noise to pick a layer, while
 * a second noise picks a biome table within that layer. PlaceTile writes tiles and may spawn
 * entities, then the portal and player go near the land cell closest to the origin. GenerateNew
 * clears the tilemaps and runs it again.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using LibNoise;
using LibNoise.Generator;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Tilemaps;

public class TileGenerator : MonoBehaviour
{
    public static TileGenerator Instance { get; private set; }

    /// <summary>
    /// Side length of the map in cells; Generate replaces it with its absolute value.
    /// </summary>
    [Header("General")] public int size = 500;

    /// <summary>
    /// Exponent of the falloff curve; higher values keep the centre flat longer and make the drop
    /// near the rim steeper.
    /// </summary>
    [FormerlySerializedAs("falloffvar3")] public float falloffPower = 3;
    /// <summary>
    /// Scales the (1 - distance) term; falloff reaches 0.5 at distance neg / (1 + neg), about 0.69
    /// for 2.2, so larger values push that point toward the rim.
    /// </summary>
    [FormerlySerializedAs("fallofvar4")] public float falloffNeg = 2.2f;
    /// <summary>
    /// Divides cell indices before sampling, so larger values stretch the noise; with 3, cell 30
    /// samples at 10 plus the seed.
    /// </summary>
    public float detail = 3;

    [Header("Tiles")] [FormerlySerializedAs("tiles")]
    public List<GeneratedTiles> tileLayers;

    [HideInInspector] public Tilemap baseTilemap;

    [Header("Seed")] public bool generateSeed = true;
    /// <summary>
    /// Added to both noise coordinates to shift the sampled region; generated seeds lie in -1000 to
    /// 1000.
    /// </summary>
    [DisplayWithoutEdit] public int seed = 0;

    public NoiseType noiseType;

    private Grid grid;
    private Tilemap _defaultTilemap;
    private EnvironmentManager envman;

    private AstarPath pathGrid;

    public Tile waterTile;

    public VoidPortalScript portal;

    [Header("Biomes")] public BiomeHeights biomeHeights;
    public NoiseType biomeType;
    public float biomeDetail;

    [Header("Noise")] public float voronoiFreq;

    public float voronoiDispl;

    public float billowFreq;
    [FormerlySerializedAs("billowIacur")] public float billowLacunarity;
    public float billowPersist;
    public int billowOctaves;

    [Header("Debug")] public bool recordTime = false;
    public bool regenerateOnValidate = false;

    [HideInInspector] public List<Entity> generatedEntities = new List<Entity>();
    /// <summary>
    /// Keyed by layer name; Start uses Add, so two layers with the same name throw an
    /// ArgumentException.
    /// </summary>
    [HideInInspector] public Dictionary<string, Tilemap> tilemapLayers = new Dictionary<string, Tilemap>();

    public enum NoiseType
    {
        Perlin,
        Voronoi,
        Billow,
    }

    private const float MaxPlayerDist = 40f;

    private void Awake()
    {
        // The first instance stays; any later one destroys its own GameObject.
        if (Instance == null) Instance = this;
        else Destroy(gameObject);

        // Tables are initialised here, before Start's first Generate draws from them.
        foreach (var tile in tileLayers)
        {
            tile.Init();
        }
    }

    #region Start

    private void Start()
    {
        if (generateSeed)
        {
            // 0 to 1000, then negated half of the time.
            seed = Mathf.RoundToInt(UnityEngine.Random.value * 1000);
            seed = UnityEngine.Random.value > 0.5 ? seed : -seed;
        }

        baseTilemap = GetComponentInChildren<Tilemap>();
        grid = GetComponentInChildren<Grid>();
        _defaultTilemap = Resources.Load<Tilemap>("Tilemap");
        pathGrid = GetComponentInChildren<AstarPath>();

        envman = GetComponentInChildren<EnvironmentManager>();

        foreach (GeneratedTiles tile in tileLayers)
        {
            // One copy of the Resources Tilemap prefab per layer, parented to the grid so it
            // shares the grid's cells; the sortingOrder stacks the layers by their layer value.
            Tilemap created = Instantiate(_defaultTilemap, Vector2.zero, Quaternion.identity);
            created.transform.parent = grid.transform;
            created.gameObject.name = tile.name;
            created.GetComponent<TilemapRenderer>().sortingOrder = tile.layer;
            tilemapLayers.Add(tile.name, created);
        }

        Generate();
    }

    #endregion

    private void OnValidate()
    {
        foreach (var tile in tileLayers)
        {
            tile.Init();
        }

        // Table re-initialisation runs in edit mode too; regeneration happens only in play mode
        // and only when regenerateOnValidate is set.
        if (!Application.isPlaying) return;

        if (regenerateOnValidate) Generate();
    }

    private void Generate()
    {
        float start = Time.realtimeSinceStartup;

        //Clear all entities
        generatedEntities.ForEach(x => { if (x != null) Destroy(x.gameObject); });

        generatedEntities.Clear();

        //Generation
        size = Mathf.Abs(size);
        // Centres the map on cell (0,0): size 500 gives offset (-250,-250), so cells run from -250
        // to 249.
        var offset = -(new Vector2Int(size, size) / 2);

        Pathfinding.GridGraph graph = (Pathfinding.GridGraph)pathGrid.graphs[0];
        // One pathfinding node per tile, at the tiles' half-unit size, so the graph covers the
        // whole map, e.g. size 500 gives a 500 by 500 graph at node size 0.5.
        graph.SetDimensions(size, size, 0.5f);
        graph.center = Vector2.zero;

        pathGrid.ScanAsync();


        //Falloff Map

        float[,] falloff = new float[size, size];

        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                // Maps the index into -1 to 1, e.g. with size 500, x 0 gives -1 and x 250 gives 0.
                float _x = x / (float)size * 2 - 1;
                float _y = y / (float)size * 2 - 1;
                // Taking the larger axis distance makes the falloff square rather than round.
                float value = Mathf.Max(Mathf.Abs(_x), Mathf.Abs(_y));
                // With power 3 and neg 2.2, value 0 gives 0, value 0.5 gives 0.125 / (0.125 +
                // 1.331), about 0.09, and value 1 gives 1, so mostly the rim is pushed down.
                float fall =
                    Mathf.Pow(value, falloffPower) /
                    (Mathf.Pow(value, falloffPower) + Mathf.Pow(falloffNeg - falloffNeg * value, falloffPower));
                falloff[x, y] = fall;
            }
        }


        //Create tiles

        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                var cell = new Vector3Int(offset.x + x, offset.y + y, 0);

                // Rim cells, with falloff near 1, drop toward the lowest layers; the biome noise
                // has its own detail and no falloff.
                PlaceTile(cell, Noise(x / detail + seed, y / detail + seed, noiseType) - falloff[x, y],
                    Noise(x / biomeDetail + seed, y / biomeDetail + seed, biomeType));
            }
        }

        envman.Init();


        //Find closest tile
        TileBase spawnTile = null;

        var nearest = Vector2.zero;
        var lastDist = Mathf.Infinity;

        // Searches the base tilemap bounds for the non-empty cell nearest cell (0,0); water cells
        // were never set, so the result is land, and on equal distance the first found in row
        // order wins.
        for (int y = baseTilemap.origin.y; y < baseTilemap.origin.y + baseTilemap.size.y; y++)
            for (int x = baseTilemap.origin.x; x < baseTilemap.origin.x + baseTilemap.size.x; x++)
            {
                var tile = baseTilemap.GetTile(new Vector3Int(x, y, 0));

                if (tile == null)
                {
                    continue;
                }

                var v2 = new Vector2(x, y);
                var dist = Vector2.Distance(v2, Vector2.zero);

                if (dist < lastDist)
                {
                    spawnTile = tile;
                    lastDist = dist;
                    nearest = v2;
                }
            }

        // Unit vector from the origin toward that cell; if the cell is the origin itself,
        // Normalize leaves it zero.
        var away = nearest - Vector2.zero;
        away.Normalize();

        // Converts the cell to a world position using the half-unit cells, then steps one unit
        // farther out, e.g. cell (10,0) becomes (5,0) and then (6,0).
        nearest *= 0.5f;

        nearest += away;

        portal.transform.position = nearest;

        Player player = Player.Instance;
        player.Movement.spawnWithAnim = true;
        player.Movement.Spawn(nearest);

        float end = Time.realtimeSinceStartup - start;
        // Rounds to two decimals, e.g. 1.2345 becomes 123.45, then 123, then 1.23.
        end = Mathf.Round(end * 100) / 100;
        if (recordTime) print($"Generating took {end} seconds.");
        // Saved whether or not recordTime is set.
        DebugExt.SaveTime(end);
    }

    /// <summary>
    /// Perlin uses Unity's sampler. Voronoi and Billow build a LibNoise module from the current
    /// fields on every call and sample it at z 0. Any other type gives 0.
    /// </summary>
    private float Noise(float x, float y, NoiseType n)
    {
        switch (n)
        {
            case NoiseType.Perlin:
                return Mathf.PerlinNoise(x, y);
            case NoiseType.Voronoi:
                var v = new Voronoi(voronoiFreq, voronoiDispl, 1, true);
                return (float)v.GetValue(x, y, 0);
            case NoiseType.Billow:
                var b = new Billow(billowFreq, billowLacunarity, billowPersist, billowOctaves, 1, QualityMode.High);
                return (float)b.GetValue(x, y, 0);
            default:
                return 0;
        }
    }

    public void GenerateNew(bool newSeed)
    {
        // Outside play mode Start has not assigned the tilemaps, so the method returns at once.
        if (!Application.isPlaying) return;

        if (newSeed)
        {
            seed = Mathf.RoundToInt(UnityEngine.Random.value * 1000);
            seed = UnityEngine.Random.value > 0.5 ? seed : -seed;
        }

        // Generate does not clear tiles itself, so the base and layer tilemaps are emptied here;
        // entities are cleared inside Generate.
        baseTilemap.ClearAllTiles();
        foreach (var item in tilemapLayers)
        {
            item.Value.ClearAllTiles();
        }

        Generate();
    }

    private void GenerateEntities()
    {
    }

    private void PlaceTile(Vector3Int pos, float h, float b)
    {
        // The height picks a layer through GetClosest, the biome value picks that layer's table,
        // and GetItem draws the tile from it.
        GeneratedTiles layer = tileLayers.GetClosest(h);
        Tile tile = layer.GetTiles(b, biomeHeights).GetItem();

        // Water cells therefore stay null and are skipped by the spawn search in Generate.
        if (tile == waterTile) return; //Don't place tiles on top of the BaseTileMap

        InteractionTile interaction = tile.GetITile();

        // Each tile goes on the base tilemap and again on its own layer's tilemap.
        baseTilemap.SetTile(pos, tile);

        tilemapLayers.TryGetValue(layer.name, out var tilemap);

        tilemap.SetTile(pos, tile);

        if (interaction != null)
        {
            if (interaction.canSpawnEntities)
            {
                // Random.value lies in 0 to 1, so a chance of 0.1 spawns on about one such tile in
                // ten.
                if (UnityEngine.Random.value < interaction.chance)
                {
                    // Scaling by 0.5 matches the half-unit cells; adding the entity to
                    // generatedEntities lets the next Generate destroy it.
                    Entity ent = Instantiate(interaction.spawns.GetItem(), pos.Unround() * 0.5f, Quaternion.identity);
                    ent.transform.parent = envman.transform;

                    generatedEntities.Add(ent);
                }
            }
        }
    }
}

/// <summary>
/// One height band: a name that also keys its tilemap, a sorting layer, a place value in 0 to 1,
/// and one drop table per biome.
/// </summary>
[Serializable]
public class GeneratedTiles
{
    public string name;
    public int layer;

    [Range(0, 1)] public float place;

    public List<BiomeTiles> biome = new List<BiomeTiles>();

    public void Init()
    {
        foreach (BiomeTiles biomeTiles in biome)
        {
            biomeTiles.table.Init();
        }
    }

    /// <summary>
    /// h is the biome noise value. The nearest biome height wins if it is strictly within 1, and
    /// ties keep the earlier one: biomes at 0.2 and 0.7 with h 0.5 give 0.3 and 0.2, so the second
    /// wins. Without a match the first table is used, and an empty list returns null.
    /// </summary>
    public DropTable<Tile> GetTiles(float h, BiomeHeights b)
    {
        Biome chosenBiome = null;
        var closestDist = 1f;

        foreach (var biome in b.biomes)
        {
            var dist = Mathf.Abs(h - biome.height);
            if (dist < closestDist)
            {
                closestDist = dist;
                chosenBiome = biome;
            }
        }

        if (chosenBiome != null)
        {
            var item = biome.Find(x => x.biome == chosenBiome.name);
            if (item != null)
                return item.table;
        }

        if (biome.Count > 0)
            return biome[0].table;

        return null;
    }
}

[Serializable]
public class BiomeTiles
{
    /// <summary>
    /// Must equal a Biome name for GetTiles to select this table.
    /// </summary>
    public string biome;
    public DropTable<Tile> table;
}

[Serializable]
public class BiomeHeights
{
    public List<Biome> biomes;
    [HideInInspector] public Dictionary<float, Biome> biomeKeys = new Dictionary<float, Biome>();
}

[Serializable]
public class Biome
{
    public string name;
    /// <summary>
    /// Compared against the biome noise value in GetTiles.
    /// </summary>
    [Range(0, 1)] public float height;
}
