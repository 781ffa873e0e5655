// Stand-in for DOTween: tweens that run on the frame clock, with the eases, shortcut methods and
// delayed calls that the game uses. A tween reads its start value when it is created.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, OutQuad, InQuart, OutQuart }

    public class Tween
    {
        public TweenCallback onComplete;
        internal float duration, elapsed;
        internal Ease ease;
        internal Action<float> apply;
        internal bool active = true;

        /// <summary>
        /// Unlike DOTween, which reads a shortcut's start value when the tween starts on a later
        /// update, each shortcut here captures it at the call.
        /// </summary>
        internal Tween(float duration, Action<float> apply)
        {
            this.duration = duration;
            this.apply = apply;
            DOTween.tweens.Add(this);
        }

        internal static float Evaluate(Ease e, float t) => e switch
        {
            Ease.InQuart => t * t * t * t,
            Ease.OutQuart => 1 - MathF.Pow(1 - t, 4),
            _ => 1 - (1 - t) * (1 - t),
        };
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new();

        internal static void Update(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                t.elapsed += dt;
                // Frame times summed in floats fall just short of a whole duration.
                float p = t.elapsed >= t.duration - 1e-4f ? 1 : t.elapsed / t.duration;
                t.apply?.Invoke(Tween.Evaluate(t.ease, p));
                if (p < 1) continue;
                t.active = false;
                tweens.Remove(t);
                t.onComplete?.Invoke();
            }
        }

        internal static Tween To(float duration, Action<float> apply) => new(duration, apply);
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback)
        {
            var t = DOTween.To(delay, null);
            t.onComplete += callback;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static bool IsActive(this Tween t) => t != null && t.active;
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
    }

    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float t) => a + (b - a) * t;

        public static Tween DOFade(this CanvasGroup g, float endValue, float duration)
        {
            float from = g.alpha;
            return DOTween.To(duration, p => g.alpha = Lerp(from, endValue, p));
        }

        public static Tween DOScaleX(this Transform t, float endValue, float duration)
        {
            float from = t.localScale.x;
            return DOTween.To(duration, p => t.localScale = new Vector3(Lerp(from, endValue, p), t.localScale.y, t.localScale.z));
        }

        public static Tween DOMove(this Transform t, Vector3 endValue, float duration)
        {
            var from = t.position;
            return DOTween.To(duration, p => t.position = Vector3.Lerp(from, endValue, p));
        }

        public static Tween DOMove(this Rigidbody2D rb, Vector2 endValue, float duration)
        {
            var from = rb.position;
            // Sets rb.position directly, where DOTween's Rigidbody2D DOMove moves the body through
            // MovePosition.
            return DOTween.To(duration, p => rb.position = Vector3.Lerp(from, endValue, p));
        }

        public static Tween DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            var from = t.position;
            // Height follows |sin| of the progress, where DOTween builds a jump from eased
            // up-and-down moves on Y; start, peak height and end still match.
            return DOTween.To(duration, p => t.position = Vector3.Lerp(from, endValue, p)
                + Vector3.up * (jumpPower * Math.Abs(MathF.Sin(MathF.PI * numJumps * p))));
        }

        public static Tween DOColor(this SpriteRenderer sr, Color endValue, float duration)
        {
            var from = sr.color;
            return DOTween.To(duration, p => sr.color = Color.Lerp(from, endValue, p));
        }

        public static Tween DOValue(this Slider s, float endValue, float duration)
        {
            float from = s.value;
            return DOTween.To(duration, p => s.value = Lerp(from, endValue, p));
        }
    }
}
