/*
 * Moves the player's Rigidbody2D from input. The move action writes the shared static Movement
 * vector, and each physics step turns it into a velocity scaled by tile speed, running and
 * agility. Rolls, knockbacks and scripted GOTO moves are DOTween moves on the body. While any of
 * them is active, or the player is frozen, dead or in the void, CanMove zeroes the velocity
 * instead. Init wires input, portal and inventory events and runs from Start or from either Spawn,
 * whichever comes first.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using Cinemachine;
using DG.Tweening;

public class PlayerMovement : MonoBehaviour
{
    // comps
    InputMaster input;
    Rigidbody2D rb;
    Collider2D col;
    CinemachineVirtualCamera vcam;
    Player player;
    PlayerVisuals visuals;
    PlayerStateManager state;

    // ext
    public const float SPEED = 3f;
    public float speedMulti = 1f;
    public float runMulti = 1.3f;

    /// <summary>
    /// Because it is static, every instance shares it, and PlayerStateManager reads it to decide
    /// whether the player is moving.
    /// </summary>
    public static Vector2 Movement;
    public bool spawnOnStart;
    public bool spawnWithAnim;

    // tweens
    Tween roll;
    Tween knock;
    Tween move;

    // conditions
    [HideInInspector] public bool frozen;
    [HideInInspector] public bool rolling;
    [HideInInspector] public bool dead;
    [HideInInspector] public bool inVoid;

    #region Debugging
    [Space]
    [DisplayWithoutEdit] public bool running;
    [DisplayWithoutEdit] public bool canRoll;
    [DisplayWithoutEdit] public bool spawned;
    [DisplayWithoutEdit] public bool initialized;

    [Space]
    [DisplayWithoutEdit] public int agility;
    [DisplayWithoutEdit] public float agilityValue;
    #endregion
    
    void Start()
    {
        if(!initialized) Init();
    }

    void Init()
    {
        player = GetComponent<Player>();
        visuals = player.Visuals;
        state = player.StateManager;
        visuals.ShowRenderer(false);

        rb = GetComponent<Rigidbody2D>();
        col = GetComponent<Collider2D>();
        vcam = FindObjectOfType<CinemachineVirtualCamera>();

        input = InputManager.Input;
        input.Player.Move.performed += OnMove;
        input.Player.Run.started += OnRunStart;
        input.Player.Run.canceled += OnRunEnd;
        input.Player.Roll.started += OnRoll;

        VoidPortalMenu.OnClose += OnPortalClose;

        agility = Inventory.GetStat("Agility").Level;
        Inventory.UpdateStats += UpdateAgility;
        
        initialized = true;
        
        if(spawnOnStart) Spawn();
    }

    void Move(Vector2 m)
    {
        // Input arriving before Spawn is dropped, so Movement keeps its previous value.
        if(!spawned) return;
        Movement = m;
    }

    void OnMove(InputAction.CallbackContext ctx) => Move(ctx.ReadValue<Vector2>());
    void OnRunStart(InputAction.CallbackContext ctx) => running = true;
    void OnRunEnd(InputAction.CallbackContext ctx) => running = false;
    void OnRoll(InputAction.CallbackContext ctx) => Roll();
    void OnPortalClose() { visuals.Trigger("Spawn"); inVoid = false; }
    void UpdateAgility() => agility = Inventory.GetStat("Agility").Level;

    // Init subscribes once, so the handlers go when the player does.
    void OnDestroy()
    {
        input.Player.Move.performed -= OnMove;
        input.Player.Run.started -= OnRunStart;
        input.Player.Run.canceled -= OnRunEnd;
        input.Player.Roll.started -= OnRoll;
        VoidPortalMenu.OnClose -= OnPortalClose;
        Inventory.UpdateStats -= UpdateAgility;
    }

    public void Spawn()
    {
        if(!initialized) Init();
        spawned = true;
        speedMulti = state.speedMulti;
        speedMulti = 1f;
        canRoll = true;
        if(spawnWithAnim) this.DOAfter(() => 
        { 
            visuals.Spawn();
            visuals.ShowRenderer(true);
        }, 0.2f); 
    }
    public void Spawn(Vector2 pos)
    {
        if(!initialized) Init();
        // Forcing the camera position makes the virtual camera jump to the spawn point along with
        // the transform.
        vcam.ForceCameraPosition(pos, Quaternion.identity);
        transform.position = pos;
        Spawn();
    }

    bool CanMove()
    {
        if(roll.IsActive() || knock.IsActive()) return false;

        if(move.IsActive()) return false;

        if(frozen) return false;
        if(dead) return false;
        if(inVoid) return false;

        return true;
    }

    void FixedUpdate()
    {
        // The tile under the player is only rechecked while there is movement input, so speedMulti
        // keeps its last value while standing still.
        if(Movement != Vector2.zero)
        {
            state.CheckState();
            speedMulti = state.speedMulti;
        }

        if(!CanMove())
        {
            rb.velocity = Vector2.zero;
            return;
        }

        float r = 1;
        // Running has no effect while swimming.
        if(!state.swimming && running) r = runMulti;

        agilityValue = 1f + EaseMethods.OutQuart(agility * 0.01f) * 0.5f;
        // With speedMulti 1, running 1.3 and agilityValue 1.2, full input gives 3 × 1 × 1.3 × 1.2
        // = 4.68 units per second.
        rb.velocity = Movement * ( SPEED * speedMulti * r * agilityValue );

        visuals.SetSwim(state.swimming);
        visuals.SetMovement(Movement);
    }

    public void Freeze(bool a)
    {
        frozen = a;
        if(a) 
        {
            rb.velocity = Vector2.zero;
            visuals.SetSwim(false);
            visuals.SetMovement(Vector2.zero);
        }
    }

    public void Knock(Vector2 dir, float strength)
    {
        dir *= strength;
        // The knock tween moves the body by dir times strength over 0.4 seconds, and CanMove
        // blocks input velocity until it ends.
        knock = rb.DOMove(rb.position + dir, 0.4f).SetEase(Ease.OutQuart);
    }

    void Roll()
    {
        if(!canRoll) return;
        if(knock.IsActive()) return;
        float d = 0.5f;
        visuals.Roll();
        canRoll = false;
        rolling = true;
        // The roll covers Movement times 1.6 over 0.5 seconds. Rolling only resets 0.5 seconds
        // after the roll completes, so another roll can start at the earliest 1 second after this
        // one.
        roll = rb.DOMove(rb.position + Movement * 1.6f, d).SetEase(Ease.Unset);
        roll.onComplete += () => this.DOAfter(() => 
        {
            canRoll = true;
            rolling = false;
        }, 0.5f);
    }

    public void GOTO(Vector2 pos, float movelength, Action onComplete = null, string animTrigger = null)
    {
        if(animTrigger != null) visuals.Trigger(animTrigger);
        // While this tween is active CanMove is false, so input velocity cannot fight the scripted
        // move.
        move = transform.DOMove(pos, movelength);
        move.onComplete += () => 
        {
            onComplete?.Invoke();
        };
    }
}
