// Stand-in for the Unity engine's touch and mouse input module (UnityEngine.EventSystems): a screen tap
// clicks what the host says is under the finger. The event system uses it while the gaze module is off.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class StandaloneInputModule : BaseInputModule
    {
        PointerEventData data;
        readonly List<RaycastResult> results = new List<RaycastResult>();

        public override void Process()
        {
            if (data == null)
                data = new PointerEventData(eventSystem);
            results.Clear();
            eventSystem.RaycastAll(data, results);
            data.pointerCurrentRaycast = results.Count > 0 ? results[0] : new RaycastResult();
            GameObject target = data.pointerCurrentRaycast.gameObject;
            if (Input.GetMouseButtonDown(0))
            {
                GameObject pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
                data.pointerPress = pressed != null ? pressed : ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            }
            if (Input.GetMouseButtonUp(0) && data.pointerPress != null)
            {
                GameObject pressed = data.pointerPress;
                data.pointerPress = null;
                ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerUpHandler);
                if (pressed == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
                    ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerClickHandler);
            }
        }

        public override void DeactivateModule()
        {
            data = null;
        }
    }
}
