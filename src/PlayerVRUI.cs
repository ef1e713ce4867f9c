/*
 * Drives the VR playback overlay: a controller canvas and an action canvas placed on a sphere in
 * the direction the head faces, plus an auto-play countdown when a video ends. The player
 * controller pushes state in through OnUpdate, OnPlayingBegin and OnPlayingEnd, and ChangeState
 * reacts only when the state actually changes. Reticle gaze and trigger events set the trigger
 * flag and reset the shared timer t. Update then uses t either as the idle timer that auto-hides
 * the canvases or, once the state is END, as the next-video countdown. Visibility is driven by
 * CanvasGroup alpha tweens, and raycasts are enabled only after a fade-in completes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class PlayerVRUI : PlayerUI
{
	/// <summary>
	/// Seconds the controller canvas stays up without gaze activity, counted by Update only while
	/// trigger is true.
	/// </summary>
	public float uiIdleTime = 3f;
	/// <summary>
	/// Length of the end-of-video countdown in seconds before the next video is requested
	/// automatically.
	/// </summary>
	public float nextVideoTime = 6f;
	/// <summary>
	/// Shared timer: idle seconds while playing, countdown seconds once the state is END; several
	/// handlers reset it to 0.
	/// </summary>
	private float t;
	/// <summary>
	/// When true, Update advances t toward uiIdleTime and then hides both canvases.
	/// </summary>
	private bool trigger;
	private Selectable[] childSelectables;

	public CanvasGroup controllerCanvas;
	public CanvasGroup actionCanvas;
	public Image morebutton;
	public PlayerViewModeButton buttonViewMode;
	public PlayerPlayPauseButton buttonPlayPause;
	public Button buttonNextVideo;
	public Button buttonPrevVideo;
	private GameObject imageLoading;
	public SeekBarCtrlVR seekBar;
	public Slider nextProgress;
	public Text nextInfo;
	public Button buttonNextCancel;
	public Button buttonReplay;
	public RawImage nextTitleImage;
	public Text currentTitle;
	public Text currentTime;
	public Text durationTime;
	public PlayerResSelect resolutionSelect;
	public CanvasGroup recommendVideoList;
	public GazeActionUIButton recommendVideoButton;
	public CanvasGroup recommendVideoButtonImage;

	public Sprite[] sprites;

	/// <summary>
	/// Radius at which ShowControllerUI places the controller canvas around the origin.
	/// </summary>
	private float distance = 250f;
	private enum ButtonStatus
	{
		More,
		Exit,
	}

	private bool playing;
	/// <summary>
	/// True while an auto-play countdown may advance. Gaze start on a UI element clears it and gaze
	/// exit sets it again, so looking at a control pauses the countdown without resetting t.
	/// </summary>
	private bool hasNext;
	private bool nextCanceled;
	private VideoInfo currentVideoInfo;
	private PlayerReticle reticle;
	/// <summary>
	/// Set by HomeButtonClick; once true, Update does nothing for the rest of this object's life.
	/// </summary>
	private bool intrans;
	/// <summary>
	/// Records that the head-tilt check has shown the action canvas, so it is shown or hidden once
	/// per tilt rather than every frame.
	/// </summary>
	private bool actionShow;
	private bool controlShow;
	private bool nextTriggered;

	/// <summary>
	/// Last state handled by ChangeState; comparing against it makes ChangeState act only on
	/// transitions.
	/// </summary>
	private MediaPlayerCtrl.MEDIAPLAYER_STATE currentState;
	private Vector3 tempVector;
	/// <summary>
	/// Handle to the running sphere colour tween, kept so a new tween can stop the old one first.
	/// </summary>
	private Coroutine sphereColorRoutine;
	
	void Awake()
	{
		// The cast assumes the input module's gaze pointer is a PlayerReticle. It is fetched in
		// Awake so Start can subscribe to its events.
		reticle = (PlayerReticle)VRInputModule.gazePointer;
	}
	// Use this for initialization
	void Start () {
		childSelectables = GetComponentsInChildren<Selectable>();
		reticle.globalOnGazeStart += OnGazeStart;
		reticle.globalOnGazeExit += OnGazeExit;
		reticle.globalOnGazeTrigger += OnTrigger;

		imageLoading = HUDCanvas.instance.loadingImage;

		// The recommendation list starts invisible with raycasts off, so gaze cannot hit it until
		// the button fade-in completes.
		if (recommendVideoButton)
		{
			recommendVideoList.alpha = 0f;
			recommendVideoList.blocksRaycasts = false;
			recommendVideoButton.onGazeStart += OnRecommendVideoButtonGazeStart;
			recommendVideoButton.onGazeExit += OnRecommendVideoButtonGazeExit;
		}

		PlaylistManager.instance.RegisterRecommendVideoList(recommendVideoList.GetComponent<SceneVideoList>());
	}

	void OnTrigger ()
	{
		if (gameObject.activeInHierarchy)
		{
			// A trigger while the reticle rests on any object is left to that object; only a
			// trigger on empty space toggles the overlay.
			if (VRInputModule.gazePointer != null && ((PlayerReticle)VRInputModule.gazePointer).GetCurrentGazeObject() != null)
			{
				return;
			}
			// Cleared before the toggle, so the idle timer that ShowControllerUI starts keeps running.
			trigger = false;
			// Any alpha below 1, including mid-fade, counts as hidden, so a trigger during a
			// fade-out shows the canvases again.
			if (controllerCanvas.alpha < 1)
			{
				ShowControllerUI();
				ShowActionUI(ButtonStatus.Exit);
			}
			else
			{
				HideControllerUI();
				HideActionUI();
			}
		}
		// Reached even when the object is inactive. It also clears hasNext, so tapping empty space
		// stops a running countdown until a later gaze exit sets it again.
		t = 0;

		if (hasNext)
		{
			hasNext = false;
		}
	}

	void OnGazeStart ()
	{
		// While the countdown bar is visible, gaze only pauses or resumes auto-play. Otherwise
		// gaze start stops the idle timer and gaze exit restarts it from 0.
		if (nextProgress.gameObject.activeInHierarchy)
		{
			hasNext = false;
		}
		else
		{
			trigger = false;
			t = 0;
		}
	}

	void OnGazeExit ()
	{
		if (nextProgress.gameObject.activeInHierarchy)
		{
			hasNext = true;
		}
		else
		{
			trigger = true;
			t = 0;
		}
	}

	void OnEnable()
	{
		// Each enable resets the camera's local rotation and starts with the controller hidden.
		Camera.main.transform.localRotation = Quaternion.identity;
		trigger = false;
		intrans = false;
		HideControllerUI();

		// Unity calls OnEnable before Start, so on the first enable imageLoading is still null. It
		// is fetched here and the loading image is shown until playback reports readiness.
		if (imageLoading == null)
		{
			imageLoading = HUDCanvas.instance.loadingImage;
			imageLoading.SetActive(true);
		}
	}

	void OnDisable()
	{                                       
		if (PlayerUIController.instance.leftSphereRenderer != null)
		{
			// Restores both sphere materials to the same mid grey that HideControllerUI tweens
			// toward, without tweening, since coroutines cannot run on a disabled object.
			Color toColor = new Color(0.5f, 0.5f, 0.5f, 1);
			PlayerUIController.instance.leftSphereRenderer.material.SetColor("_Color", toColor);
			PlayerUIController.instance.rightSphereRenderer.material.SetColor("_Color", toColor);
		}
		if (imageLoading != null)
		{
			imageLoading.SetActive(false);
		}
	}

	private void OnRecommendVideoButtonGazeStart ()
	{
		if (recommendVideoList)
		{
			// Raycasts are enabled only in the completion callback, so the list cannot be selected
			// while it is still fading in. On exit they are cut immediately.
			TweenCGAlpha.Tween(recommendVideoList.gameObject, 0.4f, 1f, OnRecommendVideoTweenIn);
			if (recommendVideoButtonImage)
			{
				TweenCGAlpha.Tween(recommendVideoButtonImage.gameObject, 0.2f, 0f, null);
			}
		}
	}

	private void OnRecommendVideoButtonGazeExit ()
	{
		if (recommendVideoList)
		{
			recommendVideoList.blocksRaycasts = false;
			TweenCGAlpha.Tween(recommendVideoList.gameObject, 0.4f, 0f, null);
			if (recommendVideoButtonImage)
			{
				TweenCGAlpha.Tween(recommendVideoButtonImage.gameObject, 0.2f, 1f, null);
			}
		}
	}

	private void OnRecommendVideoTweenIn ()
	{
		recommendVideoList.blocksRaycasts = true;
	}

	// Update is called once per frame
	void Update () {

		if (!gameObject.activeInHierarchy) {
			return;
		}

		if(intrans){
			return;
		}
		// Any state other than END runs the idle timer and head-tilt logic; END runs only the
		// countdown.
		if (currentState != MediaPlayerCtrl.MEDIAPLAYER_STATE.END) {

			if (trigger) {
				// With uiIdleTime 3, the canvases hide on the first frame after t passes 3 seconds
				// of accumulated frame time.
				if (t > uiIdleTime) {
					t = 0;
					HideControllerUI();
					HideActionUI();
				}
				else {
					t += Time.deltaTime;
				}
			}

			// Head pitch (Euler x) between 15 and 40 degrees shows the action canvas with the More
			// sprite. Angles outside that band hide it, but only when the controller idle timer is
			// not running.
			if (GvrViewer.Instance.HeadPose.Orientation.eulerAngles.x > 15 && GvrViewer.Instance.HeadPose.Orientation.eulerAngles.x < 40) {
				if(!actionShow){
					ShowActionUI (ButtonStatus.More);
					actionShow = true;
				}
			} else {
				if(actionShow && !trigger){
					HideActionUI();
					actionShow = false;
				}
			}

		} else {
			// After a cancel, every frame resets the countdown, label and bar, so auto-play stays
			// off until OnPlayingBegin clears nextCanceled.
			if (nextCanceled)
			{
				t = 0;
				nextTriggered = false;
				nextInfo.text = "下一个视频";
				nextProgress.value = 0f;
			}
			else if(hasNext && !nextTriggered)
			{
				// nextTriggered makes the next video be requested only once per ending. Example
				// with nextVideoTime 6 and t 2.3: the label shows ceil(3.7) = 4 and the bar shows
				// SmoothStep of 0.383, about 0.33.
				if (t > nextVideoTime) {
					t = 0;
					hasNext = false;
					PlayerUIController.instance.TryPlayNextVideo (false);
					nextTriggered = true;
				}
				else{
					nextInfo.text = Mathf.CeilToInt(nextVideoTime-t).ToString()+"秒后即将播放";
					nextProgress.value = Mathf.SmoothStep(0f, 1f, t / nextVideoTime );
					t += Time.deltaTime;
				}
			}
		}
	}

	public override void OnUpdate (float seekBarPos, MediaPlayerCtrl.MEDIAPLAYER_STATE state, bool VRModeEnabled, bool buffering)
	{
		// State handling runs first, so the loading image set by the transition can then be
		// overridden by the buffering and resolution-change checks below.
		ChangeState (state);

		if (state == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING) {
			imageLoading.SetActive(buffering);
		}
		
		if (PlayerUIController.instance.IsChangingResolution ()) {
			Debug.Log("Changing Res");
			imageLoading.SetActive(true);
		}
		
		int durationMS = PlayerUIController.instance.GetCurrentDuration ();
		if (durationMS > 0) {
			durationTime.text = MillisecondsToMSString (durationMS);
		} else {
			durationTime.text = "--:--";
		}
		// The seek bar value is a fraction of the duration. For example, 0.25 of 200000 ms gives
		// 50000 ms, shown as 00:50.
		int currentTimeMS = Mathf.CeilToInt(seekBar.seekBarValue * durationMS);
		if (durationMS > 0) {
			currentTime.text = MillisecondsToMSString (currentTimeMS);
		} else {
			currentTime.text = "00:00";
		}
	}

	/// <summary>
	/// Adds the milliseconds to a zero-tick DateTime and prints minutes and seconds only. Hours are
	/// dropped, so 3725000 ms (1 h 2 min 5 s) shows as 02:05.
	/// </summary>
	private string MillisecondsToMSString(int ms)
	{
		DateTime time = new DateTime (0);
		time = time.AddMilliseconds (ms);
		return time.ToString ("mm:ss");
	}

	/// <summary>
	/// Clears both next-video flags so a fresh ending can count down again. A null info means there
	/// is nothing to play: the playback controls are hidden and the action canvas stays up.
	/// </summary>
	public override void OnPlayingBegin(VideoInfo currentVideoInfo)
	{
		this.currentVideoInfo = currentVideoInfo;
		nextTriggered = false;
		nextCanceled = false;

		if (this.currentVideoInfo != null)
		{
			nextInfo.text = string.Empty;
			currentTitle.text = this.currentVideoInfo.title;
			buttonPlayPause.gameObject.SetActive(true);
			seekBar.gameObject.SetActive(true);
			buttonNextVideo.gameObject.SetActive (true);
			buttonPrevVideo.gameObject.SetActive (true);
			nextTitleImage.gameObject.SetActive(false);
			buttonReplay.gameObject.SetActive(false);
			buttonNextCancel.gameObject.SetActive(false);
			resolutionSelect.Init();
			resolutionSelect.gameObject.SetActive(true);
			HideControllerUI(true);
			HideActionUI(true);
		}
		else
		{
			nextInfo.text = string.Empty;
			currentTitle.text = string.Empty;
			buttonPlayPause.gameObject.SetActive(false);
			seekBar.gameObject.SetActive(false);
			buttonNextVideo.gameObject.SetActive (false);
			buttonPrevVideo.gameObject.SetActive (false);
			nextTitleImage.gameObject.SetActive(false);
			buttonReplay.gameObject.SetActive(false);
			buttonNextCancel.gameObject.SetActive(false);
			resolutionSelect.gameObject.SetActive(false);
			ShowActionUI(ButtonStatus.More);
		}
		nextProgress.gameObject.SetActive(false);
	}

	/// <summary>
	/// With a next video, the countdown UI appears and hasNext lets Update start counting once the
	/// state reaches END. Without one, only Replay and the action canvas remain.
	/// </summary>
	public override void OnPlayingEnd (VideoInfo nextVideoInfo)
	{
		if (nextVideoInfo != null)
		{
			currentTitle.text = nextVideoInfo.title;
			buttonNextVideo.gameObject.SetActive (false);
			buttonPrevVideo.gameObject.SetActive (false);
			nextProgress.gameObject.SetActive(true);
			
			// The thumbnail starts fully transparent and fades in only after the texture arrives.
			// A failed or empty response hides the image instead.
			nextTitleImage.color = new Color(1,1,1,0.0f);
			nextTitleImage.gameObject.SetActive(true);
			
			new BestHTTP.HTTPRequest(new Uri(nextVideoInfo.thumbnail_resized["url_normal"]), (request, response) =>
			                         {
				if (request.State == BestHTTP.HTTPRequestStates.Finished
				    && response.DataAsTexture2D != null)
				{
					nextTitleImage.texture = response.DataAsTexture2D;
					response.Dispose();
					TweenAlpha.Tween(nextTitleImage.gameObject, 0.3f, 1f, null);
				} else {
					nextTitleImage.gameObject.SetActive(false);
				}
			}).Send();
			
			hasNext = true;
			buttonPlayPause.gameObject.SetActive(true);
			buttonPlayPause.SetPlaySprite();
			resolutionSelect.gameObject.SetActive(false);
			buttonReplay.gameObject.SetActive(true);
			buttonNextCancel.gameObject.SetActive(true);
		}
		else
		{
			hasNext = false;
			nextProgress.gameObject.SetActive(false);
			buttonNextVideo.gameObject.SetActive (false);
			buttonPrevVideo.gameObject.SetActive (false);
			currentTitle.text = "已经都看完啦";
			buttonPlayPause.gameObject.SetActive(false);
			resolutionSelect.gameObject.SetActive(false);
			buttonNextCancel.gameObject.SetActive(false);
			buttonReplay.gameObject.SetActive(true);
			ShowActionUI(ButtonStatus.More);
		}
	}

	public override void OnResolutionChanged(int resolutionIndex)
	{
		resolutionSelect.RefreshResolutionSelect();
	}

	/// <summary>
	/// Called on every OnUpdate, but it does nothing unless the state differs from currentState,
	/// which is stored only after the branch has run.
	/// </summary>
	void ChangeState(MediaPlayerCtrl.MEDIAPLAYER_STATE state)
	{
		if (state != currentState) {
			if (state == MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY)
			{
				buttonPlayPause.gameObject.SetActive (false);
				imageLoading.SetActive(true);
				seekBar.Disable();
				buttonNextVideo.interactable = false;
				buttonPrevVideo.interactable = false;
			}
			else if(state == MediaPlayerCtrl.MEDIAPLAYER_STATE.READY)
			{
				buttonPlayPause.gameObject.SetActive (true);
				buttonPlayPause.SetPlaySprite();
				buttonNextVideo.gameObject.SetActive (true);
				buttonPrevVideo.gameObject.SetActive (true);
			}
			else if(state == MediaPlayerCtrl.MEDIAPLAYER_STATE.STOPPED)
			{
				buttonPlayPause.gameObject.SetActive (true);
				buttonPlayPause.SetPlaySprite();
				imageLoading.SetActive(false);
			}
			else if(state == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING)
			{
				buttonPlayPause.gameObject.SetActive (true);
				buttonPlayPause.SetPauseSprite();
				imageLoading.SetActive(false);
				seekBar.gameObject.SetActive(true);
				seekBar.Enable();
				buttonNextVideo.gameObject.SetActive (true);
				buttonPrevVideo.gameObject.SetActive (true);
				buttonNextVideo.interactable = PlayerUIController.instance.HasNextVideo();
				buttonPrevVideo.interactable = PlayerUIController.instance.HasPrevVideo();
			}
			else if(state == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED)
			{
				buttonPlayPause.gameObject.SetActive (true);
				buttonPlayPause.SetPlaySprite();
			}
			else if(state == MediaPlayerCtrl.MEDIAPLAYER_STATE.ERROR)
			{
				seekBar.gameObject.SetActive(false);
				buttonPlayPause.gameObject.SetActive(false);
				ShowActionUI(ButtonStatus.More);

                buttonNextVideo.gameObject.SetActive (false);
				buttonPrevVideo.gameObject.SetActive (false);
				HUDCanvas.instance.ShowHUDInfoAlways(Localization.instance.GetLocalizedString("PlayErrorText", "抱歉你的手机暂时不支持这个视频格式\n返回看看别的视频吧"));
			}
			else if (state == MediaPlayerCtrl.MEDIAPLAYER_STATE.END)
			{
				// ShowControllerUI sets trigger to true, so clearing it afterwards keeps the
				// controls from auto-hiding at the end of the video. t is reset so the countdown
				// starts from 0.
				if (controllerCanvas.alpha < 1)
				{
					ShowControllerUI();
					trigger = false;
				}
				t = 0;
				seekBar.gameObject.SetActive(false);
			}

			Debug.Log (state.ToString());

			currentState = state;
		}
	}

	private void ShowControllerUI()
	{
		// The canvas is re-aimed only when fully hidden, so a canvas mid-fade keeps its position.
		// It is placed on a horizontal circle of radius distance at the head's yaw; yaw 90 gives x
		// 250, z 0, with y unchanged.
		if (controllerCanvas.alpha == 0) {
			tempVector = controllerCanvas.transform.position;
			float angle = GvrViewer.Instance.HeadPose.Orientation.eulerAngles.y;
			reticle.SetAlpha (1);
			tempVector.x = distance * Mathf.Sin (Mathf.Deg2Rad * angle);
			tempVector.z = distance * Mathf.Cos (Mathf.Deg2Rad * angle);
			controllerCanvas.transform.position = tempVector;
			SphereTransform st = controllerCanvas.GetComponent<SphereTransform>();
			st.distance = distance;
			st.Recalculate();
		}

		TweenSphereColor(new Color(0.25f,0.25f,0.25f), 0.4f);
		controllerCanvas.gameObject.SetActive(true);
		TweenCGAlpha.Tween(controllerCanvas.gameObject, 0.4f, 1f, EnableControlChildren);
		trigger = true;
		seekBar.enabled = true;
	}

	private void HideControllerUI(bool immediate = false)
	{
		// Raycasts are cut before the fade so controls cannot be hit while fading out. With
		// immediate set, alpha jumps to 0 and no fade callback runs.
		DisableControlChildren();
		seekBar.enabled = false;
		if (immediate)
		{
			controllerCanvas.alpha = 0;
		}
		else if (controllerCanvas.alpha > 0)
		{
			TweenCGAlpha.Tween(controllerCanvas.gameObject, 0.4f, 0f, UIHided);
		}
		TweenSphereColor(new Color(0.5f,0.5f,0.5f), 0.4f);
		reticle.SetAlpha(0f);
		trigger = false;
	}

	private void ShowActionUI(ButtonStatus status = ButtonStatus.More)
	{
		// Unlike the controller canvas, this keeps the canvas's current horizontal radius. For
		// example, a canvas at x 30, z 40 has radius 50 and, at yaw 0, moves to x 0, z 50.
		if (actionCanvas.alpha == 0) {
			tempVector = actionCanvas.transform.position;
			float angle = GvrViewer.Instance.HeadPose.Orientation.eulerAngles.y;
			float distanceReal = Mathf.Sqrt (tempVector.x * tempVector.x + tempVector.z * tempVector.z);
			tempVector.x = distanceReal * Mathf.Sin (Mathf.Deg2Rad * angle);
			tempVector.z = distanceReal * Mathf.Cos (Mathf.Deg2Rad * angle);
			actionCanvas.transform.position = tempVector;
			SphereTransform st = actionCanvas.GetComponent<SphereTransform>();
			st.distance = distance;
			st.Recalculate();
		}
		TweenCGAlpha.Tween(actionCanvas.gameObject, 0.4f, 1f, EnableActionChildren);
		// The sprite name doubles as toggle state: OnMoreButtonClick checks for "more" to decide
		// between showing and hiding.
		if (status == ButtonStatus.More) {
			morebutton.sprite = GetSprite("more");
		} else {
			morebutton.sprite = GetSprite ("close2");
		}
		reticle.SetAlpha(1);
	}

	private void HideActionUI(bool immediate = false)
	{
		DisableActionChildren();
		if (immediate)
		{
			actionCanvas.alpha = 0;
		}
		else
		{
			TweenCGAlpha.Tween(actionCanvas.gameObject, 0.4f, 0f, null);
		}

		reticle.SetAlpha(0f);
	}

	private void UIHided ()
	{
		reticle.SetAlpha(0);
	}

	private void DisableControlChildren()
	{
		controllerCanvas.blocksRaycasts = false;
	}
	
	private void EnableControlChildren()
	{
		controllerCanvas.blocksRaycasts = true;
	}

	private void DisableActionChildren()
	{
		actionCanvas.blocksRaycasts = false;
	}
	
	private void EnableActionChildren()
	{
		actionCanvas.blocksRaycasts = true;
	}

	public void OnMoreButtonClick(Image sprite)
	{
		// Any sprite not named "more" hides both canvases. Showing also resets t so the idle timer
		// starts fresh.
		if (sprite.sprite.name == "more") {
			ShowControllerUI();
			ShowActionUI(ButtonStatus.Exit);
			t = 0;
		} else {
			HideControllerUI();
			HideActionUI();
		}
	}

	public void HomeButtonClick()
	{
		// Freezes Update so no idle hide or countdown runs during the scene transition.
		intrans = true;
		Manager.instance.StartSceneWithTransition(1f);
	}

	private void TweenSphereColor(Color to, float time)
	{
		// Stopping the previous routine keeps two tweens from writing the sphere colour at once.
		if (sphereColorRoutine != null)
		{
			StopCoroutine(sphereColorRoutine);
		}
		sphereColorRoutine = StartCoroutine(DoTweenSphereColor(to, time));
	}

	IEnumerator DoTweenSphereColor(Color toColor, float time)
	{
		if (PlayerUIController.instance != null)
		{
			// Starts from the left sphere's current colour and writes both spheres each frame.
			// Each step lerps from the already-moved colour, and once t reaches time the clamped
			// fraction of 1 lands exactly on toColor, which ends the loop.
			Color nowColor = PlayerUIController.instance.leftSphereRenderer.material.GetColor("_Color");
			float t = 0;

			while (nowColor != toColor)
			{
				nowColor = Color.Lerp(nowColor, toColor, t / time);
				t += Time.deltaTime;
				PlayerUIController.instance.leftSphereRenderer.material.SetColor("_Color", nowColor);
				PlayerUIController.instance.rightSphereRenderer.material.SetColor("_Color", nowColor);
				yield return new WaitForEndOfFrame();
			}
		}
		else
		{
			yield return null;
		}
	}

	public void NextButtonClick()
	{
		PlayerUIController.instance.TryPlayNextVideo (false);
	}
	
	public void PrevButtonClick()
	{
		PlayerUIController.instance.TryPlayPrevVideo (false);
	}

	public Sprite GetSprite(string name)
	{
		// Linear search that returns the first sprite with a matching name, or null if none
		// matches.
		for (int i=0,max=sprites.Length;i<max;i++)
		{
			if (sprites[i].name == name)
			{
				return sprites[i];
			}
		}
		return null;
	}

	public void ReplayClick()
	{
		PlayerUIController.instance.ReplayVideo();
	}

	public void NextCancelClick()
	{
		// Update's END branch then keeps resetting the countdown; only OnPlayingBegin clears this
		// flag.
		nextCanceled = true;
		buttonNextCancel.gameObject.SetActive(false);
	}

	public void Recenter ()
	{
		GvrViewer.Instance.Recenter();
	}

}
