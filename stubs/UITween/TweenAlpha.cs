// Stand-in for the UI tween library: tweens the alpha of a Graphic's colour.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class TweenAlpha : TweenValue<float>
    {
        public override float value
        {
            get { Graphic g = GetComponent<Graphic>(); return g != null ? g.color.a : 1f; }
            set
            {
                Graphic g = GetComponent<Graphic>();
                if (g == null) return;
                Color c = g.color;
                c.a = value;
                g.color = c;
            }
        }

        protected override float Lerp(float a, float b, float t) { return a + (b - a) * t; }

        public static TweenAlpha Tween(GameObject go, float duration, float to, UnityAction onFinished)
        {
            return Tween(go, duration, Current<TweenAlpha>(go), to, onFinished);
        }

        public static TweenAlpha Tween(GameObject go, float duration, float from, float to, UnityAction onFinished)
        {
            return Tween(go, duration, from, to, Style.Once, Method.Linear, onFinished);
        }

        public static TweenAlpha Tween(GameObject go, float duration, float from, float to, Style style, Method method, UnityAction onFinished)
        {
            return Begin<TweenAlpha>(go, duration, from, to, style, method, onFinished);
        }
    }
}
