// Stand-in for the UI tween library (UnityEngine.UI tweens): the base tween, run on the frame clock.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public enum CSpace { World, Local, Anchored }

    /// <summary>
    /// A tween moves a factor between 0 (from) and 1 (to) over `duration` seconds, forward or in
    /// reverse, and applies the eased value each frame. At the end of a Once run it stops, disables
    /// itself and calls onFinished.
    /// </summary>
    public abstract class TweenMain : MonoBehaviour
    {
        public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
        public enum Style { Once, Loop, PingPong }

        public float duration = 1f;
        public Style style = Style.Once;
        public Method method = Method.Linear;
        public UnityAction onFinished;

        protected float factor;
        protected int direction = 1;
        protected bool playing;

        /// <summary>Plays towards `to` from where the tween is now.</summary>
        public void PlayForward() { Play(1); }

        /// <summary>Plays back towards `from` from where the tween is now.</summary>
        public void PlayReverse() { Play(-1); }

        void Play(int dir)
        {
            direction = dir;
            playing = true;
            enabled = true;
        }

        /// <summary>Starts over: value at `from`, playing forward.</summary>
        protected void Restart()
        {
            factor = 0;
            Apply(0);
            Play(1);
        }

        protected virtual void Update()
        {
            if (!playing) return;
            factor += direction * (duration > 0 ? Time.deltaTime / duration : 1f);
            bool finished = false;
            if (factor > 1f || factor < 0f)
            {
                if (style == Style.Loop) factor -= (float)Math.Floor(factor);
                else if (style == Style.PingPong)
                {
                    factor = factor > 1f ? 2f - factor : -factor;
                    direction = -direction;
                }
                else finished = true;
                factor = Math.Max(0f, Math.Min(1f, factor));
            }
            else if (style == Style.Once && (direction > 0 ? factor >= 1f : factor <= 0f)) finished = true;
            Apply(Evaluate(method, factor));
            if (!finished) return;

            // Stopped before the callback, so a callback that restarts this tween keeps it running.
            playing = false;
            enabled = false;
            if (onFinished != null) onFinished();
        }

        /// <summary>Sets the target to the value at this (eased) factor.</summary>
        protected abstract void Apply(float eased);

        static float Evaluate(Method m, float t)
        {
            switch (m)
            {
                case Method.EaseIn: return t * t;
                case Method.EaseOut: return t * (2f - t);
                case Method.EaseInOut: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Method.BounceIn: return 1f - Bounce(1f - t);
                case Method.BounceOut: return Bounce(t);
                default: return t;
            }
        }

        static float Bounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }

    /// <summary>A tween of one value of type T between `from` and `to`.</summary>
    public abstract class TweenValue<T> : TweenMain
    {
        public T from;
        public T to;

        /// <summary>The target's current value; setting it applies at once.</summary>
        public abstract T value { get; set; }

        protected abstract T Lerp(T a, T b, float t);

        protected override void Apply(float eased) { value = Lerp(from, to, eased); }

        /// <summary>Adds or reuses the tween on the object, sets it up and plays it forward from `from`.</summary>
        protected static TW Begin<TW>(GameObject go, float duration, T from, T to, Style style, Method method, UnityAction onFinished)
            where TW : TweenValue<T>
        {
            TW tw = go.GetComponent<TW>();
            if (tw == null) tw = go.AddComponent<TW>();
            tw.from = from;
            tw.to = to;
            tw.duration = duration;
            tw.style = style;
            tw.method = method;
            tw.onFinished = onFinished;
            tw.Restart();
            return tw;
        }

        /// <summary>The current value of the TW tween's target on the object (adding the tween if needed).</summary>
        protected static T Current<TW>(GameObject go) where TW : TweenValue<T>
        {
            TW tw = go.GetComponent<TW>();
            if (tw == null) tw = go.AddComponent<TW>();
            return tw.value;
        }
    }
}
