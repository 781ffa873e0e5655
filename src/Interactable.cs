using UnityEngine;

public interface Interactable
{
    GameObject GetObject();

    /// <summary> How far above the object the interaction prompt sits. </summary>
    float GetDistance();

    void Interact(PlayerInteraction player);
}
