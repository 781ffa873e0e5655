using Cinemachine;
using System;
using UnityEngine;

public class VoidPortalScript : MonoBehaviour, Interactable
{
    public GameObject GetObject() => gameObject;

    public float GetDistance() => 0.4f;

    public void Interact(PlayerInteraction player)
    {
        PlayerMovement _player = player.player.Movement;
        _player.inVoid = true;
        // The second argument is half the distance to the portal. The menu opens only from the
        // completion callback, not immediately.
        _player.GOTO(transform.position, Vector2.Distance(transform.position, _player.transform.position) * 0.5f, () =>
        {
            VoidPortalMenu.Instance.Open();
        }, "Void");
    }
}
