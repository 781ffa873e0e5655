using UnityEngine;

/// <summary>
/// An object that the world generator spawns on the map.
/// </summary>
public class Entity : MonoBehaviour
{
}
