using UnityEngine;

/// <summary>
/// The player's root. Holds the parts that the other scripts reach through Player.Instance.
/// </summary>
public class Player : MonoBehaviour
{
    public static Player Instance { get; private set; }

    public PlayerMovement Movement { get; private set; }
    public PlayerStateManager StateManager { get; private set; }
    public PlayerHealth Health { get; private set; }
    public PlayerVisuals Visuals { get; private set; }

    void Awake()
    {
        Instance = this;
        Movement = GetComponent<PlayerMovement>();
        StateManager = GetComponent<PlayerStateManager>();
        Health = GetComponent<PlayerHealth>();
        // The visuals sit on a child, so flipping the sprite doesn't flip the colliders.
        Visuals = GetComponentInChildren<PlayerVisuals>();
    }
}
