// The host's part: builds in code the assets, prefabs and scenes that the Unity editor would load
// from files. Art is a one-colour placeholder texture per tile.
using System;
using System.Collections.Generic;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Filled by Assets and shared by both scenes; they stay null until the first Main or Hub load
    /// has run it.
    /// </summary>
    public static Tile Water, Sand, Grass, Forest, Path;
    public static InteractionTile WaterTile, SandTile, GrassTile;
    public static ItemObj Wood, Apple;
    public static EntityData TreeData, PlayerData;
    public static GameObject TreePrefab, ItemPrefab, TilemapPrefab, SlotPrefab, StatPrefab;
    public static AnimationClip Hit;
    public static Material VoidMat;
    /// <summary>
    /// Set on the first Assets call, so a second scene load reuses these objects instead of making
    /// and registering a second set.
    /// </summary>
    static bool assets;

    /// <summary>
    /// Trees go on this layer, and the sword's hitMask is 1 &lt;&lt; 6 = 64, the mask with only
    /// this layer's bit set.
    /// </summary>
    public const int EntityLayer = 6;

    /// <summary>
    /// Everything is built inside the callback given to Runtime.Load. setup is called last, after
    /// Common, so it can override any generator field, as Program does with recordTime.
    /// </summary>
    public static void Main(Action<TileGenerator> setup = null) => Runtime.Load(() =>
    {
        Assets();
        var world = new GameObject("World");
        var gen = world.AddComponent<TileGenerator>();
        var baseMap = BaseMap(world);
        // One default grid graph; no graph settings are set here.
        Child(world, "Pathfinding").AddComponent<AstarPath>().graphs = new Pathfinding.NavGraph[] { new Pathfinding.GridGraph() };
        Child(world, "Environment").AddComponent<EnvironmentManager>();
        gen.size = 200;
        gen.detail = 20;
        gen.biomeDetail = 40;
        gen.tileLayers = Layers();
        gen.biomeHeights = Biomes();
        gen.waterTile = Water;
        gen.voronoiFreq = 1;
        gen.voronoiDispl = 0.5f;
        gen.billowFreq = 1;
        gen.billowLacunarity = 2;
        gen.billowPersist = 0.5f;
        gen.billowOctaves = 3;
        // The world's portal sits at the origin; the generator gets it through its portal field.
        gen.portal = Portal(Vector2.zero);
        Common(baseMap);
        var debug = new GameObject("Debug");
        debug.AddComponent<EaseTester>().lr = debug.AddComponent<LineRenderer>();
        // Weights 1 and 3 total 4, so GetItem returns 1 when Random.value * 4 is at most 1, a
        // quarter of rolls, and 2 otherwise.
        debug.AddComponent<Test>().drops = new DropTable<int> { items = { new() { item = 1, weight = 1 }, new() { item = 2, weight = 3 } } };
        setup?.Invoke(gen);
    });

    public static void Hub() => Runtime.Load(() =>
    {
        Assets();
        var hub = new GameObject("Hub");
        var corrector = hub.AddComponent<TileCorrector>();
        var baseMap = BaseMap(hub);
        // A square island: grass inside sand, a path across it that no table lists, water around.
        for (int y = -12; y <= 12; y++)
            for (int x = -12; x <= 12; x++)
            {
                // Chebyshev distance, so the rings are squares, and water is tested first: (11,0)
                // has d 11 and is Water even on the x == 0 column, (0,5) is Path, (3,-8) is Sand,
                // (2,4) is Grass. Of the 625 cells this paints 264 Water, 186 Sand, 156 Grass and
                // 19 Path.
                int d = Math.Max(Math.Abs(x), Math.Abs(y));
                baseMap.SetTile(new Vector3Int(x, y, 0), d > 9 ? Water : x == 0 ? Path : d > 6 ? Sand : Grass);
            }
        corrector.tileLayers = Layers();
        corrector.waterTile = Water;
        hub.AddComponent<HubManager>().primaryPortal = Portal(new Vector2(1, 1.5f));
        Common(baseMap);
    });

    static GameObject Child(GameObject parent, string name, params Type[] types)
    {
        // The components in types are added together with the object, before it is parented.
        var g = new GameObject(name, types);
        // With worldPositionStays false the child keeps a zero local position, so it sits at its
        // parent's origin.
        g.transform.SetParent(parent.transform, false);
        return g;
    }

    /// <summary>A Grid under the root, with the base tilemap as its first child.</summary>
    static Tilemap BaseMap(GameObject root)
    {
        var grid = Child(root, "Grid", typeof(Grid));
        return Child(grid, "Base", typeof(Tilemap), typeof(TilemapRenderer)).GetComponent<Tilemap>();
    }

    /// <summary>
    /// T selects which component of the new object comes back; every caller here asks for the
    /// TextMeshProUGUI just added, and a type the object lacks would give null.
    /// </summary>
    static T Text<T>(GameObject parent, string name, string text = "") where T : Component
    {
        var g = Child(parent, name, typeof(RectTransform));
        g.AddComponent<TextMeshProUGUI>().text = text;
        return g.GetComponent<T>();
    }

    /// <summary>
    /// Panels start hidden unless shown is true: alpha 0, not interactable and not blocking
    /// raycasts, the state Extensions.Group(false) ends in. Program.Status leaves out any group
    /// whose combined alpha is under 0.5.
    /// </summary>
    static CanvasGroup Panel(GameObject parent, string name, bool shown = false)
    {
        var g = Child(parent, name, typeof(RectTransform), typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        g.alpha = shown ? 1 : 0;
        g.interactable = g.blocksRaycasts = shown;
        return g;
    }

    static Button Button(GameObject parent, string name, Action onClick = null)
    {
        var b = Child(parent, name, typeof(RectTransform)).AddComponent<Button>();
        // The Action is wrapped in a lambda for AddListener; with no onClick the button gets no
        // listener, as with the stat prefab's Plus and Minus.
        if (onClick != null) b.onClick.AddListener(() => onClick());
        return b;
    }

    static Tile MakeTile(string name, Color color)
    {
        var tex = new Texture2D(4, 4);
        // Fills all 16 pixels row by row: i = 6 gives x = 2, y = 1.
        for (int i = 0; i < 16; i++) tex.SetPixel(i % 4, i / 4, color);
        var t = ScriptableObject.CreateInstance<Tile>();
        t.name = name;
        t.sprite = new Sprite { texture = tex };
        return t;
    }

    static InteractionTile MakeITile(string name, float speed, bool liquid, params Tile[] tiles)
    {
        var t = ScriptableObject.CreateInstance<InteractionTile>();
        t.name = name;
        t.speedMulti = speed;
        t.liquid = liquid;
        // GrassTile lists both Grass and Forest, so the two share its speed and its spawns.
        t.tiles.AddRange(tiles);
        // Registered under InteractionTiles/, the folder Extensions.GetITile loads. GetITile
        // caches that list on its first call, so an InteractionTile registered later isn't found.
        Resources.Register("InteractionTiles/" + name, t);
        return t;
    }

    static T Asset<T>(string name) where T : ScriptableObject
    {
        var a = ScriptableObject.CreateInstance<T>();
        a.name = name;
        return a;
    }

    /// <summary>The project's assets, made once as the editor would have them on disk.</summary>
    static void Assets()
    {
        if (assets) return;
        assets = true;
        Water = MakeTile("Water", new Color(0.2f, 0.4f, 0.9f));
        Sand = MakeTile("Sand", new Color(0.9f, 0.8f, 0.5f));
        Grass = MakeTile("Grass", new Color(0.3f, 0.7f, 0.2f));
        Forest = MakeTile("Forest", new Color(0.1f, 0.4f, 0.1f));
        Path = MakeTile("Path", new Color(0.6f, 0.5f, 0.4f));
        // Speed multipliers 0.6, 0.9 and 1: water is the slowest and the only liquid.
        WaterTile = MakeITile("Water", 0.6f, true, Water);
        SandTile = MakeITile("Sand", 0.9f, false, Sand);
        GrassTile = MakeITile("Grass", 1f, false, Grass, Forest);

        // Names matter: Program.Status prints inventory slots as name and amount, such as Wood x7.
        Wood = Asset<ItemObj>("Wood");
        Wood.description = "A log from a tree.";
        Apple = Asset<ItemObj>("Apple");
        Apple.description = "Fell from a tree.";
        // Wood keeps the default category 0, so the inventory's sort key tells the two apart.
        Apple.category = 1;
        TreeData = Asset<EntityData>("Tree");
        // Trees start at 20 health; the sword built in Common deals 10 per hit.
        TreeData.Health = 20;
        TreeData.Balance = 100;
        PlayerData = Asset<EntityData>("Player");
        PlayerData.Health = 10;
        PlayerData.Balance = 3;

        TreePrefab = Runtime.Prefab("Tree");
        // On EntityLayer, so the sword's hitMask covers trees.
        TreePrefab.layer = EntityLayer;
        TreePrefab.AddComponent<SpriteRenderer>();
        TreePrefab.AddComponent<CircleCollider2D>().radius = 0.4f;
        TreePrefab.AddComponent<EntityDisabler>();
        var tree = TreePrefab.AddComponent<Tree>();
        tree.data = TreeData;
        tree.drops = new List<ItemSlot> { new ItemSlot(Wood, 7), new ItemSlot(Apple, 2) };
        GrassTile.canSpawnEntities = true;
        GrassTile.chance = 0.02f;
        // One entry at the default weight 1: the total is 1, and Random.value * 1 never exceeds
        // it, so GetItem always returns the tree.
        GrassTile.spawns = new DropTable<Entity> { items = { new() { item = tree } } };

        ItemPrefab = Runtime.Prefab("Item");
        ItemPrefab.AddComponent<SpriteRenderer>();
        var pickup = ItemPrefab.AddComponent<CircleCollider2D>();
        // A trigger, so the player passes over it and ItemScript.OnTriggerEnter2D picks it up;
        // ItemScript.Init turns it off until JumpInTheAir lands.
        pickup.isTrigger = true;
        pickup.radius = 0.25f;
        ItemPrefab.AddComponent<ItemScript>();
        Resources.Register("Item", ItemPrefab);

        TilemapPrefab = Runtime.Prefab("Tilemap");
        TilemapPrefab.AddComponent<Tilemap>();
        TilemapPrefab.AddComponent<TilemapRenderer>();
        Resources.Register("Tilemap", TilemapPrefab);

        SlotPrefab = Runtime.Prefab("Slot");
        // Program's hover command calls IPointerEnterHandler on the children of slotParent, which
        // ItemSlotScript supplies, so slot copies need it on their root.
        SlotPrefab.AddComponent<ItemSlotScript>().text = Text<TextMeshProUGUI>(SlotPrefab, "Amount");

        // No listeners go on Plus and Minus here; Program.Status reads every TextMeshProUGUI under
        // statParent, so each stat's Text shows in the Levels entry.
        StatPrefab = Runtime.Prefab("Stat");
        Text<TextMeshProUGUI>(StatPrefab, "Text");
        Button(StatPrefab, "Plus");
        Button(StatPrefab, "Minus");

        // Animation events call methods by name on the components of the Animator's object, here
        // the Sword, at 0.15 s and 0.3 s of the 0.4 s clip.
        Hit = new AnimationClip
        {
            name = "Hit",
            length = 0.4f,
            events = new[] { new AnimationEvent { time = 0.15f, functionName = "HITPOINT" }, new AnimationEvent { time = 0.3f, functionName = "STILLANIMSTART" } }
        };
        VoidMat = new Material();
    }

    static List<GeneratedTiles> Layers()
    {
        GeneratedTiles Layer(string name, int layer, float place, params (string biome, Tile[] tiles, float[] weights)[] biomes)
        {
            var l = new GeneratedTiles { name = name, layer = layer, place = place };
            foreach (var (biome, tiles, weights) in biomes)
            {
                var table = new DropTable<Tile>();
                // Paired by index: weights must be at least as long as tiles, or weights[i]
                // throws.
                for (int i = 0; i < tiles.Length; i++) table.items.Add(new() { item = tiles[i], weight = weights[i] });
                l.biome.Add(new BiomeTiles { biome = biome, table = table });
            }
            return l;
        }
        // Each call builds new layers and tables, so the generator, corrector and preview never
        // share a DropTable or its cached total. GetClosest picks the nearest place: h 0.3 is 0.08
        // from Sand against 0.1 from Water, so Sand; h 0.5 gives Grass.
        return new List<GeneratedTiles>
        {
            Layer("Water", -1, 0.2f, ("Plains", new[] { Water }, new[] { 1f })),
            Layer("Sand", 0, 0.38f, ("Plains", new[] { Sand }, new[] { 1f })),
            Layer("Grass", 1, 0.55f, ("Plains", new[] { Grass, Forest }, new[] { 3f, 1f }), ("Forest", new[] { Forest, Grass }, new[] { 3f, 1f })),
        };
    }

    /// <summary>
    /// A new object per call, like Layers.
    /// </summary>
    static BiomeHeights Biomes() => new BiomeHeights
    {
        biomes = new List<Biome> { new Biome { name = "Plains", height = 0.35f }, new Biome { name = "Forest", height = 0.65f } }
    };

    static VoidPortalScript Portal(Vector2 at)
    {
        // The collider comes with the object and is set up before VoidPortalScript is added.
        var g = new GameObject("Portal", typeof(CircleCollider2D));
        g.transform.position = at;
        var c = g.GetComponent<CircleCollider2D>();
        c.isTrigger = true;
        c.radius = 1.2f;
        return g.AddComponent<VoidPortalScript>();
    }

    /// <summary>The camera, the HUD and the player, which both scenes hold.</summary>
    static void Common(Tilemap ground)
    {
        // At z -10, in front of the z 0 tile plane; its Follow is set to the player further down.
        var cam = new GameObject("Main Camera", typeof(Camera), typeof(CinemachineVirtualCamera));
        cam.transform.position = new Vector3(0, 0, -10);
        var canvas = new GameObject("Canvas", typeof(RectTransform));

        var bar = Child(canvas, "HealthBar", typeof(RectTransform)).AddComponent<HealthBarScript>();
        bar.slider = Child(bar.gameObject, "Slider").AddComponent<Slider>();
        bar.smoothSlider = Child(bar.gameObject, "Smooth").AddComponent<Slider>();
        // The fill image belongs to the smooth slider, not the main one.
        bar.sslImage = Child(bar.smoothSlider.gameObject, "Fill").AddComponent<Image>();
        bar.cnames = new List<HealthBarScript.ColorName>
        {
            new() { name = "Normal", color = Color.white }, new() { name = "Burn", color = new Color(1, 0.5f, 0) }, new() { name = "Freeze", color = new Color(0.5f, 0.8f, 1) }
        };
        var xp = Text<TextMeshProUGUI>(canvas, "XP");
        // XPDisplay is given its own text, which Program.Status prints as the xp field.
        xp.gameObject.AddComponent<XPDisplay>().text = xp;
        var fps = Text<TextMeshProUGUI>(canvas, "FPS");
        // Starts disabled, so Status adds an FPS entry only after something enables it.
        fps.enabled = false;
        fps.gameObject.AddComponent<FPSText>();

        var death = Panel(canvas, "DeathScreen");
        death.gameObject.AddComponent<DeathEffectManager>().text = Text<TextMeshProUGUI>(death.gameObject, "Text", "You died");

        var inv = Panel(canvas, "Inventory");
        var invScript = inv.gameObject.AddComponent<InventoryScript>();
        invScript.group = inv;
        invScript.itemSlot = SlotPrefab;
        invScript.slotParent = Child(inv.gameObject, "Slots", typeof(RectTransform)).transform;
        // Info is a hidden panel inside the Inventory panel; Status multiplies alphas down the
        // hierarchy, so Info is listed only if the two together reach 0.5, e.g. 1 × 0.4 is left
        // out.
        invScript.info = Panel(inv.gameObject, "Info").gameObject.AddComponent<InfoPanelScript>();
        invScript.info.title = Text<TextMeshProUGUI>(invScript.info.gameObject, "Title");
        invScript.info.desc = Text<TextMeshProUGUI>(invScript.info.gameObject, "Description");

        var map = Panel(canvas, "Map");
        map.gameObject.AddComponent<MapManager>();
        var preview = Child(map.gameObject, "Preview", typeof(RectTransform), typeof(RawImage)).AddComponent<PreviewGenerator>();
        preview.tex = new Texture2D(1, 1);
        // Size, detail and biomeDetail are each 0.3 of the world generator's: 60, 6 and 12 against
        // 200, 20 and 40.
        preview.size = 60;
        preview.detail = 6;
        preview.biomeDetail = 12;
        preview.tileLayers = Layers();
        preview.biomeHeights = Biomes();
        preview.waterTile = Water;

        var prompt = Panel(canvas, "Prompt");
        Text<TextMeshProUGUI>(prompt.gameObject, "Key", "E");

        var menuGroup = Panel(canvas, "PortalMenu");
        var menu = menuGroup.gameObject.AddComponent<VoidPortalMenu>();
        menu.group = menuGroup;
        menu.menus = new List<CanvasGroup>();
        // Order sets the indices: menus[0] is Levels, which is why LevelingMenu goes on it; Status
        // finds that panel by the name Levels.
        foreach (var name in new[] { "Levels", "Upgrades", "Quests", "Rest" }) menu.menus.Add(Panel(menuGroup.gameObject, name));
        var levels = menu.menus[0].gameObject.AddComponent<LevelingMenu>();
        levels.defaultStat = StatPrefab;
        levels.statParent = Child(levels.gameObject, "Stats", typeof(RectTransform)).transform;
        levels.levelText = Text<TextMeshProUGUI>(levels.gameObject, "Level");
        levels.xpText = Text<TextMeshProUGUI>(levels.gameObject, "Cost");
        Button(levels.gameObject, "Apply", levels.Apply);
        // The buttons have no group of their own, so they follow PortalMenu's CanvasGroup: while
        // it isn't interactable, IsInteractable is false and Program's click does nothing.
        var buttons = Child(menuGroup.gameObject, "Buttons", typeof(RectTransform));
        Button(buttons, "Levels", menu.Levels);
        Button(buttons, "Upgrades", menu.Upgrade);
        Button(buttons, "Quests", menu.Quest);
        Button(buttons, "Rest", menu.Rest);
        Button(buttons, "Continue", menu.Continue);
        Button(buttons, "Quit", menu.QuitButton);

        var player = new GameObject("Player");
        cam.GetComponent<CinemachineVirtualCamera>().Follow = player.transform;
        player.AddComponent<Player>();
        player.AddComponent<PlayerMovement>();
        var state = player.AddComponent<PlayerStateManager>();
        // The scene's base tilemap, passed in by Main or Hub, with WaterTile as its water type.
        state.tilemap = ground;
        state.waterTile = WaterTile;
        var health = player.AddComponent<PlayerHealth>();
        // PlayerData: Health 10, Balance 3.
        health.entity = PlayerData;
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<CircleCollider2D>().radius = 0.3f;
        var interaction = player.AddComponent<PlayerInteraction>();
        interaction.prompt = prompt.transform;
        interaction.promptGroup = prompt;
        player.AddComponent<PlayerMisc>().voidMat = VoidMat;

        // On a child, so Player.Awake finds it with GetComponentInChildren; PlayerHand.Update
        // moves mousePos to the pointer's world point.
        var visuals = Child(player, "Visuals", typeof(SpriteRenderer), typeof(Animator)).AddComponent<PlayerVisuals>();
        visuals.mousePos = Child(visuals.gameObject, "MousePos").transform;
        var effects = Child(player, "Effects");
        health.burnParticles = Child(effects, "Burn").AddComponent<ParticleSystem>();
        health.freezeParticles = Child(effects, "Freeze").AddComponent<ParticleSystem>();
        health.freezeSprite = Child(effects, "Ice").AddComponent<SpriteRenderer>();
        // Fully transparent at start.
        health.freezeSprite.color = Color.clear;

        var hand = Child(player, "Hand");
        hand.AddComponent<PlayerHand>();
        // A child of Hand, so it moves with whatever moves the hand.
        var sword = Child(hand, "Sword");
        sword.AddComponent<Animator>().clips.Add(Hit);
        var swordScript = sword.AddComponent<SwordScript>();
        swordScript.damage = new DamageInfo { damage = 10, knockStrength = 1 };
        swordScript.hitMask = 1 << EntityLayer;
        swordScript.playerT = player.transform;
        swordScript.spd = 1;
    }
}
