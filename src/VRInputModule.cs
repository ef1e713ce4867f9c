using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// Gaze input: the object at the centre of the view is the pointer target, and a screen tap is
/// the trigger. Gaze changes are passed on to gazePointer.
/// </summary>
public class VRInputModule : BaseInputModule {
	public static VRInputModule instance;
	public static IGvrGazePointer gazePointer;

	private PointerEventData pointerData;
	private List<RaycastResult> raycastResults = new List<RaycastResult>();

	void Awake() {
		instance = this;
	}

	public override void Process() {
		if (pointerData == null) {
			pointerData = new PointerEventData(eventSystem);
		}
		// A handler may deactivate this module and drop pointerData, so this frame keeps its own.
		PointerEventData data = pointerData;
		GameObject previous = data.pointerEnter;

		raycastResults.Clear();
		eventSystem.RaycastAll(data, raycastResults);
		data.pointerCurrentRaycast = raycastResults.Count > 0 ? raycastResults[0] : new RaycastResult();
		GameObject target = data.pointerCurrentRaycast.gameObject;
		Vector3 hit = data.pointerCurrentRaycast.worldPosition;

		HandlePointerExitAndEnter(data, target);

		if (gazePointer != null) {
			bool interactive = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target) != null;
			if (target != previous) {
				if (previous != null) {
					gazePointer.OnGazeExit(Camera.main, previous);
				}
				if (target != null) {
					gazePointer.OnGazeStart(Camera.main, target, hit, interactive);
				}
			}
			else if (target != null) {
				gazePointer.OnGazeStay(Camera.main, target, hit, interactive);
			}
		}

		if (Input.GetMouseButtonDown(0)) {
			if (gazePointer != null) {
				gazePointer.OnGazeTriggerStart(Camera.main);
			}
			data.pressPosition = data.position;
			data.pointerPressRaycast = data.pointerCurrentRaycast;
			data.rawPointerPress = target;
			data.eligibleForClick = true;
			GameObject pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
			data.pointerPress = pressed != null ? pressed : ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
		}

		if (Input.GetMouseButtonUp(0)) {
			ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
			GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
			if (data.eligibleForClick && data.pointerPress != null && data.pointerPress == clickHandler) {
				ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
			}
			data.pointerPress = null;
			data.rawPointerPress = null;
			data.eligibleForClick = false;
			if (gazePointer != null) {
				gazePointer.OnGazeTriggerEnd(Camera.main);
			}
		}
	}

	/// <summary>
	/// Ends the current gaze, so nothing stays entered while the module is off.
	/// </summary>
	public override void DeactivateModule() {
		base.DeactivateModule();
		if (pointerData == null) {
			return;
		}
		if (gazePointer != null && pointerData.pointerEnter != null) {
			gazePointer.OnGazeExit(Camera.main, pointerData.pointerEnter);
		}
		HandlePointerExitAndEnter(pointerData, null);
		pointerData = null;
	}
}
