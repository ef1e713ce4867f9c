// Stand-in for the Unity engine's UI (UnityEngine.UI): ScrollRect, LayoutElement, HorizontalLayoutGroup. No layout is computed.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
    }

    public class LayoutElement : UIBehaviour
    {
        public float minWidth { get; set; } = -1f;
    }

    public class HorizontalLayoutGroup : UIBehaviour
    {
    }
}
