/*
 * Tracks the player's health and reacts to hits. Damage applies an immunity window and subtracts
 * the damage. It triggers death at zero, decides knockback from the control stat and starts freeze
 * or burn effects. Strength and control levels are read from Inventory at Start and again whenever
 * Inventory.UpdateStats fires, and each scales its effect through an ease curve. The health bar
 * shows current health against the strength-scaled maximum.
 */
using UnityEngine;
using DG.Tweening;

public class PlayerHealth : MonoBehaviour
{
    public int health;

    public EntityData entity;

    [Header("Effects")]
    public ParticleSystem burnParticles;
    public ParticleSystem freezeParticles;
    public SpriteRenderer freezeSprite;
    
    private Player player;
    private PlayerMovement movement;
    private HealthBarScript hpBar;

    private bool immune;

    [DisplayWithoutEdit] public int strength;
    [DisplayWithoutEdit] public float strengthMath;

    [Space]
    [DisplayWithoutEdit] public int control;
    [DisplayWithoutEdit] public float controlMath;

    void Start()
    {
        player = GetComponent<Player>();
        hpBar = HealthBarScript.Instance;

        movement = player.Movement;

        // Health starts at the unscaled base value, while the bar's maximum uses the
        // strength-scaled total.
        health = entity.Health;
        strength = Inventory.GetStat("Strength").Level;
        control = Inventory.GetStat("Control").Level;
        Inventory.UpdateStats += ReadStats;

        hpBar.UpdateHP(health, GetTotalHealth(entity.Health));
    }

    void ReadStats()
    {
        strength = Inventory.GetStat("Strength").Level;
        control = Inventory.GetStat("Control").Level;
    }

    void OnDestroy()
    {
        Inventory.UpdateStats -= ReadStats;
    }

    public void HealToFull()
    {
        int trueHealth = GetTotalHealth(entity.Health);
        health = trueHealth;
        hpBar.UpdateHP(health, trueHealth);
    }

    public void Damage(DamageInfo dmg)
    {
        // Hits during the immunity window or a roll are ignored entirely, so they neither cost
        // health nor knock back.
        if(immune) return;
        if(movement.rolling) return;

        immune = true;
        // Immunity lasts 1.5 seconds from the first accepted hit.
        this.DOAfter(() => immune = false, 1.5f);

        health -= dmg.damage;
        if(health <= 0) 
        {
            movement.dead = true;
            DeathEffectManager.Instance.Die();
        }

        controlMath = 1f + EaseMethods.OutSine(control * 0.01f) * 2.6f;
        // Knockback only happens when the hit reaches Balance times controlMath. With Balance 10
        // and controlMath 2, a 20 damage hit knocks back and a 19 damage hit does not.
        if(dmg.damage >= entity.Balance * controlMath)
        {
            movement.Knock(dmg.dir, dmg.knockStrength);
        }

        player.Visuals.Dmg();
        hpBar.UpdateHP(health, GetTotalHealth(entity.Health), dmg);
        if(dmg.freeze) { Freeze(); }
        if(dmg.burn) { Burn(); }
    }

    void Freeze()
    {
        freezeParticles.Play();
        movement.Freeze(true);

        freezeSprite.color = new(1f,1f,1f,0.7f);
        // The player stays frozen for 1 second at 70% alpha. The sprite then fades out over
        // another second, and movement is released when the fade finishes.
        this.DOAfter(() => { freezeSprite.DOColor(Color.clear, 1f).SetEase(Ease.InQuart).onComplete += () => 
        {
            movement.Freeze(false);
        }; }, 1f);
    }

    void Burn()
    {
        int burnTimes = 4;
        // Four ticks run at 0, 0.5, 1 and 1.5 seconds. Each zero-strength Knock starts a 0.4
        // second knock tween, which stops movement for that time.
        for (int i = 0; i < burnTimes; i++)
        {
            this.DOAfter(() => {
                player.Visuals.Dmg();
                movement.Knock(Vector2.zero, 0);
                burnParticles.Play();
            }, 0.5f*i);
        }
    }

    int GetTotalHealth(int hp)
    {
        // With hp 100 and strengthMath 1.5, the total is 150.
        strengthMath = 1f + EaseMethods.OutSine(strength * 0.01f) * 0.8f;
        return Mathf.RoundToInt( hp * strengthMath );
    }
}
