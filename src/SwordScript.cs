/*
 * A melee weapon held in the player's hand. While attack is held, Update calls Interact every
 * frame, which aims the hand and plays the Hit animation. HITPOINT damages every IDamageable in a
 * circle in front of the player, with damage scaled by the strength level that Inventory keeps
 * current. STILLANIMSTART stops the hand from rotating.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;

public class SwordScript : HandScript
{
    public DamageInfo damage;
    Player player;
    PlayerMovement mv;
    [FormerlySerializedAs("ignore")] public LayerMask hitMask;

    PlayerHand hand;
    Animator anim;
    public Transform playerT;
    public float spd;

    [DisplayWithoutEdit] public int strength;
    [DisplayWithoutEdit] public float strengthMath;
    [DisplayWithoutEdit] public int totalDamage;
    bool interacting;

    void Start()
    {
        player = Player.Instance;
        mv = player.Movement;
        InputMaster input = InputManager.Input;
        input.Player.Attack.started += ctx => AttackInput(true);
        input.Player.Attack.canceled += ctx => AttackInput(false);

        hand = GetComponentInParent<PlayerHand>();
        strength = Inventory.GetStat("Strength").Level;
        Inventory.UpdateStats += ReadStrength;

        anim = GetComponent<Animator>();
    }
    void OnDisable()
    {
        InputMaster input = InputManager.Input;
        input.Player.Attack.started -= AttackStart;
        input.Player.Attack.canceled -= AttackEnd;
    }
    void OnEnable()
    {
        InputMaster input = InputManager.Input;
        input.Player.Attack.started += AttackStart;
        input.Player.Attack.canceled += AttackEnd;
    }
    void OnDestroy()
    {
        Inventory.UpdateStats -= ReadStrength;
    }

    void AttackStart(InputAction.CallbackContext ctx) => AttackInput(true);
    void AttackEnd(InputAction.CallbackContext ctx) => AttackInput(false);
    void ReadStrength() => strength = Inventory.GetStat("Strength").Level;

    void AttackInput(bool a) { interacting = a; }

    public void HITPOINT()
    {
        // The circle has radius 0.7 and is centred 0.8 units along pointDir from the player, and
        // only hitMask layers are tested.
        Collider2D[] cols = Physics2D.OverlapCircleAll(playerT.position + (Vector3)hand.pointDir * 0.8f, 0.7f, hitMask);
        if(cols.Length != 0) 
        {
            damage.dir = hand.pointDir;
            foreach (var col in cols)
            {
                if(col.transform.TryGetComponent(out IDamageable i))
                {
                    // With base damage 10 and strengthMath 1.5, each target takes 15. The
                    // serialized damage field itself is left unchanged.
                    strengthMath = 1f + EaseMethods.OutSine(0.01f * strength) * 2.1f;
                    totalDamage = Mathf.RoundToInt(damage.damage * strengthMath);
                    i.Damage(new DamageInfo(damage)
                    {
                        damage = totalDamage
                    });
                }
            }
        }
    }

    public override void Interact()
    {
        if(mv.frozen) return;
        hand.Rotate();
        // The Hit state is only restarted when it is not already playing, so holding attack does
        // not cut a swing short.
        if(!anim.GetCurrentAnimatorStateInfo(0).IsName("Hit"))anim.Play("Hit", 0, 0f);
        anim.SetFloat("Spd", spd);
    }

    void Update()
    {
        if(interacting) Interact();

        // Dir moves toward -1 or 1 at 20 per second, so a full flip takes 0.1 seconds.
        anim.SetFloat("Dir", Mathf.MoveTowards(anim.GetFloat("Dir"), hand.dir.x < 0 ? -1 : 1, 20f*Time.deltaTime));
    }

    public void STILLANIMSTART()
    {
        hand.StopRotating();
    }
    
    void OnDrawGizmosSelected()
    {
        // hand is only assigned in Start, so the gizmo is skipped outside play mode.
        if(!Application.isPlaying) return;
        Gizmos.color = Color.red;
        Gizmos.DrawRay(playerT.position, (Vector3)hand.dir * 2);
    }
}
