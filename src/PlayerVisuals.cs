/*
 * Drives the player's Animator, sprite renderer and facing direction for the other player
 * components, which call its small setter methods.
 */
using DG.Tweening;
using UnityEngine;

public class PlayerVisuals : MonoBehaviour
{
    Player player;

    PlayerMovement movement;
    PlayerStateManager state;
    SpriteRenderer sr;

    Animator anim;
    public Transform mousePos;

    void Awake()
    {
        player = GetComponentInParent<Player>();
        anim = GetComponent<Animator>();
        sr = GetComponent<SpriteRenderer>();
    }

    void Start()
    {
        movement = player.Movement;
        state = player.StateManager;
    }

    public void SetMovement(Vector2 dir)
    {
        anim.SetFloat("Move", dir != Vector2.zero ? 1 : 0);
        // While swimming, the sprite faces the horizontal move direction. Otherwise it faces the
        // side the mousePos child is on. A zero x leaves the facing unchanged.
        if(state.swimming) { if(dir.x != 0) transform.DOScaleX(dir.x > 0 ? 1 : -1, 0.15f); }
        else { if(mousePos.localPosition.x != 0) transform.DOScaleX(mousePos.localPosition.x > 0 ? 1 : -1, 0.15f); }
        // Y is only written for non-zero vertical input, so the last vertical facing is kept when
        // input stops.
        if(dir.y != 0) anim.SetFloat("Y", dir.y);
    }

    public void SetSwim(bool a) => anim.SetBool("Swim", a);
    public void Dmg() => anim.SetTrigger("Damaged");
    public void Roll() => anim.SetTrigger("Roll");
    public void RollSPD(float f) => anim.SetFloat("RollSPD", f);
    public void Spawn() => anim.SetTrigger("Spawn");
    public void ShowRenderer(bool a) => sr.enabled = a;
    public void Trigger(string trig) => anim.SetTrigger(trig);
}
