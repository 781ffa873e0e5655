/*
 * Keeps a list of interactables whose triggers the player is inside, shows a prompt above the
 * nearest one and calls Interact on it when the interact action starts. Entries are added on
 * trigger enter and removed on exit, so the same list drives both the prompt fade and the choice
 * of target.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PlayerInteraction : MonoBehaviour
{
    [Header("References")]
    public Transform prompt;
    public CanvasGroup promptGroup;

    [Header("Values")]
    public Player player;
    InputMaster input;

    List<Interactable> touching = new List<Interactable>();

    void Start()
    {
        player = GetComponentInParent<Player>();
        input = new();
        input.Enable();
        
        input.Player.Interact.started += ctx =>
        {
            if(touching.Count == 0) return;
            Closest().Interact(this);
        };
    }

    void OnDestroy()
    {
        input.Disable();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.TryGetComponent(out Interactable i))
        {
            touching.Add(i);
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if(collision.TryGetComponent(out Interactable i))
        {
            touching.Remove(i);
        }
    }

    void FixedUpdate()
    {
        // A new fade tween is started every physics step, toward hidden when the list is empty and
        // toward shown otherwise.
        promptGroup.DOFade(touching.Count == 0 ? 0 : 1, 0.15f);

        if(touching.Count == 0) return;
        
        Interactable c = Closest();
        prompt.transform.position = c.GetObject().transform.position + (Vector3.up * c.GetDistance());
    }

    Interactable Closest()
    {
        Interactable closest = null;
        float dist = float.MaxValue;
        // Scans the list by distance from the player; on a tie the earlier entry wins.
        touching.ForEach(x =>
        {
            float d = Vector2.Distance(transform.position, x.GetObject().transform.position);
            if (d < dist) { dist = d; closest = x; }
        });
        return closest;
    }
}
