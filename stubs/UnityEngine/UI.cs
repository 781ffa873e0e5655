// Stand-in for Unity UI (Slider, Image, RawImage, Button and its click event), the pointer-enter
// handler of the event system, and TextMeshPro's TextMeshProUGUI. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    /// <summary>Keeps its value within 0 (the minimum, which nothing changes) and maxValue.</summary>
    public class Slider : Behaviour
    {
        float max = 1, v;
        public float maxValue { get => max; set { max = value; this.value = v; } }
        public float value { get => v; set => v = System.Math.Clamp(value, 0, max); }
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }

    public class RawImage : Behaviour
    {
        public Texture texture;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new();
        public bool interactable = true;

        /// <summary>False when the button or a CanvasGroup above it is not interactable.</summary>
        public bool IsInteractable()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent<CanvasGroup>() is { interactable: false }) return false;
            return interactable;
        }
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }
}
