/*
 * Checks procedural island generation in the main scene. It covers layer placement, entity
 * spawning, the pathfinding grid scan, reseeding and distance culling of entities. Further tests
 * cover the preview texture, tile correction in the hub scene and the list and drop-table helpers
 * used for tiles. Cell turns world positions into tile cells at two cells per unit. Tiles collects
 * every non-null tile inside a tilemap's bounds, so that whole maps can be compared cell by cell.
 */
using System.Collections.Generic;
using System.Linq;
using LibNoise.Unity;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class WorldTests
{
    /// <summary>
    /// Tiles are half a unit, so world (1.3, -0.2) maps to cell (3, 0).
    /// </summary>
    static Vector3Int Cell(Vector2 world) => new Vector3Int(Mathf.RoundToInt(world.x * 2), Mathf.RoundToInt(world.y * 2), 0);

    static IEnumerable<Vector3Int> Cells(Tilemap m)
    {
        // This walks the tilemap's bounding box row by row from its origin, always at z 0.
        for (int y = 0; y < m.size.y; y++)
            for (int x = 0; x < m.size.x; x++)
                yield return new Vector3Int(m.origin.x + x, m.origin.y + y, 0);
    }

    static Dictionary<Vector3Int, TileBase> Tiles(Tilemap m) => Cells(m).Where(c => m.GetTile(c) != null).ToDictionary(c => c, m.GetTile);

    [Fact]
    public void MainScene_PlacesPlayerOnLandBesideThePortal()
    {
        Fresh.MainScene();
        var gen = TileGenerator.Instance;
        Vector2 player = Player.Instance.transform.position;
        Assert.NotNull(gen.baseTilemap.GetTile(Cell(player)));
        Assert.True(Vector2.Distance(player, gen.portal.transform.position) < 1.5f);
    }

    [Fact]
    public void Generate_PutsEachTileOnItsLayer_SpawnsEntitiesOnSpawnTiles_AndScansTheGrid()
    {
        Fresh.MainScene();
        var gen = TileGenerator.Instance;
        var baseTiles = Tiles(gen.baseTilemap);
        Assert.NotEmpty(baseTiles);
        // The base map never holds the water tile; water is the absence of a tile.
        Assert.DoesNotContain(Scenes.Water, baseTiles.Values);
        foreach (var (cell, tile) in baseTiles)
            Assert.Single(gen.tilemapLayers.Values, m => m.GetTile(cell) == tile);
        // Each base tile sits on exactly one layer, and the totals match, so the layers hold no
        // extra tiles.
        Assert.Equal(baseTiles.Count, gen.tilemapLayers.Values.Sum(m => Tiles(m).Count));
        // The falloff sinks the border into water.
        Assert.All(baseTiles.Keys, c => Assert.True(Mathf.Abs(c.x) < 95 && Mathf.Abs(c.y) < 95));

        var env = Object.FindObjectOfType<EnvironmentManager>().transform;
        Assert.NotEmpty(gen.generatedEntities);
        Assert.All(gen.generatedEntities, e =>
        {
            Assert.Equal(env, e.transform.parent);
            // The entity's cell on the base map must be a tile whose ITile allows spawning. The
            // cast throws if that tile is not a Tile.
            Assert.True(((Tile)baseTiles[Cell(e.transform.position)]).GetITile().canSpawnEntities);
        });

        var grid = (Pathfinding.GridGraph)Object.FindObjectOfType<AstarPath>().graphs[0];
        // A node a tile, at the tiles' half unit: the graph covers the whole map.
        Assert.Equal((200, 200, 0.5f), (grid.width, grid.depth, grid.nodeSize));
        Assert.Equal(200 * 200, grid.nodes.Length);
        // Generation records at least one non-negative timing.
        Assert.Contains(DebugExt.Times, t => t >= 0);
    }

    [Fact]
    public void GenerateNew_WithNewSeedReplacesTheIsland_WithoutRebuildsIt()
    {
        Fresh.MainScene();
        var gen = TileGenerator.Instance;
        // Each layer's cells: which tile variant a table gives is random, the island isn't.
        string Island() => string.Join(";", gen.tilemapLayers.Select(l => l.Key + string.Join(",", Tiles(l.Value).Keys)));
        var first = Island();
        var oldEntities = gen.generatedEntities.ToList();
        // An entity broken in play is gone when the island is cleared.
        Object.Destroy(oldEntities[0].gameObject);
        // Unity destroys objects at the end of a frame, so this frame is needed for the entity to
        // be truly gone.
        Runtime.Frame();
        int times = DebugExt.Times.Count;
        var (log, stderr) = (new System.IO.StringWriter(), System.Console.Error);
        // Errors written during regeneration are captured here, so that the test can require an
        // empty log.
        System.Console.SetError(log);

        gen.GenerateNew(false);
        Runtime.Run(1);
        // Regenerating without a new seed rebuilds the same island.
        Assert.Equal(first, Island());

        int seed = gen.seed;
        gen.GenerateNew(true);
        // A pass waits at least a frame per entity.
        Runtime.Run(3);
        System.Console.SetError(stderr);
        // One culling loop runs after each Generate, and it still deactivates far entities.
        Assert.Equal("", log.ToString());
        var player = Player.Instance.transform;
        Assert.Contains(gen.generatedEntities, e => !e.gameObject.activeSelf);
        // Entities within 30 units of the player stay active, and all others are deactivated.
        Assert.All(gen.generatedEntities, e => Assert.Equal(Vector2.Distance(e.transform.position, player.position) <= 30, e.gameObject.activeSelf));
        Assert.NotEqual(seed, gen.seed);
        Assert.NotEqual(first, Island());
        Assert.All(oldEntities, e => Assert.True(e == null));
        Assert.All(gen.generatedEntities, e => Assert.True(e != null));
        Assert.Equal(Tiles(gen.baseTilemap).Count, gen.tilemapLayers.Values.Sum(m => Tiles(m).Count));
        // Each of the two GenerateNew calls records one timing.
        Assert.Equal(times + 2, DebugExt.Times.Count);
    }

    [Theory]
    [InlineData(TileGenerator.NoiseType.Voronoi)]
    [InlineData(TileGenerator.NoiseType.Billow)]
    public void Generate_BuildsAnIslandFromOtherNoise(TileGenerator.NoiseType type)
    {
        // The same noise type is used for both the height noise and the biome noise.
        Fresh.MainScene(g => g.noiseType = g.biomeType = type);
        var gen = TileGenerator.Instance;
        var land = Tiles(gen.baseTilemap);
        // The island needs at least 100 land cells and no more than half of the 200×200 map.
        Assert.InRange(land.Count, 100, 200 * 200 / 2);
        Assert.True(gen.tilemapLayers.Values.Count(m => Tiles(m).Count > 0) >= 2);
        Assert.NotNull(gen.baseTilemap.GetTile(Cell(Player.Instance.transform.position)));
    }

    [Fact]
    public void EnvironmentManager_DeactivatesFarEntities_ReactivatesNearOnes_DropsDestroyed()
    {
        Fresh.MainScene();
        var trees = TileGenerator.Instance.generatedEntities.Select(e => e.GetComponent<EntityDisabler>()).ToList();
        var player = Player.Instance.transform;
        player.position = new Vector3(45, 45, 0);
        Runtime.Run(4);
        Assert.Contains(trees, t => !t.gameObject.activeSelf);
        // Entities are culled at the same 30-unit radius around the player's new position.
        Assert.All(trees, t => Assert.Equal(Vector2.Distance(t.position, player.position) <= 30, t.gameObject.activeSelf));

        player.position = Vector3.zero;
        Object.Destroy(trees[0].gameObject);
        Runtime.Run(6);
        // The destroyed entity is skipped, because checking it would touch a dead object.
        Assert.All(trees.Skip(1), t => Assert.Equal(Vector2.Distance(t.position, player.position) <= 30, t.gameObject.activeSelf));
        var list = (List<EntityDisabler>)typeof(EnvironmentManager).GetField("entities", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(Object.FindObjectOfType<EnvironmentManager>());
        // The manager's private list is read through reflection to show that it dropped the
        // destroyed entity.
        Assert.Equal(trees.Count - 1, list.Count);
    }

    [Fact]
    public void Preview_ColoursLandByTileMean_WaterAsBackground_OutlinesWaterNextToLand()
    {
        Fresh.MainScene();
        var preview = Object.FindObjectOfType<PreviewGenerator>();
        var tex = preview.tex;
        Assert.Equal((60, 60), (tex.width, tex.height));
        var bg = new Color(240f / 255f, 227f / 255f, 185f / 255f);
        // Each land colour is read from pixel (0,0) of that tile's sprite texture.
        var land = new[] { Scenes.Sand, Scenes.Grass, Scenes.Forest }.Select(t => t.sprite.texture.GetPixel(0, 0)).ToList();
        // Colours match when the summed RGB difference is under 1e-4.
        bool IsTile(Color c) => land.Any(l => Mathf.Abs(l.r - c.r) + Mathf.Abs(l.g - c.g) + Mathf.Abs(l.b - c.b) < 1e-4f);
        bool IsLand(int x, int y) => x >= 0 && y >= 0 && x < 60 && y < 60 && IsTile(tex.GetPixel(x, y));
        bool NextToLand(int x, int y) => Enumerable.Range(-1, 3).Any(dx => Enumerable.Range(-1, 3).Any(dy => (dx, dy) != (0, 0) && IsLand(x + dx, y + dy)));
        int black = 0;
        for (int x = 0; x < 60; x++)
            for (int y = 0; y < 60; y++)
            {
                var c = tex.GetPixel(x, y);
                // A black pixel is an outline and must touch land in one of its eight neighbours.
                // A background pixel must touch none, and any other pixel must be a land colour.
                if (c == Color.black) { black++; Assert.True(NextToLand(x, y)); }
                else if (c == bg) Assert.False(NextToLand(x, y));
                else Assert.True(IsTile(c));
            }
        // The corner must be background, and at least one outline pixel must exist.
        Assert.True(black > 0 && tex.GetPixel(0, 0) == bg);
        Assert.Same(tex, Object.FindObjectOfType<UnityEngine.UI.RawImage>().texture);
    }

    [Fact]
    public void HubScene_CorrectsTilesOntoLayers_AndSpawnsThePlayerAtThePortal()
    {
        Fresh.HubScene();
        var corrector = TileCorrector.Instance;
        var baseMap = corrector.baseTilemap;
        Assert.False(baseMap.GetComponent<TilemapRenderer>().enabled);
        var bottom = Object.FindObjectOfType<Grid>().GetComponentsInChildren<Tilemap>().Single(m => m.name.StartsWith("Bottom"));
        var grass = corrector.tilemapLayers["Grass"];
        foreach (var (cell, tile) in Tiles(baseMap))
        {
            // A water cell leaves every layer empty, the Bottom map included. Path cells go to
            // Bottom and sand cells to the Sand layer. Any other tile becomes grass or forest on
            // the Grass layer.
            if (tile == Scenes.Water) Assert.All(corrector.tilemapLayers.Values.Append(bottom), m => Assert.Null(m.GetTile(cell)));
            else if (tile == Scenes.Path) Assert.Same(tile, bottom.GetTile(cell));
            else if (tile == Scenes.Sand) Assert.Same(tile, corrector.tilemapLayers["Sand"].GetTile(cell));
            else Assert.Contains(grass.GetTile(cell), new TileBase[] { Scenes.Grass, Scenes.Forest });
        }
        Assert.Contains(Tiles(grass).Values, t => t == Scenes.Forest);

        var player = Player.Instance;
        var portal = Object.FindObjectOfType<VoidPortalScript>();
        Assert.Equal((Vector2)portal.transform.position, (Vector2)player.transform.position);
        var renderer = player.Visuals.GetComponent<SpriteRenderer>();
        // The player's sprite stays hidden at first and appears within 0.3 s, with the Spawn
        // animation set.
        Assert.False(renderer.enabled);
        Runtime.Run(0.3f);
        Assert.True(renderer.enabled);
        Assert.True(player.Visuals.GetComponent<Animator>().GetBool("Spawn"));
    }

    [Fact]
    public void Tables_ClosestLayer_BiomeFallback_AndZeroWeights()
    {
        var layers = new List<GeneratedTiles> { new() { name = "Low", place = 0.2f }, new() { name = "High", place = 0.6f } };
        // 0.39 is 0.19 from Low and 0.21 from High, so Low wins. 0.41 reverses the distances.
        Assert.Equal("Low", layers.GetClosest(0.39f).name);
        Assert.Equal("High", layers.GetClosest(0.41f).name);

        var table = new DropTable<Tile>();
        var layer = new GeneratedTiles { biome = { new() { biome = "Plains", table = table }, new() { biome = "Forest", table = new() } } };
        var heights = new BiomeHeights { biomes = new() { new() { name = "Desert", height = 0.5f } } };
        // No biome entry matches Desert, so the first entry's table is returned.
        Assert.Same(table, layer.GetTiles(0.5f, heights));

        var drops = new DropTable<int> { items = { new() { item = 1, weight = 0 }, new() { item = 2, weight = 1 }, new() { item = 3, weight = 0 } } };
        drops.Init();
        // Items with zero weight are never drawn, so all 200 draws after Init return 2.
        Assert.All(Enumerable.Range(0, 200), _ => Assert.Equal(2, drops.GetItem()));
    }
}
