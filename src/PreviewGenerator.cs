/*
 * Draws a small top-down island map into a texture shown on a RawImage. Generate builds a square
 * falloff mask, then samples Perlin noise for height (minus the mask) and a second Perlin field
 * for biome, picks a tile per pixel from the configured layers and paints that tile's average
 * sprite colour, with water painted as the background colour. A final pass outlines land in black
 * on the water pixels bordering it. Start and GenerateNew pick a random seed when asked, and
 * OnValidate can regenerate in play mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using LibNoise;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Serialization;
using TMPro;

public class PreviewGenerator : MonoBehaviour
{
    public Texture2D tex;
    [Header("General")]
    public int size = 60;
    public float detail = 3;
    [Header("Seed")]
    public bool generateSeed = true;
    [DisplayWithoutEdit] public int seed = 0;
    [Header("Debug")]
    public bool recordTime = false;
    public bool regenerateOnValidate = false;
    [Header("Tiles")]
    [FormerlySerializedAs("tiles")]
    public List<GeneratedTiles> tileLayers;
    public Tile waterTile;
    /// <summary>
    /// Per-tile average colour cache filled lazily by GetCol; water is never stored.
    /// </summary>
    private Dictionary<Tile, Color> tcol = new Dictionary<Tile, Color>();
    /// <summary>
    /// Colour painted for water; the wall pass and IsLand also test against it.
    /// </summary>
    private Color BG = new Color(240f / 255f, 227f / 255f, 185f / 255f);

    private RawImage image;

    [FormerlySerializedAs("falloffvar3")] public float falloffPower = 3;
    [FormerlySerializedAs("fallofvar4")] public float falloffNeg = 2.2f;

    [Header("Biomes")]
    public BiomeHeights biomeHeights;
    public float biomeDetail;

    private void Awake()
    {
        foreach (var item in tileLayers)
        {
            item.Init();
        }
    }

    private void Start()
    {
        image = GetComponent<RawImage>();
        if (generateSeed)
        {
            // Seed ends up in -1000..1000 with a random sign and offsets both Perlin lookups.
            seed = Mathf.RoundToInt(UnityEngine.Random.value * 1000);
            seed = UnityEngine.Random.value > 0.5f ? seed : -seed;
        }
        Generate();
    }

    private void OnValidate()
    {
        foreach (var item in tileLayers)
        {
            item.Init();
        }
        // Layers are re-initialised on every inspector edit, but regeneration happens only in play
        // mode, where image has been assigned.
        if (!Application.isPlaying) return;
        if (regenerateOnValidate) Generate();
    }

    private void Generate()
    {
        float stime = Time.realtimeSinceStartup;
        size = Mathf.Abs(size);
        Color[,] pxls;

        float[,] falloffValues = new float[size, size];
        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                // Maps the pixel to -1..1 and takes the larger axis distance from the centre,
                // giving a square mask. The curve v^p / (v^p + (n - n·v)^p) is 0 at the centre and
                // 1 at the edge; with p = 3 and n = 2.2, v = 0.5 gives 0.125 / (0.125 + 1.331) ≈
                // 0.086.
                float fX = (float)x / size * 2f - 1f;
                float fY = (float)y / size * 2f - 1f;
                float val = Mathf.Max(Mathf.Abs(fX), Mathf.Abs(fY));
                float to = Mathf.Pow(val, falloffPower) / (Mathf.Pow(val, falloffPower) + Mathf.Pow(falloffNeg - falloffNeg * val, falloffPower));
                falloffValues[x, y] = to;
            }
        }

        tex.Resize(size, size);
        pxls = new Color[size, size];
        tex.Apply();
        //For loop
        for (int x = 0; x < size; x++)
        {
            for (int y = 0; y < size; y++)
            {
                // Subtracting the mask pulls heights down toward the border so edges fall into the
                // lowest layers; the biome field uses its own scale.
                DrawTile(x, y, Mathf.PerlinNoise(x / detail + seed, y / detail + seed) - falloffValues[x, y], Mathf.PerlinNoise(x / biomeDetail + seed, y / biomeDetail + seed), ref pxls);
            }
        }


        //Wall pass
        for (int x = 0; x < size; x++)
        {
            for (int y = 0; y < size; y++)
            {
                Color t = pxls[x, y];
                // Only water pixels can become walls.
                if (t != BG) continue;
                if (IsWall(ref pxls, ref x, ref y))
                {
                    // The array keeps the background colour and only the texture turns black, so
                    // new walls don't count as land for later pixels and the outline stays one
                    // pixel wide.
                    pxls[x, y] = t;
                    tex.SetPixel(x, y, Color.black);
                    continue;
                }
            }
        }

        tex.anisoLevel = 1;
        tex.filterMode = FilterMode.Point;
        // Uploads the SetPixel changes from both passes.
        tex.Apply();
        image.texture = tex;

        float ftime = Time.realtimeSinceStartup - stime;
        // Rounds the duration to two decimals.
        ftime = Mathf.Round(ftime * 100) / 100f;
        if (recordTime) print($"Generating took {ftime} seconds.");
        DebugExt.SaveTime(ftime);
    }

    public void GenerateNew(bool newSeed)
    {
        if (!Application.isPlaying) return;
        if (newSeed)
        {
            seed = Mathf.RoundToInt(UnityEngine.Random.value * 1000);
            seed = UnityEngine.Random.value > 0.5f ? seed : -seed;
        }
        Generate();
    }

    private void DrawTile(int x, int y, float height, float biomeHeight, ref Color[,] pxls)
    {
        GeneratedTiles layer = Extensions.GetClosest(tileLayers, height);
        Tile t = layer.GetTiles(biomeHeight, biomeHeights).GetItem();
        Color c = GetCol(t, ref pxls);
        pxls[x, y] = c;
        tex.SetPixel(x, y, c);
    }

    private Color GetCol(Tile t, ref Color[,] pxls)
    {
        Color co;
        // The cache is checked first; water returns the background colour on each call without
        // being cached.
        if (tcol.TryGetValue(t, out co)) return co;
        if (t == waterTile) return BG;
        Texture2D texture = t.sprite.texture;
        // Averages RGB over the sprite's whole texture, not just its rect, and drops alpha;
        // GetPixels needs the texture to be readable.
        Color[] cs = texture.GetPixels();
        float r = 0f;
        float g = 0f;
        float b = 0f;
        for (int i = 0; i < cs.Length; i++)
        {
            r += cs[i].r;
            g += cs[i].g;
            b += cs[i].b;
        }
        float div = cs.Length;
        Color final = new Color(r / div, g / div, b / div);
        tcol.Add(t, final);
        return final;
    }

    /// <summary>
    /// Determines if a position is a wall.
    /// </summary>
    private bool IsWall(ref Color[,] pxls, ref int x, ref int y)
    {
        // Checks all eight neighbours; any land among them makes this pixel a wall.
        if (IsLand(x - 1, y - 1, ref pxls)
            || IsLand(x + 1, y - 1, ref pxls)
            || IsLand(x + 1, y + 1, ref pxls)
            || IsLand(x - 1, y + 1, ref pxls)
            || IsLand(x + 1, y, ref pxls)
            || IsLand(x - 1, y, ref pxls)
            || IsLand(x, y + 1, ref pxls)) return true;
        if (IsLand(x, y - 1, ref pxls)) return true;
        return false;
    }

    private bool IsLand(int _x, int _y, ref Color[,] pxls)
    {
        // Out-of-bounds neighbours count as not land, so edge pixels need no padding.
        if (_x < 0 || _y < 0) return false;
        if (_x > pxls.GetLength(0) - 1 || _y > pxls.GetLength(1) - 1) return false;
        Color c = pxls[_x, _y];
        return c != BG && c != Color.black;
    }
}
