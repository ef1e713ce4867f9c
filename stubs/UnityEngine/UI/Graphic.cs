// Stand-in for the Unity engine's UI (UnityEngine.UI): Graphic, Image, RawImage, Text. Nothing is drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        CanvasRenderer _renderer;

        public Color color { get; set; } = Color.white;

        /// <summary>Off: the event system's raycast does not hit this object.</summary>
        public bool raycastTarget { get; set; } = true;

        /// <summary>The CanvasRenderer on this object, added if missing.</summary>
        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (_renderer == null)
                {
                    _renderer = GetComponent<CanvasRenderer>();
                    if (_renderer == null)
                        _renderer = gameObject.AddComponent<CanvasRenderer>();
                }
                return _renderer;
            }
        }
    }

    public class Image : Graphic
    {
        float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Math.Clamp(value, 0f, 1f); }
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }
}
