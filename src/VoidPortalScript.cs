/*
 * Interactable portal: interacting marks the player's movement as in the void, calls GOTO toward
 * the portal with half the distance as its second argument, and opens the portal menu from the
 * completion callback.
 */
using Cinemachine;
using System;
using UnityEngine;

public class VoidPortalScript : MonoBehaviour, Interactable
{
    public GameObject GetObject() => gameObject;

    public float GetDistance() => 0.4f;

    public void Interact(PlayerInteraction player)
    {
        PlayerMovement movement = player.player.Movement;
        movement.inVoid = true;
        movement.GOTO(transform.position, Vector2.Distance(transform.position, movement.transform.position) * 0.5f, () =>
        {
            VoidPortalMenu.Instance.Open();
        }, "Void");
    }
}
