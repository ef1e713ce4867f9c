using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Gaze action UI button.
/// </summary>
[RequireComponent(typeof(Button))]
public class GazeActionUIButton : GazeActionUI
{
	private Button button; 			/// Cached button instance

	public UnityAction onGazeStart; /// When we start gazing at the button
	public UnityAction onGazeExit;	/// When we stop gazing at the button

	void Awake()
	{
		button = GetComponent<Button> ();
	}
	/// <summary>
	/// When the action is triggered, noticed bug when fast gazing, triggers twice
	/// </summary>
	public override void Action ()
	{
		// clicked is presumably set elsewhere by a direct click. A gaze trigger that follows it is
		// swallowed once, and the flag is then reset.
		if (!clicked) {
			button.onClick.Invoke ();
		}
		// this is done to prevent objects below the 3d object getting this call too and triggering twice.
		clicked = false;
	}
	/// <summary>
	/// When we gaze start gazing
	/// </summary>
	public override void OnGazeStart ()
	{
		// Plain delegates, not serialized events: listeners must be attached in code.
		if (onGazeStart != null) {
			onGazeStart.Invoke ();
		}
	}
	/// <summary>
	/// When we stop gazing at this object
	/// </summary>
	public override void OnGazeExit ()
	{
		if (onGazeExit != null) {
			onGazeExit.Invoke ();
		}
	}
	/// <summary>
	/// Determines whether is is possible to interact with this instance.
	/// </summary>
	/// <returns><c>true</c> if is enabled; otherwise, <c>false</c>.</returns>
	public override bool isEnabled ()
	{
		// checks if the button is disabled or not
		return button.interactable;
	}
}
