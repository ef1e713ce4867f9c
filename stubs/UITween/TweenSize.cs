// Stand-in for the UI tween library: tweens a RectTransform's size (sizeDelta).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class TweenSize : TweenValue<Vector2>
    {
        public override Vector2 value
        {
            get { RectTransform r = GetComponent<RectTransform>(); return r != null ? r.sizeDelta : Vector2.zero; }
            set { RectTransform r = GetComponent<RectTransform>(); if (r != null) r.sizeDelta = value; }
        }

        protected override Vector2 Lerp(Vector2 a, Vector2 b, float t) { return Vector2.Lerp(a, b, t); }

        public static TweenSize Tween(GameObject go, float duration, Vector2 from, Vector2 to, Style style, Method method, UnityAction onFinished = null)
        {
            return Begin<TweenSize>(go, duration, from, to, style, method, onFinished);
        }
    }
}
