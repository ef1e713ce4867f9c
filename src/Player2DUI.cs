/*
 * Drives the flat/spherical player overlay. OnUpdate receives the media state, and ChangeState
 * toggles the play/pause button, spinner and seek bar only when the state differs from the last
 * one seen. Update uses one timer t for two jobs: during playback it fades the overlay out after
 * uiIdleTime seconds without input, and after END with a next video queued it fills the countdown
 * bar and then calls TryPlayNextVideo. Mouse drags rotate the main camera. Hiding makes the child
 * Selectables other than TouchBG non-interactive, and showing re-enables all of them when the
 * fade-in tween finishes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 平面/球形播放UI
/// </summary>
public class Player2DUI : PlayerUI
{
	public CanvasGroup mainCanvas;
	public PlayerViewModeButton buttonViewMode;
	public PlayerPlayPauseButton buttonPlayPause;
	public GameObject imageLoading;
	public SeekBarCtrl seekBar;

	public Slider nextProgress;
	public Text nextTitle, currentTitle;
	public Text currentTime, durationTime;

	/// <summary>
	/// Seconds since the last touch or click during playback, or elapsed countdown time after the
	/// video ends.
	/// </summary>
	private float t = 0;
	private bool playing;
	private bool hasNext;
	private VideoInfo currentVideoInfo;
	/// <summary>
	/// True while the overlay is hidden; it keeps t counting past uiIdleTime, so HideUI does not
	/// run again until the overlay has been shown.
	/// </summary>
	private bool trigger;
	private Selectable[] childSelectables;
	private bool pressing;
	private Vector3 tempEulerAngle;
	private Quaternion tempRotation;
	private MediaPlayerCtrl.MEDIAPLAYER_STATE currentState = MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY;

	public float uiIdleTime = 3f;
	public float nextVideoTime = 6f;
	/// <summary>
	/// Zero means there is no earlier drag sample, so the first pressed frame only records the
	/// position.
	/// </summary>
	private Vector3 lastPressPos = Vector3.zero;

	void Start()
	{
		// Collected once, so Selectables added later are not toggled by DisableChildren or
		// EnableChildren.
		this.childSelectables = GetComponentsInChildren<Selectable>();

	}

	void OnEnable()
	{
		this.pressing = false;
	}

	void OnDisable()
	{

	}

	void Update()
	{
		if (currentState != MediaPlayerCtrl.MEDIAPLAYER_STATE.END)
		{
			// Any touch or click restarts the idle timer, and the overlay fades back in if it is
			// not fully visible.
			if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
			{
				t = 0;
				if (this.mainCanvas.alpha < 1)
				{
					this.ShowUI();
				}
			}
			else if (t < this.uiIdleTime || trigger)
			{
				t += Time.deltaTime;
			}
			else
			{
				HideUI();
				t = 0;
				return;
			}
		}
		else if (hasNext)
		{
			// With nextVideoTime 6, at t = 3 the bar shows SmoothStep(0, 1, 0.5) = 0.5; once t
			// passes 6 the next video is requested a single time, because hasNext is cleared.
			if (t > nextVideoTime)
			{
				t = 0;
				hasNext = false;
				PlayerUIController.instance.TryPlayNextVideo(false);
			}
			else
			{
				nextProgress.value = Mathf.SmoothStep(0f, 1f, t / nextVideoTime);
				t += Time.deltaTime;
			}
		}

		if (Input.GetMouseButtonDown(0))
		{
			this.pressing = true;
		}

		if (Input.GetMouseButtonUp(0))
		{
			this.pressing = false;
			this.lastPressPos = Vector3.zero;

		}

		if (this.pressing)
		{
			if (this.lastPressPos != Vector3.zero)
			{
				this.tempEulerAngle = Camera.main.transform.localRotation.eulerAngles;
				// Pixel deltas are divided by 10 to get degrees: a 100-pixel horizontal drag turns
				// yaw by 10 degrees, and upward drag lowers the pitch angle.
				this.tempEulerAngle.y += (Input.mousePosition.x - this.lastPressPos.x) / 10f;
				this.tempEulerAngle.x -= (Input.mousePosition.y - this.lastPressPos.y) / 10f;
				this.tempRotation = Camera.main.transform.localRotation;
				this.tempRotation.eulerAngles = this.tempEulerAngle;
				Camera.main.transform.localRotation = this.tempRotation;
			}
			this.lastPressPos = Input.mousePosition;

		}
	}

	public override void OnUpdate(float seekBarPos, MediaPlayerCtrl.MEDIAPLAYER_STATE state, bool VRModeEnabled, bool buffering)
	{
		ChangeState(state);
		this.imageLoading.SetActive(buffering);
		int duration = PlayerUIController.instance.GetCurrentDuration();
		if (duration > 0)
		{
			durationTime.text = MillisecondsToMSString(duration);
		}
		else
		{
			durationTime.text = "--:--";
		}
		// seekBarValue is a fraction of the duration in milliseconds; for example, 0.5 of 120000
		// ms gives 60000, shown as 01:00.
		int currentTimeMS = Mathf.CeilToInt(seekBar.seekBarValue * duration);
		if (duration > 0)
		{
			currentTime.text = MillisecondsToMSString(currentTimeMS);
		}
		else
		{
			currentTime.text = "00:00";
		}
	}
	/// <summary>
	/// Formats through a DateTime counted from tick 0, so only minutes and seconds show; 3725000 ms
	/// (1 h 2 min 5 s) is shown as 02:05.
	/// </summary>
	private string MillisecondsToMSString(int ms)
	{
		System.DateTime date = new System.DateTime(0);
		date = date.AddMilliseconds(ms);
		return date.ToString("mm:ss");
	}
	public override void OnPlayingBegin(VideoInfo currentVideoInfo)
	{
		this.currentVideoInfo = currentVideoInfo;
		if (this.currentVideoInfo != null)
		{
			currentTitle.text = this.currentVideoInfo.title;
			this.buttonPlayPause.gameObject.SetActive(true);
			this.seekBar.gameObject.SetActive(true);
		}
		else
		{
			currentTitle.text = string.Empty;
			this.buttonPlayPause.gameObject.SetActive(false);
			this.seekBar.gameObject.SetActive(false);
		}
		nextTitle.gameObject.SetActive(false);
		nextProgress.gameObject.SetActive(false);
	}
	public override void OnPlayingEnd(VideoInfo nextVideoInfo)
	{
		if (nextVideoInfo != null)
		{
			nextTitle.text = nextVideoInfo.title;
			nextTitle.gameObject.SetActive(true);
			nextProgress.gameObject.SetActive(true);
			hasNext = true;
			buttonPlayPause.gameObject.SetActive(true);
			buttonPlayPause.SetPlaySprite();
		}
		else
		{//播放完所有视频
			nextTitle.gameObject.SetActive(true);
			hasNext = false;
			nextProgress.gameObject.SetActive(false);
			nextTitle.text = "已经都看完啦";
			buttonPlayPause.gameObject.SetActive(false);
		}
	}

	public override void OnResolutionChanged(int resolutionIndex)
	{

	}

	private void ChangeState(MediaPlayerCtrl.MEDIAPLAYER_STATE state)
	{
		if (state != currentState)
		{//状态有变化

			if (state == MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY)
			{
				this.buttonPlayPause.gameObject.SetActive(false);
				this.imageLoading.SetActive(true);
				this.seekBar.gameObject.SetActive(false);
			}
			else if (state == MediaPlayerCtrl.MEDIAPLAYER_STATE.READY)
			{
				this.imageLoading.SetActive(false);
				this.buttonPlayPause.gameObject.SetActive(true);
				this.buttonPlayPause.SetPlaySprite();
			}
			else if (state == MediaPlayerCtrl.MEDIAPLAYER_STATE.STOPPED)
			{
				this.buttonPlayPause.gameObject.SetActive(true);
				this.buttonPlayPause.SetPlaySprite();
				this.imageLoading.SetActive(false);
			}
			else if (state == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING)
			{
				this.buttonPlayPause.gameObject.SetActive(true);
				this.buttonPlayPause.SetPauseSprite();
				this.imageLoading.SetActive(false);
				this.seekBar.gameObject.SetActive(true);
			}
			else if (state == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED)
			{
				this.buttonPlayPause.gameObject.SetActive(true);
				this.buttonPlayPause.SetPlaySprite();
			}
			else if (state == MediaPlayerCtrl.MEDIAPLAYER_STATE.ERROR)
			{
				this.seekBar.gameObject.SetActive(false);
			}
			else if (state == MediaPlayerCtrl.MEDIAPLAYER_STATE.END)
			{
				// The end of playback forces the overlay visible and resets t, so the next-video
				// countdown starts from zero.
				if (this.mainCanvas.alpha < 1)
				{
					UnityEngine.UI.TweenCGAlpha.Tween(this.mainCanvas.gameObject, 0.4f, 1, EnableChildren);
					trigger = false;
				}
				t = 0;
				this.seekBar.gameObject.SetActive(false);
			}
			Debug.Log(state.ToString());
			currentState = state;
		}
	}
	private void ShowUI()
	{
		UnityEngine.UI.TweenCGAlpha.Tween(this.mainCanvas.gameObject, 0.4f, 1, EnableChildren);
		trigger = false;
	}

	private void HideUI()
	{
		DisableChildren();
		UnityEngine.UI.TweenCGAlpha.Tween(this.mainCanvas.gameObject, 0.4f, 0, null);
		trigger = true;
	}

	private void DisableChildren()
	{
		for (int i = 0; i < childSelectables.Length; i++)
		{
			// TouchBG is skipped and keeps its interactable state.
			if (childSelectables[i].gameObject.name != "TouchBG")
			{
				childSelectables[i].interactable = false;
			}

		}
	}
	private void EnableChildren()
	{
		for (int i = 0; i < childSelectables.Length; i++)
		{

			childSelectables[i].interactable = true;

		}
	}
}
