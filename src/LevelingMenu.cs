/*
 * Builds one row per inventory stat whose plus and minus buttons stage level increases, checks
 * each staged change against a level cap and the player's XP, and commits the whole batch on
 * Apply. OnOpen rebuilds the rows, Change edits one row's pending increase, and UpdateSlots
 * redraws every row plus the level and cost texts; each of these ends by calling UpdateSlots so
 * the screen matches the staged state. Raising the total level from a to b costs the sum of GetXP
 * over a..b-1, so the price depends on the sum of all stat levels, not on which stat is raised.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelingMenu : VoidMenu
{
    [Header("Defaults")]
    public GameObject defaultStat;
    [Header("References")]
    public Transform statParent;
    public TextMeshProUGUI levelText;
    public TextMeshProUGUI xpText;

    /// <summary>
    /// Same list object as Inventory.Stats, taken when the menu opens; Apply edits its entries and
    /// writes it back.
    /// </summary>
    private List<Stat> statList;

    private List<StatObject> statObjects = new List<StatObject>();

    private const int MAX_STAT_LVL = 99;

    public override void OnOpen()
    {
        // Destroys the previous rows before rebuilding, so reopening the menu doesn't stack
        // duplicates and drops any uncommitted increases.
        statObjects.ForEach(x => Destroy(x?.obj));
        statObjects.Clear();
        statList = Inventory.Stats;
        int x = 0;
        foreach (var item in statList)
        {
            // Per-iteration copy: without it every lambda would capture x, which ends at the stat
            // count, and each button would address an out-of-range row.
            int _x = x;
            var obj = Instantiate(defaultStat, statParent);
            StatObject o = new StatObject(obj) { statistic = item };
            o.plus.onClick.AddListener(() => Change(_x, 1));
            o.minus.onClick.AddListener(() => Change(_x, -1));
            statObjects.Add(o);
            x++;
        }
        UpdateSlots();
    }

    private void UpdateSlots()
    {
        int level = 0;
        int levelNew = 0;
        //Update StatObjects
        foreach (var item in statObjects)
        {
            int i = item.statistic.Level;
            item.tmp.text = $"{item.statistic.Name}<pos=50%><size=87%>{i} -> <color={GetCol(i, i + item.increase)}>{i + item.increase}";
            level += i;
            levelNew += i + item.increase;
            int levelAfterMinus = item.statistic.Level + item.increase - 1;
            // Minus is enabled only while the row has a positive pending increase, since going
            // below the saved level is refused.
            item.minus.interactable = levelAfterMinus >= 0 && !(levelAfterMinus < item.statistic.Level);
            // Plus is not gated on XP here; Change rechecks the cap and the cost on each click.
            item.plus.interactable = levelAfterMinus < MAX_STAT_LVL;
        }
        //Update Xp i-> new
        levelText.text = $"Level<pos=50%><size=87%>{level} -> <color={GetCol(level, levelNew)}>{levelNew}";
        //Update Xp cost and total
        int total = GetTotalXp(level, levelNew);
        // Price of the next single level above the staged total, shown against the XP that would
        // remain; GetCol paints it red when that remainder can't cover it.
        int cost = GetXP(GetTotalNewLVL());
        xpText.text = $"Cost<pos=50%><size=87%><color={GetCol(cost, Inventory.XP - total)}>{Inventory.XP - total} xp / {cost} xp</color>\n" + $"<size=100%>Total Cost<pos=50%><size=87%>{Inventory.XP} xp / {total} xp";
    }

    /// <summary>
    /// Get the total level of all stats.
    /// </summary>
    private int GetTotalLVL()
    {
        int i = 0;
        foreach (var item in statObjects)
            i += item.statistic.Level;
        return i;
    }

    /// <summary>
    /// Gets the new total level of all stats (Incl increases).
    /// </summary>
    private int GetTotalNewLVL()
    {
        int i = 0;
        foreach (var item in statObjects)
            i += item.statistic.Level + item.increase;
        return i;
    }

    /// <summary>
    /// Gets the cost of a level.
    /// </summary>
    private int GetXP(int level) => Mathf.RoundToInt(Inventory.LevelStartCost * Mathf.Pow(Inventory.LevelCostIncrease, level + 1));

    /// <summary>
    /// Get the total amount of xp to level from start to level.
    /// </summary>
    private int GetTotalXp(int start, int level)
    {
        int i = 0;
        // Sums GetXP for each level from start up to but not including level; if level <= start
        // the loop is skipped and the cost is 0. Example with a start cost of 10 and factor 2:
        // GetXP(x) = 10·2^(x+1), so raising the total from 2 to 4 costs 80 + 160 = 240.
        for (int x = start; x < level; x++)
            i += GetXP(x);
        return i;
    }

    /// <summary>
    /// Changes an index by a number.
    /// </summary>
    private void Change(int i, int inc)
    {
        StatObject so = statObjects[i];
        int newLevel = so.statistic.Level + so.increase + inc;
        // Refuses negatives, dropping below the saved level and passing MAX_STAT_LVL; UpdateSlots
        // still runs so the buttons' enabled state is refreshed.
        if (newLevel < 0 || newLevel < so.statistic.Level || newLevel > MAX_STAT_LVL)
        {
            UpdateSlots();
            return;
        }
        // Prices the whole staged batch including this step, measured from the saved total; for
        // inc = -1 the batch gets cheaper.
        int newCost = GetTotalXp(GetTotalLVL(), GetTotalNewLVL() + inc);
        if (newCost > Inventory.XP)
        {
            UpdateSlots();
            return;
        }
        so.increase += inc;
        UpdateSlots();
    }

    /// <summary>
    /// Applies the increases to the player.
    /// </summary>
    public void Apply()
    {
        // Recomputes the batch cost; if XP no longer covers it, nothing is applied and no feedback
        // is given.
        int xp = GetTotalXp(GetTotalLVL(), GetTotalNewLVL());
        if (xp > Inventory.XP) return;
        // do the changes
        foreach (var item in statObjects)
        {
            // Matched by Name, so with duplicate names every row adds to the first match.
            var stat = statList.Find(x => x.Name == item.statistic.Name);
            stat.Level += item.increase;
            item.increase = 0;
        }
        Inventory.Stats = statList;

        Inventory.XP -= xp;
        // Fired after stats and XP are both updated, so listeners read the committed values.
        Inventory.UpdateStats?.Invoke();

        UpdateSlots();
    }

    /// <summary>
    /// Gets the color between two numbers for the UI.
    /// </summary>
    private string GetCol(int one, int two)
    {
        string red = "red";
        string blue = "#00D1FF";
        string white = "white";
        // White when unchanged, red when the first value is larger (a lower level, or a cost above
        // the remaining XP), the blue hex otherwise.
        if (one == two) return white;
        return one > two ? red : blue;
    }
}

/// <summary>
/// One instantiated row: its label, its two buttons, the stat it shows and the increase staged but
/// not yet applied.
/// </summary>
class StatObject
{
    public GameObject obj;
    public TextMeshProUGUI tmp;
    public Button plus;
    public Button minus;
    public Stat statistic;
    public int increase;

    public StatObject(GameObject o)
    {
        obj = o;
        tmp = obj.GetComponentInChildren<TextMeshProUGUI>();
        var btns = obj.GetComponentsInChildren<Button>();
        // Relies on child order: the first Button found is plus, the second minus; a prefab with
        // fewer than two Buttons throws here.
        plus = btns[0];
        minus = btns[1];
    }
}
