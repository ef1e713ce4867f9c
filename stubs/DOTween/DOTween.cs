// Stand-in for the DOTween library: value tweens with easing and completion callbacks, run on the
// engine's frame clock by a hidden runner object.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// This stub has only these five eases, while DOTween's Ease enum has many more.
    /// </summary>
    public enum Ease { Linear, InSine, OutSine, InOutSine, OutQuad }

    public abstract class Tween
    {
        internal float duration;
        internal float elapsed;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal UnityEngine.Object target; // when set and destroyed, the tween is dropped
        internal bool started;

        /// <summary>Advances by dt; true when done.</summary>
        internal bool Step(float dt)
        {
            if (target is UnityEngine.Object && target == null) return true;
            if (!started) { started = true; Start(); }
            elapsed += dt;
            float t = duration > 0 ? Math.Min(1f, elapsed / duration) : 1f;
            Apply(Evaluate(ease, t));
            if (t < 1f) return false;
            if (onComplete != null) onComplete();
            return true;
        }

        protected abstract void Start();
        protected abstract void Apply(float eased);

        static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return (float)(1 - Math.Cos(t * Math.PI)) / 2f;
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                default: return t;
            }
        }
    }

    /// <summary>A float tween from the getter's value (taken when it starts) to an end value.</summary>
    public class Tweener : Tween
    {
        readonly DOGetter<float> getter;
        readonly DOSetter<float> setter;
        readonly float end;
        float from;

        internal Tweener(DOGetter<float> getter, DOSetter<float> setter, float end, float duration)
        {
            this.getter = getter; this.setter = setter; this.end = end; this.duration = duration;
        }

        protected override void Start() { from = getter(); }
        protected override void Apply(float eased) { setter(from + (end - from) * eased); }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static Runner runner;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return (Tweener)Add(new Tweener(getter, setter, endValue, duration));
        }

        internal static Tween Add(Tween tween)
        {
            if (runner == null)
            {
                // First use, or the engine was reset since: start over with a new runner.
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            tweens.Add(tween);
            return tween;
        }

        internal static void Update(float dt)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                bool done;
                try { done = tween.Step(dt); }
                catch (Exception e) { Debug.LogWarning("DOTween: " + e.Message); done = true; }
                if (done) tweens.Remove(tween);
            }
        }

        /// <summary>The hidden object that runs the tweens each frame.</summary>
        internal class Runner : MonoBehaviour
        {
            void Update() { DOTween.Update(Time.deltaTime); }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            Tweener t = DOTween.To(() => target.localPosition.y, y =>
            {
                if (snapping) y = (float)Math.Round(y);
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration);
            t.target = target;
            return t;
        }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            Tweener t = DOTween.To(() => target.alpha, a => target.alpha = a, endValue, duration);
            t.target = target;
            return t;
        }
    }
}
