// Stand-in for DOTween (DG.Tweening): a small tween engine driven by the stand-in player loop, with the shortcuts and settings the game calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        OutQuad,
        InBack,
        OutBack,
        InExpo,
        OutExpo
    }

    /// <summary>
    /// Runs after its delay for its duration. The start value is read when the delay ends, as DOTween does.
    /// </summary>
    public class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onUpdate, onComplete;
        internal Action begin;
        internal Action<float> apply;
        internal bool started, finished;
    }

    public class Tweener : Tween { }

    static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static void Clear() { tweens.Clear(); }

        internal static Tweener Add(object target, float duration, Action begin, Action<float> apply)
        {
            Tweener t = new Tweener { target = target, duration = duration, begin = begin, apply = apply };
            tweens.Add(t);
            return t;
        }

        internal static void Update(float dt)
        {
            foreach (Tween t in tweens.ToList())
            {
                if (t.finished) continue;
                UnityEngine.Object o = t.target as UnityEngine.Object;
                if (o == null)
                {
                    Kill(t);
                    continue;
                }
                t.elapsed += dt;
                if (!t.started)
                {
                    if (t.elapsed < t.delay) continue;
                    t.started = true;
                    PlayerLoop.Guard(t.begin);
                }
                float p = t.duration <= 0 ? 1f : Math.Min(1f, (t.elapsed - t.delay) / t.duration);
                PlayerLoop.Guard(() => t.apply(Evaluate(t.ease, p)));
                if (t.onUpdate != null) PlayerLoop.Guard(() => t.onUpdate());
                if (p >= 1f) Finish(t);
            }
        }

        static void Finish(Tween t)
        {
            Kill(t);
            if (t.onComplete != null) PlayerLoop.Guard(() => t.onComplete());
        }

        static void Kill(Tween t)
        {
            t.finished = true;
            tweens.Remove(t);
        }

        internal static int Kill(object target, bool complete)
        {
            List<Tween> found = tweens.Where(t => ReferenceEquals(t.target, target) && !t.finished).ToList();
            foreach (Tween t in found)
            {
                if (!complete)
                {
                    Kill(t);
                    continue;
                }
                if (!t.started)
                {
                    t.started = true;
                    PlayerLoop.Guard(t.begin);
                }
                PlayerLoop.Guard(() => t.apply(1f));
                Finish(t);
            }
            return found.Count;
        }

        static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.InExpo: return t == 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t == 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                default: return -t * (t - 2);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float p) { return a + (b - a) * p; }
        static Vector3 Lerp(Vector3 a, Vector3 b, float p) { return new Vector3(Lerp(a.x, b.x, p), Lerp(a.y, b.y, p), Lerp(a.z, b.z, p)); }
        static Color Lerp(Color a, Color b, float p) { return new Color(Lerp(a.r, b.r, p), Lerp(a.g, b.g, p), Lerp(a.b, b.b, p), Lerp(a.a, b.a, p)); }

        public static Tweener DOMove(this Transform t, Vector3 to, float duration)
        {
            Vector3 from = Vector3.zero;
            return TweenManager.Add(t, duration, () => from = t.position, p => t.position = Lerp(from, to, p));
        }

        public static Tweener DOMoveX(this Transform t, float to, float duration)
        {
            float from = 0;
            return TweenManager.Add(t, duration, () => from = t.position.x, p => t.position = new Vector3(Lerp(from, to, p), t.position.y, t.position.z));
        }

        public static Tweener DOMoveY(this Transform t, float to, float duration)
        {
            float from = 0;
            return TweenManager.Add(t, duration, () => from = t.position.y, p => t.position = new Vector3(t.position.x, Lerp(from, to, p), t.position.z));
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 to, float duration)
        {
            Vector3 from = Vector3.zero;
            return TweenManager.Add(t, duration, () => from = t.localPosition, p => t.localPosition = Lerp(from, to, p));
        }

        public static Tweener DOScale(this Transform t, Vector3 to, float duration)
        {
            Vector3 from = Vector3.zero;
            return TweenManager.Add(t, duration, () => from = t.localScale, p => t.localScale = Lerp(from, to, p));
        }

        public static Tweener DOFade(this SpriteRenderer r, float to, float duration)
        {
            Color from = Color.white;
            return TweenManager.Add(r, duration, () => from = r.color, p => r.color = new Color(from.r, from.g, from.b, Lerp(from.a, to, p)));
        }

        public static Tweener DOFade(this Graphic g, float to, float duration)
        {
            Color from = Color.white;
            return TweenManager.Add(g, duration, () => from = g.color, p => g.color = new Color(from.r, from.g, from.b, Lerp(from.a, to, p)));
        }

        public static Tweener DOColor(this Text text, Color to, float duration)
        {
            Color from = Color.white;
            return TweenManager.Add(text, duration, () => from = text.color, p => text.color = Lerp(from, to, p));
        }

        public static Tweener DOFillAmount(this Image image, float to, float duration)
        {
            float from = 0;
            return TweenManager.Add(image, duration, () => from = image.fillAmount, p => image.fillAmount = Lerp(from, to, p));
        }

        public static Tweener DOOrthoSize(this Camera camera, float to, float duration)
        {
            float from = 0;
            return TweenManager.Add(camera, duration, () => from = camera.orthographicSize, p => camera.orthographicSize = Lerp(from, to, p));
        }

        /// <summary>Drops the target's tweens without calling their callbacks.</summary>
        public static int DOKill(this Component target, bool complete = false) { return TweenManager.Kill(target, complete); }

        /// <summary>Moves the target's tweens to their end and calls OnComplete.</summary>
        public static int DOComplete(this Component target) { return TweenManager.Kill(target, true); }
    }
}
