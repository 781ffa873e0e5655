// Stand-in for the rest of UnityEngine that the game calls: Time, Application, Resources (a registry
// that the host fills), the inspector attributes, Camera, Material, Texture2D, Sprite, renderers,
// Animator (clips with events, defined by the host), ParticleSystem, CanvasGroup, 2D physics with
// circle colliders, LayerMask and Gizmos (which draw nothing: there is no editor).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Each frame gets the same fixed step here, unlike Unity, where deltaTime is the measured
        /// length of the last frame.
        /// </summary>
        public static float deltaTime => Runtime.FixedDelta;
        public static float unscaledDeltaTime => Runtime.FixedDelta;
        /// <summary>Wall-clock seconds since the program started; the frames run on simulated time.</summary>
        public static float realtimeSinceStartup => (float)(DateTime.Now - System.Diagnostics.Process.GetCurrentProcess().StartTime).TotalSeconds;
    }

    public static class Application
    {
        public static bool isPlaying => true;
        /// <summary>Set by Quit; the host reports it and stops.</summary>
        public static bool quitRequested;
        public static void Quit()
        {
            quitRequested = true;
            Console.WriteLine("Application.Quit called");
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new();

        /// <summary>Host side: what the project's Resources folders would hold, by path.</summary>
        public static void Register(string path, Object asset) => assets[path] = asset;

        static T As<T>(Object o) where T : Object => o as T ?? (o as GameObject)?.GetComponent<T>();

        public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out var o) ? As<T>(o) : null;

        public static T[] LoadAll<T>(string path) where T : Object
            => assets.Where(p => p.Key.StartsWith(path + "/")).Select(p => As<T>(p.Value)).Where(o => o != null).ToArray();
    }

    public class PropertyAttribute : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class SpaceAttribute : PropertyAttribute { }
    public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public class HideInInspector : Attribute { }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Runtime.All<Camera>().FirstOrDefault(c => c.enabled);
        /// <summary>The stand-in has no screen: screen points are world points.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector4> vectors = new();
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        public Vector4 GetVector(string name) => vectors.GetValueOrDefault(name);
    }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public int anisoLevel;
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) => Resize(width, height);
        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            return true;
        }
        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        public Color GetPixel(int x, int y) => pixels[y * width + x];
        public Color[] GetPixels() => (Color[])pixels.Clone();
        /// <summary>
        /// Apply does nothing here, because the pixels are read straight from the array; Unity
        /// uploads the pixel changes to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public void SetPositions(Vector3[] positions) => Array.Copy(positions, points, Math.Min(positions.Length, points.Length));
        public Vector3 GetPosition(int index) => points[index];
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    /// <summary>A state's clip: the host defines its length and events.</summary>
    public class AnimationClip : Object
    {
        public float length;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        public List<AnimationClip> clips = new();
        Dictionary<string, object> parameters = new();
        AnimationClip playing;
        float clock;

        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.GetValueOrDefault(name) is float f ? f : 0;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.GetValueOrDefault(name) is true;
        /// <summary>
        /// A trigger is stored as a bool set to true, and nothing here resets it; in Unity a
        /// trigger is reset once a transition consumes it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;

        /// <summary>
        /// The layer argument is ignored: the state is found only by matching a clip's name.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0)
        {
            playing = clips.Find(c => c.name == stateName);
            clock = playing == null ? 0 : normalizedTime * playing.length;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new() { state = playing?.name };

        /// <summary>Advances the playing clip, calls the events it passes by name, and ends it.</summary>
        internal void Tick(float dt)
        {
            if (playing == null || !enabled) return;
            var clip = playing;
            float from = clock;
            clock += dt;
            foreach (var e in clip.events)
                if (e.time >= from && (e.time < clock || clock >= clip.length))
                    Runtime.SendMessage(gameObject, e.functionName);
            // Ending the clip leaves no current state, so IsName then matches no state name; in
            // Unity a state stays current after its clip ends, and a looping clip repeats.
            if (clock >= clip.length && playing == clip) playing = null;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public Vector2 position { get => transform.position; set => transform.position = value; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal virtual float Radius => 0;
        internal Vector2 Center => transform.position;
        internal bool Overlaps(Vector2 point, float radius) => Vector2.Distance(Center, point) <= Radius + radius;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override float Radius => radius;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new() { value = v };
    }

    public static class Physics2D
    {
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Runtime.All<Collider2D>()
                .Where(o => o.enabled && (layerMask & (1 << o.gameObject.layer)) != 0 && o.Overlaps(point, radius)).ToArray();
        }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}
