/*
 * The game's input actions in two groups, player and UI, each built with one binding path and a
 * type. Enable and Disable both walk the same array of all nine actions, so an action added to a
 * group must also go into All, or these calls won't reach it.
 */
using UnityEngine.InputSystem;

/// <summary>
/// The actions and bindings of the input asset, as the Input System would generate them.
/// </summary>
public class InputMaster
{
    public class PlayerActions
    {
        // Pass-through, so releasing the stick performs a zero as well.
        public InputAction Move = new InputAction("Move", InputActionType.PassThrough, "<Gamepad>/leftStick");
        /// <summary>
        /// Program's move command can press this by its key name, e.g. move 1 0 2 leftShift holds
        /// it for 2 s.
        /// </summary>
        public InputAction Run = new InputAction("Run", InputActionType.Button, "<Keyboard>/leftShift");
        public InputAction Roll = new InputAction("Roll", InputActionType.Button, "<Keyboard>/space");
        public InputAction Interact = new InputAction("Interact", InputActionType.Button, "<Keyboard>/e");
        public InputAction Attack = new InputAction("Attack", InputActionType.Button, "<Mouse>/leftButton");
    }

    public class UIActions
    {
        public InputAction ToggleDebug = new InputAction("ToggleDebug", InputActionType.Button, "<Keyboard>/f3");
        public InputAction Troll = new InputAction("Troll", InputActionType.Button, "<Keyboard>/t");
        public InputAction Inventory = new InputAction("Inventory", InputActionType.Button, "<Keyboard>/tab");
        public InputAction Map = new InputAction("Map", InputActionType.Button, "<Keyboard>/m");
    }

    public PlayerActions Player = new PlayerActions();
    public UIActions UI = new UIActions();

    /// <summary>
    /// A new array on every read; each action is enabled or disabled on its own, so their order
    /// doesn't matter.
    /// </summary>
    private InputAction[] All => new[] { Player.Move, Player.Run, Player.Roll, Player.Interact, Player.Attack, UI.ToggleDebug, UI.Troll, UI.Inventory, UI.Map };

    public void Enable()
    {
        foreach (var a in All) a.Enable();
    }

    public void Disable()
    {
        foreach (var a in All) a.Disable();
    }
}
