using System;
using System.Collections.Generic;
using System.Linq;
using LibNoise.Generator;
using LibNoise.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests
{
    static Player P => Player.Instance;
    static VoidPortalMenu Menu => VoidPortalMenu.Instance;
    /// <summary>
    /// A panel counts as shown when its group is interactable; Single throws if no panel, or more
    /// than one, has that name.
    /// </summary>
    static bool Shown(string panel) => Menu.menus.Single(m => m.name == panel).interactable;

    [Fact]
    public void Interaction_PromptFadesInOverThePortal_InteractWalksIntoItAndOpensTheMenu()
    {
        Fresh.MainScene();
        var prompt = P.GetComponent<PlayerInteraction>();
        P.transform.position = new Vector3(5, 0, 0);
        Fresh.Run("wait 0.3");
        // Five units from the portal the prompt stays fully hidden.
        Assert.Equal(0, prompt.promptGroup.alpha);
        // The fade restarts every step, so it only closes in on 1 and 0.
        Fresh.Run("move -1 0 1.3\nwait 0.3");
        Assert.True(prompt.promptGroup.alpha > 0.99f);
        // The prompt sits 0.4 above the portal, which is at the origin.
        Assert.Equal(new Vector3(0, 0.4f, 0), prompt.prompt.position);

        Fresh.Run("hold e 0.1");
        Assert.True(P.Movement.inVoid);
        Assert.True(P.Visuals.GetComponent<Animator>().GetBool("Void"));
        // The menu stays shut while the walk into the portal plays out.
        Assert.False(Menu.group.interactable);
        // Movement input is ignored in the void, so the player ends exactly on the portal.
        Fresh.Run("move 1 0 0.5");
        Assert.Equal(Vector3.zero, P.transform.position);
        Assert.True(Menu.group.interactable);

        P.transform.position = new Vector3(5, 0, 0);
        Fresh.Run("wait 0.3");
        Assert.True(prompt.promptGroup.alpha < 0.05f);
        // Interacting away from the portal does nothing, so the player stays put.
        Fresh.Run("hold e 0.1\nwait 1");
        Assert.Equal(new Vector3(5, 0, 0), P.transform.position);
    }

    [Fact]
    public void PortalMenu_OpensPanelsOneAtATime_ContinueSpawnsAndHeals_QuitQuits()
    {
        Fresh.MainScene();
        P.Health.Damage(new DamageInfo { damage = 4 });
        Fresh.Run("click Levels");
        // With the menu closed, its panel buttons do nothing.
        Assert.False(Shown("Levels"));
        Fresh.Run("hold e 0.1\nclick Levels");
        Assert.True(Shown("Levels"));
        Assert.Equal(5, Object.FindObjectOfType<LevelingMenu>().statParent.childCount);
        // Clicking the button of the open panel closes it, leaving none open.
        Fresh.Run("click Levels");
        Assert.DoesNotContain(Menu.menus, m => m.interactable);
        // Opening a second panel closes the first.
        Fresh.Run("click Upgrades\nclick Quests");
        Assert.Equal(new[] { "Quests" }, Menu.menus.Where(m => m.interactable).Select(m => m.name));
        Fresh.Run("click Rest");
        // Alpha is checked here, which shows the fade of the other panels has finished too.
        Assert.Equal(new[] { "Rest" }, Menu.menus.Where(m => m.alpha == 1).Select(m => m.name));

        Fresh.Run("click Continue");
        Assert.Equal(0, Menu.group.alpha);
        Assert.False(P.Movement.inVoid);
        Assert.True(P.Visuals.GetComponent<Animator>().GetBool("Spawn"));
        // Continue heals to the full 10 after the 4 damage taken earlier.
        Assert.Equal(10, P.Health.health);
        Assert.Equal(10, HealthBarScript.Instance.slider.value);

        Assert.False(Application.quitRequested);
        // The menu has to be opened again before Quit can be clicked.
        Fresh.Run("hold e 0.1\nclick Quit");
        Assert.True(Application.quitRequested);
    }

    static LevelingMenu OpenLevels(int xp)
    {
        Fresh.MainScene();
        // XP is set before the menu opens, so the panel shows what it covers.
        Inventory.XP = xp;
        Fresh.Run("wait 0.1\nhold e 0.1\nclick Levels");
        return Object.FindObjectOfType<LevelingMenu>();
    }

    static Button Row(LevelingMenu m, int stat, int button) => m.statParent.GetChild(stat).GetComponentsInChildren<Button>()[button];

    [Fact]
    public void Leveling_QueuesWhileXPCovers_ApplySpendsItAndUpdatesTheStatUsers()
    {
        var levels = OpenLevels(60);
        // "Plus n" clicks the Plus button of row n: strength gets two levels, rows 1 and 2 one
        // each.
        Fresh.Run("click Plus\nclick Plus\nclick Plus 1\nclick Plus 2");
        Assert.Contains("0 -> <color=#00D1FF>2", levels.statParent.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.Contains("0 -> <color=#00D1FF>4", levels.levelText.text);
        // 13 + 14 + 15 + 16: the fifth level would cost 18 more.
        Assert.Contains("60 xp / 58 xp", levels.xpText.text);
        Fresh.Run("click Plus 3");
        // The fifth level is refused, so the total stays at 58.
        Assert.Contains("60 xp / 58 xp", levels.xpText.text);
        // Row 1 holds a queued level and row 3 none; only row 1 gets its second button enabled.
        Assert.True(Row(levels, 1, 1).interactable);
        Assert.False(Row(levels, 3, 1).interactable);

        Fresh.Run("click Apply\nwait 1.5");
        Assert.Equal(new[] { 2, 1, 1, 0, 0 }, Inventory.Stats.Select(s => s.Level));
        // 60 - 58 = 2 xp left.
        Assert.Equal(2, Inventory.XP);
        Assert.Equal("2 xp", XPDisplay.Instance.text.text);
        Assert.Equal(2, P.GetComponentInChildren<SwordScript>().strength);
        Assert.Equal((2, 1), (P.Health.strength, P.Health.control));
        Assert.Equal(1, P.Movement.agility);
    }

    [Fact]
    public void Leveling_RefusesPastXPAndPast99_UndoesOnlyQueued_AndApplyChecksXPAgain()
    {
        var levels = OpenLevels(13);
        // Minus with nothing queued does nothing; the second Plus is refused because 13 xp covers
        // only the first level.
        Fresh.Run("click Minus\nclick Plus\nclick Plus");
        Assert.Contains("0 -> <color=#00D1FF>1", levels.levelText.text);
        Fresh.Run("click Minus\nclick Minus");
        // With nothing queued the target level shows in white.
        Assert.Contains("0 -> <color=white>0", levels.levelText.text);

        Fresh.Run("click Plus");
        Inventory.XP = 12;
        // Apply checks XP again: at 12, the queued 13 xp level is dropped and nothing is spent.
        levels.Apply();
        Assert.Equal(0, Inventory.GetStat(Inventory.STRENGTH).Level);
        Assert.Equal(12, Inventory.XP);

        Inventory.GetStat(Inventory.AGILITY).Level = 99;
        Inventory.XP = 1000000;
        // OnOpen rebuilds the rows from the new level and XP.
        levels.OnOpen();
        Runtime.Frame();
        Fresh.Run("click Plus 1");
        // At level 99 Plus is refused however much XP there is.
        Assert.Contains("99 -> <color=white>99", levels.statParent.GetChild(1).GetComponentInChildren<TextMeshProUGUI>().text);
    }

    [Fact]
    public void XPDisplay_CountsToTheNewValueInTenSteps()
    {
        Fresh.MainScene();
        Inventory.XP = 100;
        var seen = new List<string> { XPDisplay.Instance.text.text };
        // 75 frames is enough for the whole count.
        for (int i = 0; i < 75; i++)
        {
            Runtime.Frame();
            if (seen.Last() != XPDisplay.Instance.text.text) seen.Add(XPDisplay.Instance.text.text);
        }
        // The first step, 10 xp, already shows before any frame runs.
        Assert.Equal(Enumerable.Range(1, 10).Select(i => $"{i * 10} xp"), seen);
    }

    [Fact]
    public void FPSText_ToggleShowsTheRate_TrollMultipliesIt()
    {
        Fresh.MainScene();
        var text = Object.FindObjectOfType<FPSText>().GetComponent<TextMeshProUGUI>();
        Fresh.Run("hold f3 0.1");
        Assert.True(text.enabled);
        Assert.Equal("50", text.text);
        Fresh.Run("hold t 0.6");
        Assert.Equal("721", text.text);
        Fresh.Run("hold f3 0.1");
        Assert.False(text.enabled);
    }

    [Fact]
    public void Map_KeyFadesThePanelInAndOut()
    {
        Fresh.MainScene();
        var map = Object.FindObjectOfType<MapManager>().GetComponent<CanvasGroup>();
        Fresh.Run("hold m 0.3");
        // Each fade finishes within 0.3 seconds and toggles input with it.
        Assert.Equal((1f, true, true), (map.alpha, map.interactable, map.blocksRaycasts));
        Fresh.Run("hold m 0.3");
        Assert.Equal((0f, false, false), (map.alpha, map.interactable, map.blocksRaycasts));
    }

    [Fact]
    public void SmallParts_EaseTesterPlotsOutSine_TestInitsItsTable_VoidOffsetFollowsTheCamera()
    {
        Fresh.MainScene();
        Fresh.Run("move 1 -1 1\nwait 0.1");
        var lr = Object.FindObjectOfType<EaseTester>().lr;
        Assert.Equal(500, lr.positionCount);
        // Point i is plotted at t = i / 5: point 5 is t = 1, the full 55, and point 3 is t = 0.6.
        Assert.Equal(55, lr.GetPosition(5).y, 4);
        Assert.Equal(EaseMethods.OutSine(0.6f) * 55, lr.GetPosition(3).y, 4);
        var table = Object.FindObjectOfType<Test>().drops;
        // The weights add up to 4.
        Assert.Equal(4f, typeof(DropTable<int>).GetField("total", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(table));
        // The camera follows the player at its own depth; the offset follows the camera.
        var (cam, player) = (Camera.main.transform.position, P.transform.position);
        Assert.Equal((player.x, player.y, -10f), (cam.x, cam.y, cam.z));
        Assert.True(player.x > 1);
        // 0.05 scales the camera position into the void offset.
        Assert.Equal(cam * 0.05f, Scenes.VoidMat.GetVector("_VoidOffset"));
    }

    [Fact]
    public void Gradient_ReturnsStopColoursAndBlendsBetweenThem()
    {
        var terrain = LibNoise.Unity.Gradient.Terrain;
        Assert.Equal(new Color(0, 192 / 255f, 0), terrain[0.0]);
        // 0.1 lies 40% of the way from the stop at 0 to the next stop at 0.25.
        Assert.Equal(Color.Lerp(new Color(0, 192 / 255f, 0), new Color(192 / 255f, 192 / 255f, 0), 0.4f), terrain[0.1]);
        // Below the lowest stop the lowest colour is returned.
        Assert.Equal(new Color(0, 0, 128 / 255f), terrain[-1.5]);
        var g = new LibNoise.Unity.Gradient(Color.black, Color.white);
        // Setting an existing position replaces the colour of that stop.
        g[0] = Color.red;
        Assert.Equal(Color.Lerp(Color.red, Color.white, 0.5f), g[0.5]);
        g.IsInverted = true;
        // Inverted, 0.75 reads as 0.25.
        Assert.Equal(Color.Lerp(Color.red, Color.white, 0.25f), g[0.75]);
    }

    class Pair : ModuleBase
    {
        /// <summary>
        /// Two source slots, both unset at first.
        /// </summary>
        public Pair() : base(2) { }
        public override double GetValue(double x, double y, double z) => this[0].GetValue(x, y, z) + this[1].GetValue(x, y, z);
    }

    [Fact]
    public void ModuleBase_SlotsThrowOutOfRangeAndUnset_DisposeDisposesSourcesOnce()
    {
        var pair = new Pair();
        Assert.Equal(2, pair.SourceModuleCount);
        Assert.Throws<ArgumentOutOfRangeException>(() => pair[2]);
        // An unset slot throws when it is read.
        Assert.Throws<ArgumentNullException>(() => pair.GetValue(0, 0, 0));
        Assert.Throws<ArgumentNullException>(() => pair[0] = null);
        var a = new Voronoi(1, 1, 0, false);
        var b = new Billow(1, 2, 0.5, 2, 0, LibNoise.QualityMode.Low);
        pair[0] = a;
        pair[1] = b;
        Assert.Equal(a.GetValue(0.3, 0.6, 0) + b.GetValue(0.3, 0.6, 0), pair.GetValue(new Vector3(0.3f, 0.6f, 0)), 6);
        pair.Dispose();
        Assert.True(pair.IsDisposed && a.IsDisposed && b.IsDisposed);
        Assert.Equal(0, pair.SourceModuleCount);
        // A second Dispose must not throw.
        pair.Dispose();

        // A slot left unset doesn't stop the others from being disposed.
        var half = new Pair();
        var c = new Voronoi(1, 1, 0, false);
        half[1] = c;
        half.Dispose();
        Assert.True(half.IsDisposed && c.IsDisposed);
    }
}
