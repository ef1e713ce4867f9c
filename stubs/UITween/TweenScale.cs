// Stand-in for the UI tween library: tweens a Transform's local scale.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class TweenScale : TweenValue<Vector3>
    {
        public override Vector3 value
        {
            get { return transform.localScale; }
            set { transform.localScale = value; }
        }

        protected override Vector3 Lerp(Vector3 a, Vector3 b, float t) { return Vector3.Lerp(a, b, t); }

        public static TweenScale Tween(GameObject go, float duration, Vector3 to, UnityAction onFinished)
        {
            return Tween(go, duration, go.transform.localScale, to, onFinished);
        }

        public static TweenScale Tween(GameObject go, float duration, Vector3 from, Vector3 to, UnityAction onFinished)
        {
            return Begin<TweenScale>(go, duration, from, to, Style.Once, Method.Linear, onFinished);
        }
    }
}
