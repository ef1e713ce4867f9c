using UnityEngine;
using BestHTTP;

/// <summary>
/// The app's singleton, kept across scene loads: the API server address, the scene transitions
/// between the menu and the player, and the phone's native calls.
/// </summary>
public class Manager : MonoBehaviour {
	public static Manager instance;

	public string infoServerUrl;
	/// <summary>
	/// The player's root, inactive until a video plays.
	/// </summary>
	public GameObject player;

	public FadeOverlay overlay { get; set; }

	void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public string GetAPIUrl(string path) {
		return infoServerUrl + path;
	}

	/// <summary>
	/// True when the request finished with a 2xx response; anything else is logged.
	/// </summary>
	public bool HTTPCheck(HTTPRequest req, HTTPResponse res) {
		if (req.State == HTTPRequestStates.Finished && res != null && res.StatusCode >= 200 && res.StatusCode < 300) {
			return true;
		}
		Debug.LogWarning("Request failed: " + req.State.ToString() + (res != null ? " " + res.StatusCode.ToString() : ""));
		return false;
	}

	public void StartPlayerWithTransition(VideoInfo info, float time) {
		Fade(time, () => {
			SceneUIController.instance.DisableSceneUI();
			player.SetActive(true);
			PlayerUIController.instance.PlayVideo(info);
		});
	}

	public void StartSceneWithTransition(float time) {
		Fade(time, () => {
			PlayerUIController.instance.StopPlaying();
			player.SetActive(false);
			SceneUIController.instance.EnableSceneUI();
		});
	}

	/// <summary>
	/// Fades in, switches while the screen is covered, then fades out and hides the overlay.
	/// </summary>
	void Fade(float time, UnityEngine.Events.UnityAction change) {
		if (overlay == null) {
			change();
			return;
		}
		overlay.FadeIn(time, () => {
			change();
			overlay.FadeOut(time, () => overlay.gameObject.SetActive(false));
		});
	}

	public void OnPlayerPlayingEnd() {
	}

	public VideoInfo GetNextVideo() {
		VideoInfo next = null;
		PlaylistManager.instance.GetNextVideo(PlayerUIController.instance.GetCurrentVideoInfo(), (VideoInfo video) => {
			next = video;
		});
		return next;
	}

	public VideoInfo GetPrevVideo() {
		VideoInfo prev = null;
		PlaylistManager.instance.GetPrevVideo(PlayerUIController.instance.GetCurrentVideoInfo(), (VideoInfo video) => {
			prev = video;
		});
		return prev;
	}

	public static bool NativeCheckAppInstalled(string schema) {
		return Device.InstalledSchemas.Contains(schema);
	}

	public static void NativeOpenApp(string schema) {
		Device.OpenApp(schema);
	}

	public static int NativeGetHighestResolution() {
		return Device.HighestResolution;
	}

	public static int NativeGetDefaultResolution() {
		return Device.DefaultResolution;
	}
}
