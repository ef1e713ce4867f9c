using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fade image component
/// </summary>
[RequireComponent(typeof(Image))]
public class FadeOverlay : MonoBehaviour 
{
	/// <summary>
	/// Registers itself with Manager so it can fade scenes. This requires Manager.instance to exist
	/// before Start runs.
	/// </summary>
	void Start()
	{
		Manager.instance.overlay = this;
	}

	/// <summary>
	/// Fades in the image
	/// </summary>
	/// <param name="time">Time the fade needs to take</param>
	/// <param name="onFinished">Delegate triggers when fading is finished.</param>
	public void FadeIn(float time, UnityEngine.Events.UnityAction onFinished)
	{
		gameObject.SetActive (true);
		TweenAlpha.Tween (gameObject, time, 0, 1, TweenMain.Style.Once, TweenMain.Method.EaseOut, onFinished);
	}
	/// <summary>
	/// Fades out the alpha.
	/// </summary>
	/// <param name="time">Time the fade needs to take.</param>
	/// <param name="onFinished">Delegate that triggers when fading is finished.</param>
	public void FadeOut(float time, UnityEngine.Events.UnityAction onFinished)
	{
		gameObject.SetActive (true);
		// Leaves the object active after it becomes transparent. Deactivating it is left to
		// onFinished.
		TweenAlpha.Tween (gameObject, time, 1, 0, TweenMain.Style.Once, TweenMain.Method.EaseOut, onFinished);
	}

	void OnDestroy()
	{
		// Throws if Manager has already been destroyed, for example when the app quits.
		Manager.instance.overlay = null;
	}
}
