// Stand-in for the UI tween library: tweens a CanvasGroup's alpha.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    public class TweenCGAlpha : TweenValue<float>
    {
        public override float value
        {
            get { CanvasGroup g = GetComponent<CanvasGroup>(); return g != null ? g.alpha : 1f; }
            set { CanvasGroup g = GetComponent<CanvasGroup>(); if (g != null) g.alpha = value; }
        }

        protected override float Lerp(float a, float b, float t) { return a + (b - a) * t; }

        public static TweenCGAlpha Tween(GameObject go, float duration, float to, UnityAction onFinished)
        {
            return Begin<TweenCGAlpha>(go, duration, Current<TweenCGAlpha>(go), to, Style.Once, Method.Linear, onFinished);
        }
    }
}
