/*
 * Turns a mouse press and release, made while the sibling gaze button is looked at, into a swipe
 * vector sent through onSwipe.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(GazeActionUIButton))]
public class ControllerResponder : MonoBehaviour {

	public UnityAction<Vector2> onSwipe;
	public UnityAction onBackButton;
	public UnityAction<int> onButton;

	private GazeActionUIButton ga;
	private bool gazed;

	public static float swipeThreshold = 0;

	private Vector2 touchPos = Vector2.zero;
	private Vector2 tempTouchPos = Vector2.zero;

	void Awake() {
		
	}

	void Start() {
		ga = GetComponent<GazeActionUIButton>();

		ga.onGazeStart += OnGazeStart;
		ga.onGazeExit += OnGazeExit;

		ga.triggerTime = 0;
		ga.hideGaze = true;
	}

	void OnGazeStart() {
		gazed = true;
	}

	void OnGazeExit() {
		gazed = false;
	}

	void Update() {
		if (!gazed) return;
		if (Input.GetMouseButtonDown(0)) {
			touchPos = Input.mousePosition;
		}
		if (Input.GetMouseButtonUp(0)) {
			tempTouchPos = Input.mousePosition;
			Vector2 delta = tempTouchPos - touchPos;
			// With the default threshold of zero, any movement fires: a press at (100, 200) and a
			// release at (160, 200) send (60, 0), while a release at the press point sends
			// nothing.
			if (delta.magnitude > swipeThreshold && onSwipe != null) {
				onSwipe(delta);
			}
		}
	}
}
