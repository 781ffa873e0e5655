/*
 * Creates and enables one shared InputMaster before the first scene loads.
 */
using UnityEngine;

public static class InputManager
{
    public static InputMaster Input;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)] static void Init()
    {
        Input = new();
        Input.Enable();
    }
}
