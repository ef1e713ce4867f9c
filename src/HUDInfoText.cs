using UnityEngine;
using UnityEngine.UI;

public class HUDInfoText : MonoBehaviour {

	public Text text;					/// Text component
	public CanvasGroup canvas;			/// Canvas group component for the tween

	private bool trigger;				/// Triggers if we can decrease the timer
	private float t;					/// timer
	private float d;					/// duration

	void Awake()
	{
		canvas.alpha = 0;
	}

	/// <summary>
	/// Shows the text for the specified duration.
	/// </summary>
	/// <param name="infoText">Info text.</param>
	/// <param name="duration">Duration.</param>
	public void ShowText(string infoText, float duration)
	{
		gameObject.SetActive(true);
		text.text = infoText;
		// The countdown starts only after the fade-in completes, when OnShowFinished sets the
		// trigger.
		TweenCGAlpha.Tween (canvas.gameObject, 0.2f, 1, OnShowFinished);
		trigger = false;
		t = 0;
		d = duration;

	}

	/// <summary>
	/// Shows the text forever.
	/// </summary>
	/// <param name="infoText">Info text.</param>
	public void ShowText(string infoText)
	{
		gameObject.SetActive(true);
		text.text = infoText;
		// With no completion callback, the trigger stays false, so the text stays until HideText
		// is called.
		TweenCGAlpha.Tween (canvas.gameObject, 0.2f, 1, null);
		trigger = false;
		t = 0;
	}

	void Update()
	{
		if (trigger) {
			// Fades out once the time shown exceeds the duration, for example after 3 seconds when
			// using the default.
			if (t > d) {
				TweenCGAlpha.Tween (canvas.gameObject, 0.2f, 0, OnHideFinished);
				trigger = false;
			} else {
				t += Time.deltaTime;
			}
		}
	}
	/// <summary>
	/// Hides the text
	/// </summary>
	public void HideText()
	{
		// Tweening an inactive object could not finish, so the hide is skipped when the object is
		// already hidden.
		if (isActiveAndEnabled) {
			TweenCGAlpha.Tween (canvas.gameObject, 0.2f, 0, OnHideFinished);
		}
	}

	/// <summary>
	/// Callback that is called when the showing is finished
	/// </summary>
    void OnShowFinished()
	{
		trigger = true;
		t = 0;
	}

	/// <summary>
	/// Callback that is called when the hiding is finished
	/// </summary>
    void OnHideFinished()
	{
		trigger = false;
		t = 0;
		gameObject.SetActive (false);
	}
}
