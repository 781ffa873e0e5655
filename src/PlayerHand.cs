using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Aims from the player to the pointer. The hand only turns to the aim while Rotate has been
/// called and StopRotating hasn't, so a swing keeps the direction it started with.
/// </summary>
public class PlayerHand : MonoBehaviour
{
    /// <summary> Live aim from the player to the pointer. </summary>
    [DisplayWithoutEdit] public Vector2 dir = Vector2.up;
    /// <summary> Where the hand points. </summary>
    [DisplayWithoutEdit] public Vector2 pointDir = Vector2.up;

    bool rotating;
    Camera cam;
    PlayerVisuals visuals;

    void Start()
    {
        cam = Camera.main;
        visuals = Player.Instance.Visuals;
    }

    void Update()
    {
        Vector2 pointer = cam.ScreenToWorldPoint(Mouse.current.position.ReadValue());
        visuals.mousePos.position = pointer;
        dir = (pointer - (Vector2)transform.position).normalized;
        if (rotating) pointDir = dir;
    }

    public void Rotate()
    {
        rotating = true;
        pointDir = dir;
    }

    public void StopRotating() => rotating = false;
}
