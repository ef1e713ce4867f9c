/*
 * Drives the download control on a video tile. It gets the tile's video from the parent
 * SceneVideoItemBase, asks DownloadManager for that video's status and shows the matching panel
 * and button sprite. While a download waits or runs, it follows the manager's progress delegate.
 * Every user action calls OnInit again, so the status is always reread from DownloadManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class DownloadItemUI : MonoBehaviour {
	public Image downloadButton;
	public CanvasGroup resolutionSelectPanel;
	public SceneResSelect resSelect;

	public CanvasGroup confirmDeletePanel;

	public CanvasGroup progressPanel;
	public Image progressBar;
	public Text progressText;

	public Text resSelectText;
	public Text deleteText;
	public Text deleteConfirmText;
	public Text deleteCancelText;

	private SceneVideoItemBase sceneVideoItem;
	private GazeActionUIButton gaze;
	private VideoInfo currentInfo;

	private Button downbtn;
	private GazeActionUIButton downgaze;

	private DownloadStatus currentStatus;

	// Use this for initialization
	void Awake () {
		sceneVideoItem = GetComponentInParent<SceneVideoItemBase>();
		gaze = GetComponentInParent<GazeActionUIButton>();
		if (gaze)
			gaze.onGazeExit += OnGazeExit;

		if (sceneVideoItem) {
			sceneVideoItem.onInit += OnInit;
		} else {
			Debug.LogWarning("DownloadItemUI need SceneVideoItemBase in parent or object");
		}

		if (downloadButton) {
			downbtn = downloadButton.GetComponent<Button>();
			downgaze = downloadButton.GetComponent<GazeActionUIButton>();
			// Gazing at the download button runs DownloadButtonClick; SetStatus keeps this
			// subscription only in NoStatus and Error.
			downgaze.onGazeStart += DownloadButtonClick;
		}
	}

	void Start() {
		if (resSelectText) {
			resSelectText.text = Localization.instance.GetLocalizedString("DLSelectResolution", "选择下载清晰度");
		}

		if (deleteText) {
			deleteText.text = Localization.instance.GetLocalizedString("DLConfirmDelete", "确认删除?");
		}

		if (deleteConfirmText) {
			deleteConfirmText.text = Localization.instance.GetLocalizedString("Delete", "删除");
		}

		if (deleteCancelText) {
			deleteCancelText.text = Localization.instance.GetLocalizedString("Cancel", "取消");
		}
	}

	void OnGazeExit() {
		// Looking away closes any open panel, and an errored control returns to NoStatus; waiting
		// and downloading states are left as they are.
		if (currentStatus == DownloadStatus.NoStatus || currentStatus == DownloadStatus.Error) {
			SetStatus(DownloadStatus.NoStatus);

			resolutionSelectPanel.gameObject.SetActive(false);
			confirmDeletePanel.gameObject.SetActive(false);
			progressPanel.gameObject.SetActive(false);

			downloadButton.sprite = SceneUIController.instance.GetSprite("download");
		} else if (currentStatus == DownloadStatus.Downloaded) {
			resolutionSelectPanel.gameObject.SetActive(false);
			confirmDeletePanel.gameObject.SetActive(false);
			progressPanel.gameObject.SetActive(false);

			downloadButton.sprite = SceneUIController.instance.GetSprite("delete");
		}
	}

	void OnInit(VideoInfo info) {
		// Null info only drops the progress subscription and keeps the previous currentInfo.
		if (info == null) {
			DownloadManager.instance.downloadProgressDelegate -= OnDownloadUpdate;
			return;
		}

		currentInfo = info;
		DownloadStatus status = DownloadManager.instance.GetVideoStatus(info);
		
		// Removing before adding keeps at most one subscription, however often OnEnable, focus
		// changes or button actions call OnInit.
		DownloadManager.instance.downloadProgressDelegate -= OnDownloadUpdate;

		SetStatus(status);

		if (status == DownloadStatus.Downloading) {
			DownloadManager.instance.downloadProgressDelegate += OnDownloadUpdate;
		} else if (status == DownloadStatus.Waiting) {
			DownloadManager.instance.downloadProgressDelegate += OnDownloadUpdate;
		} else if (status == DownloadStatus.Downloaded) {
			
		}
	}
	
	void OnDownloadUpdate(int videoid, float progress, DownloadStatus status) {
		if (currentInfo == null) return;
		// Each subscribed tile receives updates for every video, so updates for other ids stop
		// here.
		if (videoid != currentInfo.uid) {
			return;
		}

		if (status == DownloadStatus.Waiting) {
			SetStatus(DownloadStatus.Waiting);
		} else if (status == DownloadStatus.Downloading) {
			SetStatus(DownloadStatus.Downloading);
			progressBar.fillAmount = progress;
			float size = DownloadManager.instance.GetVideoSize(currentInfo);
			// Example: progress 0.25 with a size of 200 shows "50.0/200.0MB".
			progressText.text = (progress * size).ToString("F1") + "/" + size.ToString("F1") + "MB";
		} else if (status == DownloadStatus.Downloaded) {
			SetStatus(DownloadStatus.Downloaded);
			// Once the download completes, the tile stops listening, and later changes show only
			// after the next OnInit.
			DownloadManager.instance.downloadProgressDelegate -= OnDownloadUpdate;
		} else if (status == DownloadStatus.Error) {
			SetStatus(DownloadStatus.Error);
		} else if (status == DownloadStatus.NoStatus) {
			SetStatus(DownloadStatus.NoStatus);
		}	
	}

	void SetStatus(DownloadStatus status) {
		// Repeated progress calls with an unchanged status return here, so panels and listeners
		// are rebuilt only when the status changes.
		if (status == currentStatus) {
			return;
		}

		currentStatus = status;

		if (status == DownloadStatus.NoStatus) {
			resolutionSelectPanel.gameObject.SetActive(false);
			confirmDeletePanel.gameObject.SetActive(false);
			progressPanel.gameObject.SetActive(false);
			downloadButton.sprite = SceneUIController.instance.GetSprite("download");

			// In NoStatus the button acts on gaze: the click listener is removed and the gaze
			// handler is re-added exactly once.
			downbtn.onClick.RemoveListener(DownloadButtonClick);
			downgaze.onGazeStart -= DownloadButtonClick;
			downgaze.onGazeStart += DownloadButtonClick;
		} else if (status == DownloadStatus.Waiting) {
			resolutionSelectPanel.gameObject.SetActive(false);
			confirmDeletePanel.gameObject.SetActive(false);
			progressPanel.gameObject.SetActive(true);
			downloadButton.sprite = SceneUIController.instance.GetSprite("stop");

			progressBar.fillAmount = 0;
			progressText.text = Localization.instance.GetLocalizedString("Waiting", "等待中...");

			// In Waiting, Downloading and Downloaded the button acts on click only: runtime click
			// listeners are cleared, DownloadButtonClick is added once, and the gaze trigger is
			// removed.
			downbtn.onClick.RemoveAllListeners();
			downbtn.onClick.AddListener(DownloadButtonClick);
			downgaze.onGazeStart -= DownloadButtonClick;
		} else if (status == DownloadStatus.Downloading) {
			resolutionSelectPanel.gameObject.SetActive(false);
			confirmDeletePanel.gameObject.SetActive(false);
			progressPanel.gameObject.SetActive(true);
			downloadButton.sprite = SceneUIController.instance.GetSprite("stop");

			downbtn.onClick.RemoveAllListeners();
			downbtn.onClick.AddListener(DownloadButtonClick);
			downgaze.onGazeStart -= DownloadButtonClick;
		} else if (status == DownloadStatus.Downloaded) {
			resolutionSelectPanel.gameObject.SetActive(false);
			confirmDeletePanel.gameObject.SetActive(false);
			progressPanel.gameObject.SetActive(false);
			downloadButton.sprite = SceneUIController.instance.GetSprite("delete");

			downbtn.onClick.RemoveAllListeners();
			downbtn.onClick.AddListener(DownloadButtonClick);
			downgaze.onGazeStart -= DownloadButtonClick;
		} else if (status == DownloadStatus.Error) {
			resolutionSelectPanel.gameObject.SetActive(false);
			confirmDeletePanel.gameObject.SetActive(false);
			progressPanel.gameObject.SetActive(false);

			downloadButton.sprite = SceneUIController.instance.GetSprite("download");

			downbtn.onClick.RemoveListener(DownloadButtonClick);
			downgaze.onGazeStart -= DownloadButtonClick;
			downgaze.onGazeStart += DownloadButtonClick;
		}
	}

	/// <summary>
	/// res is a media index passed to DownloadManager.AddDownload, and a negative value or a
	/// missing video does nothing.
	/// </summary>
	public void DownloadVideo(int res) {
		if (currentInfo != null && res >= 0) {
			DownloadManager.instance.AddDownload(currentInfo, res);
			MixpanelHelper.TrackEvent("视频详情_点击_下载", "video_id",currentInfo.uid, "video_name",currentInfo.title);
			// Rereading the status moves the control to whatever state the manager now reports.
			OnInit(currentInfo);
		}
	}

	/// <summary>
	/// Branches on the current status: Downloaded asks to confirm deletion, Waiting or Downloading
	/// cancels and refreshes, and NoStatus fills the resolution panel from the video's media list.
	/// </summary>
	public void DownloadButtonClick() {
		if (currentInfo == null) return;
		
		if (currentStatus == DownloadStatus.Downloaded) {
			confirmDeletePanel.gameObject.SetActive(true);
		} else if (currentStatus == DownloadStatus.Downloading || currentStatus == DownloadStatus.Waiting) {
			DownloadManager.instance.CancelDownload(currentInfo);
			OnInit(currentInfo);
		} else if (currentStatus == DownloadStatus.NoStatus) {
			resSelect.Init(currentInfo.media);
			resolutionSelectPanel.gameObject.SetActive(true);
		}
	}

	public void DeleteConfirmClick() {
		// The confirm panel closes through OnInit, because SetStatus hides every panel once the
		// status changes.
		DownloadManager.instance.RemoveFromDownloaded(currentInfo);
		OnInit(currentInfo);
	}

	public void DeleteCancelClick() {
		confirmDeletePanel.gameObject.SetActive(false);
	}

	public void ResSelectCancelClick() {
		resolutionSelectPanel.gameObject.SetActive(false);
	}

	void OnEnable() {
		// Re-enabling restores the progress subscription dropped in OnDisable; before any video is
		// set, this only unsubscribes.
		OnInit(currentInfo);
	}

	void OnDisable() {
		DownloadManager.instance.downloadProgressDelegate -= OnDownloadUpdate;
	}

	void OnApplicationFocus(bool focus) {
		// The status is reread on every focus change, both gained and lost.
		OnInit(currentInfo);
	}
}
