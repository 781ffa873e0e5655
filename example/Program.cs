// The host's loop: loads the main scene (or the hub with "hub"; "recordTime" ticks the generator's
// inspector flag of that name), reports what it built, then reads commands from standard input and
// prints a status line after each.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Contains("hub")) Scenes.Hub();
        else Scenes.Main(gen => gen.recordTime = args.Contains("recordTime"));
        // The first frame, as the player shows the scene.
        Runtime.Frame();
        Console.WriteLine(Report());
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "") continue;
            Console.WriteLine(Execute(line) ? Status() : $"unknown command: {line}");
        }
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

    /// <summary>
    /// wait S | hold KEY S | move X Y S [KEY...] | xp N | aim X Y | click NAME [N] | hover N. Move
    /// holds the keys while it moves. Xp sets Inventory.XP as the game's callers would and lets
    /// 1.5 s pass, so the count ends; click takes the N-th button (from 0) of that name or path;
    /// aim, click and hover let 0.3 s pass, so fades end.
    /// </summary>
    public static bool Execute(string line)
    {
        var a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (a[0])
        {
            case "wait": Runtime.Run(F(a[1])); return true;
            case "hold":
                VirtualDevice.Press(a[1]);
                Runtime.Run(F(a[2]));
                VirtualDevice.Release(a[1]);
                return true;
            case "move":
                VirtualDevice.Set("leftStick", new Vector2(F(a[1]), F(a[2])));
                foreach (var key in a.Skip(4)) VirtualDevice.Press(key);
                Runtime.Run(F(a[3]));
                foreach (var key in a.Skip(4)) VirtualDevice.Release(key);
                VirtualDevice.Set("leftStick", Vector2.zero);
                return true;
            case "xp":
                Inventory.XP = int.Parse(a[1]);
                Runtime.Run(1.2f);
                break;
            case "aim": VirtualDevice.Point(new Vector2(F(a[1]), F(a[2]))); break;
            case "click":
                var b = Runtime.All<Button>().Where(x => x.name == a[1] || Path(x.transform).EndsWith("/" + a[1])).ElementAtOrDefault(a.Length > 2 ? int.Parse(a[2]) : 0);
                if (b != null && b.IsInteractable()) b.onClick.Invoke();
                break;
            case "hover":
                var slots = Runtime.All<InventoryScript>().First().slotParent;
                slots.GetChild(int.Parse(a[1])).GetComponent<IPointerEnterHandler>().OnPointerEnter(new PointerEventData());
                break;
            default: return false;
        }
        Runtime.Run(0.3f);
        return true;
    }

    static int Count(Tilemap m)
    {
        int n = 0;
        for (int y = 0; y < m.size.y; y++)
            for (int x = 0; x < m.size.x; x++)
                if (m.GetTile(new Vector3Int(m.origin.x + x, m.origin.y + y, 0)) != null) n++;
        return n;
    }

    public static string Report()
    {
        var gen = TileGenerator.Instance;
        var tiles = string.Join(", ", Runtime.All<Tilemap>().Select(m => $"{m.name} {Count(m)}"));
        return (gen != null ? $"seed {gen.seed}\n" : "")
            + $"tiles: {tiles}\n"
            + $"entities: {Runtime.All<Entity>().Count()}\n"
            + $"portal {(Vector2)Object.FindObjectOfType<VoidPortalScript>().transform.position}, player {(Vector2)Player.Instance.transform.position}";
    }

    public static string Status()
    {
        var hp = Object.FindObjectOfType<HealthBarScript>().slider;
        var xp = Object.FindObjectOfType<XPDisplay>().text.text;
        // A group's alpha multiplies into every group below it.
        float Alpha(Transform t) => t == null ? 1 : (t.GetComponent<CanvasGroup>()?.alpha ?? 1) * Alpha(t.parent);
        var panels = Runtime.All<CanvasGroup>().Where(g => Alpha(g.transform) >= 0.5f).Select(g => g.name).ToList();
        var info = Object.FindObjectOfType<InfoPanelScript>();
        if (panels.Contains("Info")) panels[panels.IndexOf("Info")] = $"Info \"{info.title.text}: {info.desc.text}\"";
        // The levelling texts as shown: a tab stop as a space, the other rich-text tags dropped.
        string Shown(TextMeshProUGUI t) => Regex.Replace(Regex.Replace(t.text, "<pos[^>]*>", " "), "<[^>]*>", "").Replace("\n", "; ");
        var levels = Object.FindObjectOfType<LevelingMenu>();
        if (panels.Contains("Levels"))
            panels[panels.IndexOf("Levels")] = $"Levels \"{string.Join("; ", levels.statParent.GetComponentsInChildren<TextMeshProUGUI>().Append(levels.levelText).Append(levels.xpText).Select(Shown))}\"";
        var fps = Object.FindObjectOfType<FPSText>().GetComponent<TextMeshProUGUI>();
        if (fps.enabled) panels.Add($"FPS {fps.text}");
        var inv = Inventory.ItemInventory.Select(s => $"{s.item.name} x{s.amount}");
        return $"pos {(Vector2)Player.Instance.transform.position} hp {hp.value}/{hp.maxValue} xp \"{xp}\" "
            + $"panels [{string.Join(", ", panels)}] inventory [{string.Join(", ", inv)}]";
    }
}
