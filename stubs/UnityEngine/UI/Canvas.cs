// Stand-in for the Unity engine's UI (UnityEngine): Canvas, CanvasGroup, CanvasRenderer. Nothing is drawn.
using System;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        float _alpha = 1f;

        public float alpha
        {
            get { return _alpha; }
            set { _alpha = Math.Clamp(value, 0f, 1f); }
        }

        /// <summary>Off: the event system's raycast hits nothing on this object or below it.</summary>
        public bool blocksRaycasts { get; set; } = true;

        /// <summary>Off: Selectables on this object or below it do not react (Selectable.IsInteractable).</summary>
        public bool interactable { get; set; } = true;
    }

    public class CanvasRenderer : Component
    {
        float _alpha = 1f;

        public void SetAlpha(float alpha) { _alpha = alpha; }

        public float GetAlpha() { return _alpha; }
    }
}
