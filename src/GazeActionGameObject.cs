using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/// <summary>
/// Gaze action game object.
/// Default action for gazable game objects
/// </summary>
public class GazeActionGameObject : GazeActionUI
{
	/// <summary>
	/// Unity event that is called when the trigger is fired
	/// </summary>
	public UnityEvent onTrigger;						
														
	/// <summary>
	/// Unity event called when we start to hover
	/// </summary>
	public UnityEvent onHover;
	/// <summary>
	/// Unity event called when we stop hovering
	/// </summary>
	public UnityEvent onExit;						
													
	/// <summary>
	/// True if the trigger interaction is applicable.
	/// </summary>
	public bool interactable = true;

	/// <summary>
	/// Action for on gesture trigger.
	/// </summary>
	public override void Action ()
	{
		// The base action always runs. Only onTrigger is gated by interactable.
		base.Action ();
		if (interactable) {
			onTrigger.Invoke();
		}
	}

	/// <summary>
	/// Action for when we gaze at this object.
	/// </summary>
	public override void OnGazeStart ()
	{
		// While not interactable, hover and exit events are both skipped, so hover feedback stays
		// balanced.
		if (interactable) {
			onHover.Invoke();					
		}						
	}
	/// <summary>
	/// Action for when we stop gazing at this object.
	/// </summary>
	public override void OnGazeExit ()
	{
		if (interactable) {
			onExit.Invoke();					
		}						
	}

	/// <summary>
	/// Determines whether is is possible to interact with this instance.
	/// </summary>
	/// <returns><c>true</c> if is enabled; otherwise, <c>false</c>.</returns>
	public override bool isEnabled ()
	{
		return interactable;
	}

	/// <summary>
	/// Action for on pointer click.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	private void OnPointerClick (PointerEventData eventData)
	{
		// Ends the reticle gaze before acting so a mouse or touch click does not also start a gaze
		// trigger.
		if (isEnabled ()) {
			((PlayerReticle)VRInputModule.gazePointer).gaze.OnGazeLeave();
			Action ();
		}
	}
}
