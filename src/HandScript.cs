using UnityEngine;

/// <summary>
/// Base for whatever the player holds in the hand.
/// </summary>
public abstract class HandScript : MonoBehaviour
{
    public abstract void Interact();
}
