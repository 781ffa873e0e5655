// Stand-in for Unity's Input System: InputAction with its started/performed/canceled callbacks,
// the pointer, and VirtualDevice, a typed device that presses, releases or sets a value on a
// binding path and so reaches every enabled action bound to it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public class InputAction
    {
        public struct CallbackContext
        {
            internal object value;
            public T ReadValue<T>() => value is T t ? t : default;
        }

        public InputActionType type { get; }
        readonly string binding;
        public bool enabled { get; private set; }

        public event Action<CallbackContext> started, performed, canceled;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.type = type;
            this.binding = binding;
        }

        public void Enable() { if (!enabled) VirtualDevice.actions.Add(this); enabled = true; }
        public void Disable() { VirtualDevice.actions.Remove(this); enabled = false; }

        internal bool Bound(string path) => binding == path || binding.EndsWith("/" + path);

        internal void Press(object value)
        {
            var ctx = new CallbackContext { value = value };
            if (type != InputActionType.PassThrough) started?.Invoke(ctx);
            performed?.Invoke(ctx);
        }

        internal void Release(object value) => canceled?.Invoke(new CallbackContext { value = value });
    }

    public class Vector2Control
    {
        internal Vector2 value;
        public Vector2 ReadValue() => value;
    }

    public class Mouse
    {
        public static Mouse current { get; } = new();
        public Vector2Control position { get; } = new();
    }

    /// <summary>Host side: the keyboard, mouse and gamepad that a player would use.</summary>
    public static class VirtualDevice
    {
        internal static readonly List<InputAction> actions = new();

        static IEnumerable<InputAction> Bound(string path) => actions.Where(a => a.Bound(path)).ToArray();

        /// <summary>Actions of an ended scene no longer listen.</summary>
        internal static void Reset() => actions.Clear();

        public static void Press(string path) { foreach (var a in Bound(path)) a.Press(1f); }
        public static void Release(string path) { foreach (var a in Bound(path)) a.Release(0f); }

        /// <summary>A stick: every change is performed on a pass-through action, zero included.</summary>
        public static void Set(string path, Vector2 value)
        {
            foreach (var a in Bound(path))
                if (a.type == InputActionType.PassThrough) a.Press(value);
                else if (value == Vector2.zero) a.Release(value);
                else a.Press(value);
        }

        public static void Point(Vector2 position) => Mouse.current.position.value = position;
    }
}
