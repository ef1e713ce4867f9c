/*
 * Runs 360-degree video playback: it picks a stream from a video's media list, loads it into the
 * media player, and sets the sphere materials for mono or stereo layout. Update polls the player
 * every frame, sends analytics at progress checkpoints, and passes progress, state and a buffering
 * flag to each active PlayerUI. After a resolution switch, StateUpdate seeks back to the saved
 * position once playback resumes, then turns texture updates back on when buffering covers that
 * point. Next, previous and replay all go through TryPlay, which stops and unloads the current
 * video first. The VR mode is copied from GvrViewer each frame and decides which PlayerUI objects
 * are shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using DG.Tweening;

public class PlayerUIController : MonoBehaviour {
    public const int errorPlayer = 10000;
    public const int errorLoad = 10001;
    public const int errorNotSupported = 10099;

    public PlayerPlayPauseButton buttonPlayPause;
    public Slider progress;
    public GameObject imageLoading;
    public MediaPlayerCtrl playerCtrl;
    PlayerReticleGaze reticleGaze;
    PlayerReticle reticle;

    public CanvasGroup playerControllerCanvas;
    public PlayerUI[] playerUI;
    public Transform headTransform;
    public Texture2D defaultVideoTexture;

    public MeshFilter leftSphere;
    public MeshFilter rightSphere;
    public MeshRenderer leftSphereRenderer, rightSphereRenderer;
    public Material leftMaterial_TopBottom;
    public Material rightMaterial_TopBottom;
    public Material leftMaterial_LeftRight;
    public Material rightMaterial_LeftRight;
    public Material normalMaterial;

	/// <summary>
	/// Holds eight flags against seven checkpoint values: Update uses indexes 0 to 6, and the last
	/// flag is kept for the 100% event sent in OnPlayerPlayEnd.
	/// </summary>
	bool[] progressPoints = new bool[]{ false, false, false, false, false, false, false, false };
	/// <summary>
	/// Checkpoints in percent. Update matches them only against the floored 5% step of the current
	/// progress.
	/// </summary>
	int[] progressPointsValue = new int[]{ 0, 5, 10, 20, 50, 90, 95 };

    bool controlDisappeared = false;
    bool shouldShowControl = false;
	/// <summary>
	/// Holds the last VR mode seen, so Update can detect a change.
	/// </summary>
	bool VRModeEnabled = true;
    /// <summary>
    /// An index into currentVideoInfo.media; -1 means nothing is chosen and -2 means a local file
    /// is playing.
    /// </summary>
    int selectedResolution = -1;
    int defaultVideoResolution;
    int highestResolution;
    MediaPlayerCtrl.MEDIAPLAYER_STATE state = MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY;
    /// <summary>
    /// Set while a resolution switch or reseek is in progress; StateUpdate clears it and turns
    /// texture updates back on.
    /// </summary>
    bool changingRes = false;
    VideoInfo currentVideoInfo;
    VideoInfo nextVideoInfo;
    VideoInfo prevVideoInfo;
    float lastChangeVideoTime = 0;
    float lastToggleViewModeTime = 0;

    int mainCullingMask;

    /// <summary>
    /// The playback position saved before a resolution switch; 0 means no reseek is pending.
    /// </summary>
    int reseekPos = 0;
    int lastSelectedResolution;

    public static PlayerUIController instance = null;

	// Use this for initialization
	void Awake () {
        instance = this;

        highestResolution = Manager.NativeGetHighestResolution();
        if (leftSphereRenderer == null || rightSphereRenderer == null) {
            leftSphereRenderer = leftSphere.GetComponent<MeshRenderer>();
            rightSphereRenderer = rightSphere.GetComponent<MeshRenderer>();
        }
	}

    void Start() {
        playerCtrl.OnVideoFirstFrameReady = OnPlayerFirstFrameReady;
        playerCtrl.OnEnd = OnPlayerPlayEnd;
        playerCtrl.OnReady = OnPlayerReady;
        playerCtrl.OnVideoError = this.OnPlayerError;
        // Stored inverted, so the first Update sees a difference and calls OnVRModeChanged to set
        // the starting UI visibility.
        VRModeEnabled = !GvrViewer.Instance.VRModeEnabled;
        // Saved so that ToggleViewModeDelay can restore it when leaving VR mode.
        mainCullingMask = Camera.main.cullingMask;
        reticle = HUDCanvas.instance.reticle;
        reticleGaze = HUDCanvas.instance.reticleGaze;
        imageLoading = HUDCanvas.instance.loadingImage;
    }

    void OnPlayerError(MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCode, 
        MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCodeExtra) {
    }
	
	// Update is called once per frame
	void Update () {
        if (GvrViewer.Instance.VRModeEnabled != VRModeEnabled) {
            VRModeEnabled = GvrViewer.Instance.VRModeEnabled;
            OnVRModeChanged();
        }

        bool controlActive = GvrViewer.Instance.VRModeEnabled;

        float progressValue = playerCtrl.GetSeekBarValue();
        MediaPlayerCtrl.MEDIAPLAYER_STATE currentState = playerCtrl.GetCurrentState();
        int bufferPercentage = playerCtrl.GetCurrentSeekPercent();
        // Local files count as fully buffered, so the buffering flag sent to PlayerUI stays false.
        if (playerCtrl.m_strFileName.StartsWith("file://")) {
            bufferPercentage = 100;
        }

        if (currentState == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING) {
			bool progressChanged = false;

			// Example: progressValue 0.23 gives pv 4.6 and pi 4, so 4*5 = 20 matches entry 3. Each
			// checkpoint fires once per video, and the loop stops at the first match that has not
			// fired yet.
			float pv = progressValue*100 / 5;
			int pi = Mathf.FloorToInt (pv);
			if ((pv - pi) >= 0 && pi >= 0) {
				for (int i = 0; i < progressPointsValue.Length; i++) {
					if (pi * 5 == progressPointsValue [i] && !progressPoints [i]) {
						progressPoints [i] = true;
						progressChanged = true;
						break;
					}
				}
				if (progressChanged) {
					MixpanelHelper.TrackEvent ("观看视频", new object[]{ "检查点百分比",(pi*5).ToString() + "%", "视频名称", currentVideoInfo.title, "是否VR模式", VRModeEnabled, "视频id", currentVideoInfo.uid });
				}
			}

        }

        StateUpdate(currentState);

        for (int i = 0; i < playerUI.Length; i++) {
            if (playerUI[i] != null && playerUI[i].gameObject.activeInHierarchy) {
                // The last argument is true while buffering lags playback. For example, 30%
                // buffered at progress 0.4 gives 30 < 40.
                playerUI[i].OnUpdate(progressValue, currentState, controlActive, bufferPercentage < progressValue * 100f);
            }
        }
    }

    void OnEnable() {
    
    }

    public bool IsChangingResolution() {
        return changingRes;
    }

    void LateUpdate() {
    
    }

    /// <summary>
    /// Works in two stages. On the change to PLAYING with a pending reseekPos, it seeks and sets
    /// changingRes. On later frames, it ends the switch.
    /// </summary>
    void StateUpdate(MediaPlayerCtrl.MEDIAPLAYER_STATE newState) {
        // Ends the switch once playback has begun and the buffered percent reaches the position.
        // For example, seek bar 0.4 needs a buffer of at least 40.
        if (changingRes && playerCtrl.GetSeekBarValue() > 0f && playerCtrl.GetCurrentSeekPercent() >= playerCtrl.GetSeekBarValue() * 100f) {
            playerCtrl.m_bPauseUpdateTexture = false;
            changingRes = false;
            Debug.Log("PauseUpdate = false");
        }

        if (newState != state) {
            if (newState == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING) {
                if (reseekPos > 0) {
                    playerCtrl.SeekTo(reseekPos);
                    Debug.Log("Reseek to: " + reseekPos.ToString());
                    changingRes = true;
                    reseekPos = 0;
                }
            }
            state = newState;
        }
    }

    /// <summary>
    /// Sorts media in ascending order of resolution.
    /// </summary>
    int SortResolutionList(VideoUrl a, VideoUrl b) {
        return a.resolution.CompareTo(b.resolution);
    }

    public void PlayVideo(VideoInfo videoInfo) {
        TryPlay(videoInfo);
    }

    /// <summary>
    /// Does nothing for null input. Otherwise it stops the current video, picks a stream, loads it
    /// with autoplay, resets the checkpoints, sets the materials, caches the next and previous
    /// videos and notifies each PlayerUI.
    /// </summary>
    void TryPlay(VideoInfo videoInfo) {
        if (videoInfo != null) {
            StopPlaying();
            string url = string.Empty;
            currentVideoInfo = videoInfo;
            selectedResolution = -1;

            // Returns after StopPlaying, so the player is left unloaded and currentVideoInfo is
            // null.
            if (videoInfo.media == null) {
                Debug.Log("VideoInfo.media is null");
                return;
            }

            HUDCanvas.instance.HideHUDInfo();
            // For a downloaded video it adds one "local" entry to the video's own media list. The
            // hasLocal check stops a second entry on replay.
            if (DownloadManager.instance.GetVideoStatus(videoInfo) == DownloadStatus.Downloaded) {
                string localPath = DownloadManager.instance.GetVideoDownloadedPath(videoInfo);

                if (!string.IsNullOrEmpty(localPath)) {
                    bool hasLocal = false;
                    for (int i = 0; i < videoInfo.media.Count; i++) {
                        if (videoInfo.media[i].name == "local") {
                            hasLocal = true;
                        }
                    }

                    if (!hasLocal) {
                        VideoUrl videoUrl = new VideoUrl();
                        videoUrl.name = "local";
                        videoUrl.url = localPath;
                        videoInfo.media.Add(videoUrl);
                    }
                }
            }

            PlaylistManager.instance.UpdatePlaylistManager(videoInfo);

            // An ascending order lets the backward search below choose the highest resolution
            // under the default.
            videoInfo.media.Sort(SortResolutionList);

            defaultVideoResolution = Manager.NativeGetDefaultResolution();
            // Keeps the last index that matches the default resolution. A "local" entry takes
            // precedence and stops the loop.
            for (int i = 0; i < videoInfo.media.Count; i++) {
                if (videoInfo.media[i].resolution == defaultVideoResolution) {
                    selectedResolution = i;
                }

                if (videoInfo.media[i].name == "local") {
                    selectedResolution = -2;
                    url = videoInfo.media[i].url;
                    break;
                }

            }

            // Example: default 1080 with media [480, 720, 1440] finds no exact match. The scan
            // from the end skips 1440 and picks 720 at index 1.
            if (selectedResolution == -1) {
                for (int i = videoInfo.media.Count - 1; i >= 0; i--) {
                    if (videoInfo.media[i].resolution < defaultVideoResolution) {
                        selectedResolution = i;
                        break;
                    }
                }
            }

            if (selectedResolution >= 0) {
                url = videoInfo.media[selectedResolution].url;
                Debug.Log("selected resolution: " + videoInfo.media[selectedResolution].resolution.ToString());
            } else if (selectedResolution == -2) {
                Debug.Log("selected resolution: local");
            } else {
                // If every entry is above the default and none matches, nothing is loaded.
                Debug.Log("selected resolution not correct");
                return;
            }
            GvrViewer.Instance.Recenter();
            changingRes = false;
            playerCtrl.m_bPauseUpdateTexture = false;
            reseekPos = 0;

            url = url.Replace("\\", string.Empty);
            if (!url.Contains("://")) {
                url = "file://" + url;
            }

            playerCtrl.Load(url);
            playerCtrl.m_bAutoPlay = true;

            // Resets all eight checkpoint flags, including the 100% flag, for the new video.
            for (int i = 0; i < progressPoints.Length; i++) {
				progressPoints [i] = false;
			}

            if (leftSphereRenderer == null || rightSphereRenderer == null) {
                leftSphereRenderer = leftSphere.GetComponent<MeshRenderer>();
                rightSphereRenderer = rightSphere.GetComponent<MeshRenderer>();
            }

            // Any stereo_type other than "left_right" gets the top-bottom materials.
            if (videoInfo.is_stereo) {
                if (videoInfo.stereo_type == "left_right") {
                    leftSphereRenderer.sharedMaterial = leftMaterial_LeftRight;
                    rightSphereRenderer.sharedMaterial = rightMaterial_LeftRight;
                } else {
                    leftSphereRenderer.sharedMaterial = leftMaterial_TopBottom;
                    rightSphereRenderer.sharedMaterial = rightMaterial_TopBottom;
                }
            } else {
                leftSphereRenderer.sharedMaterial = normalMaterial;
                rightSphereRenderer.sharedMaterial = normalMaterial;
            }

            // The results arrive through callbacks. nextVideoInfo is used later by OnPlayerPlayEnd
            // and PlayPauseButtonClick.
            PlaylistManager.instance.GetNextVideo(currentVideoInfo, (VideoInfo video) => {
                nextVideoInfo = video;
            });

            PlaylistManager.instance.GetPrevVideo(currentVideoInfo, (VideoInfo video) => {
                prevVideoInfo = video;
            });

            for (int i = 0; i < playerUI.Length; i++) {
                if (playerUI[i] != null) {
                    playerUI[i].OnPlayingBegin(videoInfo);
                    playerUI[i].OnResolutionChanged(GetCurrentResolutionIndex());
                }
            }

        }
    }

	void OnPlayerFirstFrameReady() {
        imageLoading.SetActive(false);
	}

    /// <summary>
    /// Shows each PlayerUI only if it is flagged for the current mode, and shows the reticle only
    /// in VR.
    /// </summary>
    void OnVRModeChanged() {
        for (int i = 0; i < playerUI.Length; i++) {
            playerUI[i].gameObject.SetActive(
                (playerUI[i].ActiveIn2DMode && !VRModeEnabled) ||
                (playerUI[i].ActiveInVRMode && VRModeEnabled)
            );
        }
        reticle.gameObject.SetActive(VRModeEnabled);
    }

    void OnPlayerReady() {
    
    }

    /// <summary>
    /// Exceptions from the UI, analytics or Manager are caught and logged, not passed into the
    /// player callback.
    /// </summary>
    void OnPlayerPlayEnd() {
        try {
            for (int i = 0; i < playerUI.Length; i++) {
                if (playerUI[i] != null) {
                    playerUI[i].OnPlayingEnd(nextVideoInfo);
                }
            }

            // The 100% and watched-to-end events fire once per video, using the last checkpoint
            // flag.
            if (!this.progressPoints[this.progressPoints.Length - 1]) {
                this.progressPoints[this.progressPoints.Length - 1] = true;
                MixpanelHelper.TrackEvent("观看视频", new object[] { "检查点百分比", "100%", "视频名称", this.currentVideoInfo.title, "是否VR模式", VRModeEnabled, "视频id", this.currentVideoInfo.uid });
                MixpanelHelper.TrackEvent("看完视频", new object[] { "视频id", this.currentVideoInfo.uid, "视频名称", this.currentVideoInfo.title });
            }

            Manager.instance.OnPlayerPlayingEnd();
        } catch (Exception ex) {
            Debug.Log(ex.Message);
            Debug.Log(ex.StackTrace);
        }
    }

    VideoInfo GetNextVideoInfo() {
        return Manager.instance.GetNextVideo();
    }

    VideoInfo GetPrevVideoInfo() {
        return Manager.instance.GetPrevVideo();
    }

    public bool HasNextVideo() {
        return PlaylistManager.instance.HasNextVideo();
    }

    public bool HasPrevVideo() {
        return PlaylistManager.instance.HasPrevVideo();
    }

    public void TryPlayNextVideo(bool user = false) {
        // Ignores calls within 0.2 s of real time of the last change. The timestamp is updated
        // even when the callback finds no video.
        if (Time.realtimeSinceStartup - lastChangeVideoTime < 0.2f) {
            return;
        }

        PlaylistManager.instance.GetNextVideo(currentVideoInfo, (VideoInfo video) => {
            if (video != null) {
                TryPlay(video);
            }
        });

        lastChangeVideoTime = Time.realtimeSinceStartup;
    }

    public void TryPlayPrevVideo(bool user = false) {
        if (Time.realtimeSinceStartup - lastChangeVideoTime < 0.2f) {
            return;
        }

        PlaylistManager.instance.GetPrevVideo(currentVideoInfo, (VideoInfo video) => {
            if (video != null) {
                TryPlay(video);
            }
        });

        lastChangeVideoTime = Time.realtimeSinceStartup;
    }

    public void ReplayVideo() {
        TryPlay(currentVideoInfo);
    }

    public int GetCurrentDuration() {
        return playerCtrl.GetDuration();
    }

    /// <summary>
    /// Mode 0 toggles, 1 forces 2D and 2 forces VR. Any other value changes nothing but still
    /// starts the coroutine and sets the debounce timestamp.
    /// </summary>
    public void ToggleViewMode(int mode = 0) {
        if (Time.realtimeSinceStartup - lastToggleViewModeTime < 0.2f) {
            return;
        }
        if (mode == 0) {
            GvrViewer.Instance.VRModeEnabled = !GvrViewer.Instance.VRModeEnabled;
        } else if (mode == 1) {
            GvrViewer.Instance.VRModeEnabled = false;
        } else if (mode == 2) {
            GvrViewer.Instance.VRModeEnabled = true;
        }

        StartCoroutine(ToggleViewModeDelay());
        lastToggleViewModeTime = Time.realtimeSinceStartup;
    }

    IEnumerator ToggleViewModeDelay() {
        // Waits until the end of the frame, then applies the culling mask: 0 in VR, so the main
        // camera draws nothing, or the saved mask in 2D.
        yield return new WaitForEndOfFrame();
        if (!GvrViewer.Instance.VRModeEnabled) {
            Camera.main.cullingMask = mainCullingMask;
        } else {
            Camera.main.cullingMask = 0;
        }
    }


    public void PlayPauseButtonClick() {
        MediaPlayerCtrl.MEDIAPLAYER_STATE state = instance.playerCtrl.GetCurrentState();
        Debug.Log(state.ToString());
        if (state == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING) {
            playerCtrl.Pause();
        } else if (state == MediaPlayerCtrl.MEDIAPLAYER_STATE.STOPPED ||
            state == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED || state == MediaPlayerCtrl.MEDIAPLAYER_STATE.READY) {
            playerCtrl.Play();
        } else if (state == MediaPlayerCtrl.MEDIAPLAYER_STATE.END) {
            if (nextVideoInfo != null) {
                TryPlayNextVideo(true);
            }
        }
    }

    public VideoInfo GetCurrentVideoInfo() {
        return currentVideoInfo;
    }

    /// <summary>
    /// Unloads the player, clears currentVideoInfo, puts the default texture back on every target
    /// renderer and forces a garbage collection.
    /// </summary>
    public void StopPlaying() {
        playerCtrl.Stop();
        playerCtrl.UnLoad();
        currentVideoInfo = null;
        for (int i = 0; i < instance.playerCtrl.m_TargetMaterial.Length; i++) {
            instance.playerCtrl.m_TargetMaterial[i].GetComponent<Renderer>().material.mainTexture = defaultVideoTexture;
        }
        System.GC.Collect();
    }

    public void ChangeVideoResolution(int resolution) {
        // Passing the current index, or any index while a local file plays (-2), does nothing
        // unless the index differs.
        if (resolution == selectedResolution) {
            return;
        }

        if (resolution >= 0 && resolution < currentVideoInfo.media.Count) {
            // A local entry can't be picked as a resolution.
            if (currentVideoInfo.media[resolution].name == "local") {
                return;
            }
            Debug.Log("current reseekPos: " + reseekPos.ToString());
            string url = string.Empty;
            lastSelectedResolution = selectedResolution;

            // Resolutions above the device's highest are rejected without any change.
            if (currentVideoInfo.media[resolution].resolution <= highestResolution) {
                url = currentVideoInfo.media[resolution].url;
                selectedResolution = resolution;
            } else {
                return;
            }
            changingRes = true;

            // An empty URL falls back to the URL of the previous selection.
            if (url == string.Empty) {
                url = currentVideoInfo.media[lastSelectedResolution].url;
            }

            // Saves the position for StateUpdate to reseek to, and pauses texture updates until
            // buffering reaches that point.
            reseekPos = playerCtrl.GetSeekPosition();
            playerCtrl.m_bPauseUpdateTexture = true;
            Debug.Log("PauseUpdate = true");
            playerCtrl.Stop();
            playerCtrl.Load(url);
            playerCtrl.m_bAutoPlay = true;
            int index = GetCurrentResolutionIndex();
            for (int i = 0; i < playerUI.Length; i++) {
                playerUI[i].OnResolutionChanged(index);
            }
        }
    }
    public int GetCurrentResolutionIndex() {
        return selectedResolution;
    }

    public int GetHighestResolution() {
        return highestResolution;
    }

    /// <summary>
    /// Returns the live media list, which TryPlay sorted and may have given a local entry; null
    /// after StopPlaying.
    /// </summary>
    public List<VideoUrl> GetResolutionList() {
        if (currentVideoInfo != null) {
            return currentVideoInfo.media;
        }

        return null;
    }
}
