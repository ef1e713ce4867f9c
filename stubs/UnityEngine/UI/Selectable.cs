// Stand-in for the Unity engine's UI (UnityEngine.UI): ColorBlock, Selectable, Button, Slider. No colour transitions are drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color(1f, 1f, 1f, 1f),
                    highlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f),
                    pressedColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 1f),
                    disabledColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 128f / 255f),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f,
                };
            }
        }
    }

    /// <summary>
    /// Takes pointer enter/exit/down/up itself, as Unity's Selectable does, so a press on it
    /// stops there in ExecuteEvents.ExecuteHierarchy.
    /// </summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        Graphic _targetGraphic;

        public bool interactable { get; set; } = true;

        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

        /// <summary>The graphic the selectable tints; by default the Graphic on its own object.</summary>
        public Graphic targetGraphic
        {
            get
            {
                if (_targetGraphic == null)
                    _targetGraphic = GetComponent<Graphic>();
                return _targetGraphic;
            }
            set { _targetGraphic = value; }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }

        /// <summary>interactable, and no enabled CanvasGroup on this object or above it has interactable off.</summary>
        public virtual bool IsInteractable()
        {
            if (!interactable)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                    if (group.enabled && !group.interactable)
                        return false;
            return true;
        }

        /// <summary>
        /// These four handlers have empty bodies in this stub. Unity's Selectable uses them to
        /// track hovered and pressed state, and on pointer down it makes the object the event
        /// system's selected one.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
                return;
            onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        float _value;
        float _minValue;
        float _maxValue = 1f;

        public RectTransform handleRect { get; set; }

        public float minValue
        {
            get { return _minValue; }
            set { _minValue = value; this.value = _value; }
        }

        public float maxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; this.value = _value; }
        }

        /// <summary>Clamped to minValue..maxValue.</summary>
        public float value
        {
            get { return _value; }
            // Setting the value here only stores it after clamping. Unity's Slider also updates
            // its visuals and fires onValueChanged when the value changes.
            set { _value = Math.Clamp(value, Math.Min(_minValue, _maxValue), Math.Max(_minValue, _maxValue)); }
        }
    }
}
