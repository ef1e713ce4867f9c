// Stand-in for the UI tween library: tweens a position, in world, local or anchored space.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class TweenPos : TweenValue<Vector3>
    {
        /// <summary>Anchored: a RectTransform's anchoredPosition (x, y) with local z; plain local position otherwise.</summary>
        public CSpace space = CSpace.Anchored;

        public override Vector3 value
        {
            get
            {
                if (space == CSpace.World) return transform.position;
                RectTransform r = transform as RectTransform;
                if (space == CSpace.Anchored && r != null)
                    return new Vector3(r.anchoredPosition.x, r.anchoredPosition.y, r.localPosition.z);
                return transform.localPosition;
            }
            set
            {
                if (space == CSpace.World) { transform.position = value; return; }
                RectTransform r = transform as RectTransform;
                if (space == CSpace.Anchored && r != null)
                {
                    r.anchoredPosition = new Vector2(value.x, value.y);
                    Vector3 p = r.localPosition;
                    p.z = value.z;
                    r.localPosition = p;
                    return;
                }
                transform.localPosition = value;
            }
        }

        protected override Vector3 Lerp(Vector3 a, Vector3 b, float t) { return Vector3.Lerp(a, b, t); }

        public static TweenPos Tween(GameObject go, float duration, Vector3 from, Vector3 to, Style style, Method method, UnityAction onFinished, CSpace space)
        {
            TweenPos tw = go.GetComponent<TweenPos>();
            if (tw == null) tw = go.AddComponent<TweenPos>();
            tw.space = space;
            return Begin<TweenPos>(go, duration, from, to, style, method, onFinished);
        }
    }
}
