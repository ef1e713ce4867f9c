// Stand-in for the Unity engine's event system (UnityEngine.EventSystems): BaseInputModule and EventSystem, with raycasts answered by the host's gaze target.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : UIBehaviour
    {
        /// <summary>Every module made; EventSystem falls back on these when none is on its own object.
        /// Registered at construction so that the module declares no message methods of its own.</summary>
        internal static readonly List<BaseInputModule> all = new List<BaseInputModule>();

        protected BaseInputModule() { all.Add(this); }

        /// <summary>The EventSystem on this object, else EventSystem.current.</summary>
        protected EventSystem eventSystem
        {
            get
            {
                EventSystem es = GetComponent<EventSystem>();
                return es != null ? es : EventSystem.current;
            }
        }

        public abstract void Process();
        public virtual bool IsModuleSupported() { return true; }
        public virtual bool ShouldActivateModule() { return enabled && gameObject.activeInHierarchy; }
        public virtual void ActivateModule() { }
        public virtual void DeactivateModule() { }

        /// <summary>The nearest object that is g1 or one of its parents and also g2 or one of its parents.</summary>
        protected static GameObject FindCommonRoot(GameObject g1, GameObject g2)
        {
            if (g1 == null || g2 == null)
                return null;
            for (Transform t1 = g1.transform; t1 != null; t1 = t1.parent)
                for (Transform t2 = g2.transform; t2 != null; t2 = t2.parent)
                    if (t1 == t2)
                        return t1.gameObject;
            return null;
        }

        /// <summary>
        /// Moves the pointer onto newEnterTarget: exit to the old target and its parents below the
        /// common root, enter to the new target and its parents below it; null exits everything.
        /// </summary>
        protected void HandlePointerExitAndEnter(PointerEventData currentPointerData, GameObject newEnterTarget)
        {
            if (newEnterTarget == null || currentPointerData.pointerEnter == null)
            {
                foreach (GameObject go in currentPointerData.hovered.ToArray())
                    ExecuteEvents.Execute(go, currentPointerData, ExecuteEvents.pointerExitHandler);
                currentPointerData.hovered.Clear();
                if (newEnterTarget == null)
                {
                    currentPointerData.pointerEnter = null;
                    return;
                }
            }

            if (currentPointerData.pointerEnter == newEnterTarget)
                return;

            GameObject commonRoot = FindCommonRoot(currentPointerData.pointerEnter, newEnterTarget);

            if (currentPointerData.pointerEnter != null)
            {
                for (Transform t = currentPointerData.pointerEnter.transform; t != null; t = t.parent)
                {
                    if (commonRoot != null && t.gameObject == commonRoot)
                        break;
                    ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerExitHandler);
                    currentPointerData.hovered.Remove(t.gameObject);
                }
            }

            currentPointerData.pointerEnter = newEnterTarget;
            for (Transform t = newEnterTarget.transform; t != null; t = t.parent)
            {
                if (commonRoot != null && t.gameObject == commonRoot)
                    break;
                ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerEnterHandler);
                currentPointerData.hovered.Add(t.gameObject);
            }
        }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        BaseInputModule _module;

        /// <summary>The module processed last frame (null when none was usable).</summary>
        public BaseInputModule currentInputModule { get { return _module; } }

        void OnEnable()
        {
            current = this;
        }

        void OnDisable()
        {
            if (_module != null)
                _module.DeactivateModule();
            _module = null;
            if (current == this)
                current = null;
        }

        static bool Usable(BaseInputModule m)
        {
            return m != null && m.IsModuleSupported() && m.ShouldActivateModule();
        }

        /// <summary>The first usable module on this object, else the first usable one elsewhere.</summary>
        BaseInputModule ChooseModule()
        {
            foreach (BaseInputModule m in GetComponents<BaseInputModule>())
                if (Usable(m))
                    return m;
            BaseInputModule.all.RemoveAll(m => m == null);
            foreach (BaseInputModule m in BaseInputModule.all)
                if (Usable(m))
                    return m;
            return null;
        }

        void Update()
        {
            if (current == null)
                current = this;
            if (current != this)
                return;

            BaseInputModule next = ChooseModule();
            if (next != _module)
            {
                if (_module != null)
                    _module.DeactivateModule();
                _module = next;
                if (_module != null)
                    _module.ActivateModule();
            }
            if (_module != null)
                _module.Process();
        }

        /// <summary>
        /// Clears raycastResults, then adds EngineHost.GazeTarget if a Unity raycaster could hit it:
        /// active in hierarchy, its Graphic (if any) enabled with raycastTarget on, and no enabled
        /// CanvasGroup on it or above it with blocksRaycasts off.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            GameObject target = EngineHost.GazeTarget;
            if (target == null || !target.activeInHierarchy)
                return;
            Graphic graphic = target.GetComponent<Graphic>();
            if (graphic != null && (!graphic.enabled || !graphic.raycastTarget))
                return;
            for (Transform t = target.transform; t != null; t = t.parent)
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                    if (group.enabled && !group.blocksRaycasts)
                        return;

            Vector2 local = EngineHost.GazeLocalPoint;
            Vector3 world = target.transform.TransformPoint(new Vector3(local.x, local.y, 0f));
            Camera cam = Camera.main;
            raycastResults.Add(new RaycastResult
            {
                gameObject = target,
                worldPosition = world,
                distance = cam != null ? Vector3.Distance(cam.transform.position, world) : 0f,
                screenPosition = eventData != null ? eventData.position : Vector2.zero,
            });
        }
    }
}
