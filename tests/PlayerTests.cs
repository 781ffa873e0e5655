/*
 * Drives the singleton player in a freshly loaded scene with scripted input strings given to
 * Fresh.Run: "move dx dy seconds [key]", "wait", "aim" and "hold". The tests then read back
 * position, animator parameters, health, the health bar and movement flags. Walk, run, swim, roll,
 * facing, blocking, damage, status effects, max health and sword swings are each covered by their
 * own test. The tree helper puts a target one unit to the player's right so that sword hits can be
 * counted in health.
 */
using DG.Tweening;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PlayerTests
{
    /// <summary>
    /// Both helpers are expression-bodied, so they re-read Player.Instance on every access and
    /// follow the player into a newly loaded scene.
    /// </summary>
    static Player P => Player.Instance;
    static float X => P.transform.position.x;

    [Fact]
    public void Move_WalksAtTerrainSpeed_RunsOnLandOnly_AndStopsOnRelease()
    {
        Fresh.MainScene();
        Fresh.Run("move 1 0 1");
        // One second of walking should give at most 3 units, the terrain's walking speed, and may
        // fall up to 10% short of that.
        Assert.InRange(X, 3 * 0.9f, 3f);
        var anim = P.Visuals.GetComponent<Animator>();
        Assert.Equal(1, anim.GetFloat("Move"));
        // Once input stops, the position must hold still and the Move parameter must drop back to
        // 0.
        Fresh.Run("wait 0.5");
        Assert.InRange(X, 3 * 0.9f, 3f);
        Assert.Equal(0, anim.GetFloat("Move"));

        Fresh.Run("move 1 0 1 leftShift");
        // These bounds are the walking bounds scaled by 2.3, the running multiplier expected on
        // land.
        Assert.InRange(X, 3 * 0.9f * 2.3f, 3 * 2.3f);
        Assert.False(P.StateManager.swimming);

        // Far out at sea, off every tile: the water tile's speed, and running doesn't help.
        P.transform.position = new Vector3(60, 0, 0);
        Fresh.Run("move 0 1 1 leftShift");
        // Exactly 1.8 units in one second while holding shift: the swim speed takes no running
        // bonus.
        Assert.Equal(1.8f, P.transform.position.y, 3);
        Assert.True(P.StateManager.swimming);
        Assert.True(anim.GetBool("Swim"));
        Assert.Equal(1, anim.GetFloat("Y"));
        Fresh.Run("move -1 0 0.5");
        // Moving left flips the visuals through their x scale.
        Assert.Equal(-1, P.Visuals.transform.localScale.x);
    }

    [Fact]
    public void ChangingScene_LeavesNoHandlerOfTheEndedScene()
    {
        Fresh.MainScene();
        Runtime.ChangeScene(Scenes.Hub);
        foreach (var e in new System.Delegate[] { Inventory.InventoryUpdate, Inventory.UpdateStats, VoidPortalMenu.OnClose })
            Assert.All(e.GetInvocationList(), d => Assert.True(d.Target is Object o && o != null));
        // The shared input reaches the hub's player alone: it rolls.
        float x = X;
        Fresh.Run("move 1 0 0.5 space");
        // 1.6 is the full roll distance from the roll test. An exact match shows that only one
        // roll was applied.
        Assert.Equal(x + 1.6f, X, 3);
    }

    [Fact]
    public void Visuals_FacePointerOnLand()
    {
        Fresh.MainScene();
        // The player moves right while aiming left, so the facing comes from the pointer and not
        // from the move direction. The 0.99 thresholds allow for a scale that has not quite
        // reached ±1.
        Fresh.Run("aim -5 0\nmove 1 0 0.3");
        Assert.True(P.Visuals.transform.localScale.x < -0.99f);
        Fresh.Run("aim 5 0\nmove 1 0 0.3");
        Assert.True(P.Visuals.transform.localScale.x > 0.99f);
    }

    [Fact]
    public void Move_IsBlockedWhileFrozenDeadInVoidOrKnocked()
    {
        Fresh.MainScene();
        var m = P.Movement;
        foreach (var block in new System.Action<bool>[] { b => m.Freeze(b), b => m.dead = b, b => m.inVoid = b })
        {
            // Each blocker is set, checked and cleared before the next one. A blocker left set
            // would hide whether the next one blocks movement on its own.
            block(true);
            float x = X;
            Fresh.Run("move 1 0 0.5");
            Assert.Equal(x, X);
            block(false);
        }
        // After an upward knock, right input over 0.3 s adds no x. The knock alone moves the
        // player, by more than 0.9 upward.
        m.Knock(Vector2.up, 1);
        Fresh.Run("move 1 0 0.3");
        Assert.Equal(0, X, 3);
        Assert.True(P.transform.position.y > 0.9f);
    }

    [Fact]
    public void Roll_CoversTheMoveVectorAndCoolsDown()
    {
        Fresh.MainScene();
        var m = P.Movement;
        Fresh.Run("move 1 0 0.5 space");
        // A roll covers 1.6 units in the 0.5 s window.
        Assert.Equal(1.6f, X, 3);
        Assert.True(m.rolling);
        Fresh.Run("move -1 0 0.2 space");
        // A second roll pressed mid-roll is ignored, and the player walks left for 0.2 s. With a
        // speedMulti of 1 this gives 1.6 - 0.6 = 1.0, checked to one decimal.
        Assert.Equal(1.6f - 0.2f * 3 * P.StateManager.speedMulti, X, 1);
        Fresh.Run("wait 0.4");
        Assert.False(m.rolling);
        Assert.True(m.canRoll);
    }

    [Fact]
    public void Damage_TakesHealth_GrantsImmunity_IgnoresRolls_KnocksPastBalance()
    {
        Fresh.MainScene();
        var h = P.Health;
        var bar = HealthBarScript.Instance;
        h.Damage(new DamageInfo { damage = 2, dir = Vector2.up, knockStrength = 2 });
        // Health starts at 10, so a hit of 2 leaves 8, and the bar's slider follows it.
        Assert.Equal(8, h.health);
        Assert.Equal(8, bar.slider.value);
        Assert.True(P.Visuals.GetComponent<Animator>().GetBool("Damaged"));
        h.Damage(new DamageInfo { damage = 3 });
        // The second hit lands during the immunity window and does nothing.
        Assert.Equal(8, h.health);
        Fresh.Run("wait 1.5");
        // Damage 2 with knockStrength 2 does not pass the balance threshold, so the player stays
        // at y 0. The wait also lets immunity run out.
        Assert.Equal(0, P.transform.position.y, 3);

        h.Damage(new DamageInfo { damage = 3, dir = Vector2.up, knockStrength = 2 });
        Assert.Equal(5, h.health);
        Fresh.Run("wait 1.5");
        // Damage 3 does pass the threshold and knocks the player 2 units up.
        Assert.Equal(2, P.transform.position.y, 3);

        P.Movement.rolling = true;
        h.Damage(new DamageInfo { damage = 3 });
        Assert.Equal(5, h.health);
        P.Movement.rolling = false;

        // Control 100 raises the threshold to Balance x 3.6.
        Inventory.GetStat(Inventory.CONTROL).Level = 100;
        Inventory.UpdateStats();
        h.Damage(new DamageInfo { damage = 3, dir = Vector2.up, knockStrength = 2 });
        Fresh.Run("wait 1.5");
        // y is still 2, so this hit caused no knock under the raised threshold, yet it still took
        // 3 health (5 to 2).
        Assert.Equal(2, P.transform.position.y, 3);
        Assert.Equal(2, h.health);
    }

    [Fact]
    public void Damage_FreezesBurnsColoursTheBar_AndKillsAtZero()
    {
        Fresh.MainScene();
        var h = P.Health;
        var bar = HealthBarScript.Instance;
        h.Damage(new DamageInfo { damage = 1, freeze = true });
        Assert.Equal(bar.cnames.Find(c => c.name == "Freeze").color, bar.sslImage.color);
        Assert.True(P.Movement.frozen && h.freezeParticles.isPlaying);
        // The freeze lasts between 1.9 s and 2.1 s.
        Fresh.Run("wait 1.9");
        Assert.True(P.Movement.frozen);
        Fresh.Run("wait 0.2");
        Assert.False(P.Movement.frozen);

        h.Damage(new DamageInfo { damage = 1, burn = true, freeze = true });
        // When a hit both burns and freezes, the bar takes the burn colour.
        Assert.Equal(bar.cnames.Find(c => c.name == "Burn").color, bar.sslImage.color);
        Fresh.Run("wait 0.02");
        Assert.True(h.burnParticles.isPlaying);
        Fresh.Run("wait 2.5");
        h.Damage(new DamageInfo { damage = 1 });
        // A later hit with no effects resets the bar colour to white.
        Assert.Equal(Color.white, bar.sslImage.color);

        Assert.False(P.Movement.dead);
        Fresh.Run("wait 1.6");
        // Three hits of 1 have left 7 health, so 7 kills outright. The 1.6 s wait first lets
        // immunity expire.
        h.Damage(new DamageInfo { damage = 7 });
        Assert.True(P.Movement.dead);
        Assert.Equal(0, bar.slider.value);
        Fresh.Run("wait 0.5");
        Assert.Equal(1, DeathEffectManager.Instance.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void MaxHealth_GrowsWithStrength_AndHealToFullFillsIt()
    {
        Fresh.MainScene();
        Inventory.GetStat(Inventory.STRENGTH).Level = 100;
        Inventory.UpdateStats();
        P.Health.HealToFull();
        // Strength 100 raises the maximum health from 10 to 18, and HealToFull fills up to it.
        Assert.Equal(18, P.Health.health);
        Assert.Equal((18f, 18f), (HealthBarScript.Instance.slider.value, HealthBarScript.Instance.slider.maxValue));
        // The bar's width matches the maximum health, one unit per point.
        Assert.Equal(new Vector2(18, 0), HealthBarScript.Instance.GetComponent<RectTransform>().sizeDelta);
    }

    static Tree TreeBesidePlayer()
    {
        // The tree is placed one unit to the right of the player. One frame is run so it is set up
        // before the caller edits its health.
        var tree = (Tree)Object.Instantiate(Scenes.TreePrefab.GetComponent<Tree>(), P.transform.position + new Vector3(1, 0, 0), Quaternion.identity);
        Runtime.Frame();
        return tree;
    }

    [Fact]
    public void Sword_HoldingAttackSwingsRepeatedly_HittingWhatIsInRange()
    {
        Fresh.MainScene();
        var tree = TreeBesidePlayer();
        tree.health = 100;
        Fresh.Run("aim 5 0\nhold leftButton 1.2");
        // Holding for 1.2 s costs the tree 30 health, which is three swings of 10.
        Assert.Equal(70, tree.health);

        // A tap swings once; the swing's STILLANIMSTART stops the hand turning, so the aim moves on
        // and the hand doesn't, until the next swing turns it away from the tree.
        var hand = P.GetComponentInChildren<PlayerHand>();
        Fresh.Run("hold leftButton 0.1\nwait 0.5\naim -5 0");
        Assert.Equal(60, tree.health);
        // The aim has turned left (dir), but pointDir still faces the tree.
        Assert.Equal((new Vector2(-1, 0), new Vector2(1, 0)), (hand.dir, hand.pointDir));
        Fresh.Run("hold leftButton 0.1");
        Assert.Equal(new Vector2(-1, 0), hand.pointDir);
        // The next tap turns the hand away, so this swing misses and health stays at 60.
        Assert.Equal(60, tree.health);
    }

    [Fact]
    public void Sword_DamageScalesWithStrength()
    {
        Fresh.MainScene();
        var tree = TreeBesidePlayer();
        tree.health = 100;
        Inventory.GetStat(Inventory.STRENGTH).Level = 100;
        Inventory.UpdateStats();
        Fresh.Run("aim 5 0\nhold leftButton 0.2");
        // At Strength 100, one swing deals 31 instead of 10.
        Assert.Equal(100 - 31, tree.health);
    }
}
