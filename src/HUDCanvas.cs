/*
 * Turns the HUD to follow the main camera and shows a loading image while any registered object is
 * loading. Objects join and leave a duplicate-free loading list, and the image is visible whenever
 * that list is non-empty. Text calls are passed on to HUDInfoText.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDCanvas : MonoBehaviour {

	public static HUDCanvas instance;

	public PlayerReticle reticle;
	public PlayerReticleGaze reticleGaze;
	public GameObject loadingImage;
	public HUDInfoText infoText;

	private List<Object> loadingObjects = new List<Object>();
	private Quaternion r;
	private Transform parentTrans;
	private bool gvrPresent = true;

	void Awake()
	{
		instance = this;
		parentTrans = transform.parent;
	}

	public void ShowHUDInfo(string text, float duration = 3.0f)
	{
		infoText.ShowText (text, duration);
	}

	public void ShowHUDInfoAlways(string text)
	{
		infoText.ShowText (text);
	}

	public void HideHUDInfo()
	{
		infoText.HideText ();
	}

	/// <summary>
	/// Registering the same object twice adds it once, so a single SetLoadingFinish clears it.
	/// </summary>
	public void SetLoadingStart(Object obj)
	{
		if (!loadingObjects.Contains (obj)) {
			loadingObjects.Add (obj);
		}
		CheckLoading ();
	}

	public void SetLoadingFinish(Object obj)
	{
		if (loadingObjects.Contains (obj)) {
			loadingObjects.Remove(obj);
		}
		CheckLoading ();
	}

	void CheckLoading()
	{
		loadingImage.SetActive(loadingObjects.Count > 0);
	}

	void Update () {
		// Rotates the parent rather than this canvas, copying the main camera's rotation each
		// frame.
		if(transform.parent != null)
			transform.parent.rotation = Camera.main.transform.rotation;
	}
}
