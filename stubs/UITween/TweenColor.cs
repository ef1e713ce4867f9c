// Stand-in for the UI tween library: tweens a Graphic's colour (used as a component).
namespace UnityEngine.UI
{
    public class TweenColor : TweenValue<Color>
    {
        public override Color value
        {
            get { Graphic g = GetComponent<Graphic>(); return g != null ? g.color : Color.white; }
            set { Graphic g = GetComponent<Graphic>(); if (g != null) g.color = value; }
        }

        protected override Color Lerp(Color a, Color b, float t) { return Color.Lerp(a, b, t); }
    }
}
