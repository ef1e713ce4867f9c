/*
 * Runs as a scene-wide singleton that switches the menu between home, discovery, the
 * downloaded-videos section and a category view. It toggles panels, canvas-group alpha and raycast
 * blocking, the side lists and the section title. Awake builds two colour blocks from the discover
 * button, one with its normal colour set to highlighted, to mark the active menu button. Other
 * scene objects reach the main video list, planet selector and sprites through instance. Enabling
 * or disabling this object does the same to the menu root.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SceneUIController : MonoBehaviour {
	/// <summary>
	/// Set in Awake by the most recent instance; callers need that Awake to have run.
	/// </summary>
	public static SceneUIController instance;
	public SceneVideoList videoList;
	public SceneVideoList videolistleft;
	public SceneVideoList videolistright;
	public Image BGRight;
	public Image BGLeft;
	public Canvas BGCenter;
	public Text NoDownloadList;
	public Image rightimage;
	public Text righttext;
	public CanvasGroup rightpage;
	public Image leftimage;
	public Text lefttext;
	public CanvasGroup leftpage;
	public ScenePlanetSelector selector;
	public Image sectionImage;
	public Text sectionTitle;
	public CanvasGroup centerpage;
	public Button discoverButton;
	public Button homeButton;
	public Button meButton;
	public GameObject menuUiRoot;
	public ParticleSystem particles;
	public Sprite[] sprites;
	public Texture2D placeholder;
	public Texture2D userPlaceholder;

	public string currentSection;

	private ColorBlock selectedCB;
	private ColorBlock normalCB;

	CanvasGroup cg;

	void Awake() {
		instance = this;

		// selectedCB is the discover button's colours with normal set to highlighted; normalCB is
		// the unchanged copy.
		selectedCB = discoverButton.colors;
		selectedCB.normalColor = selectedCB.highlightedColor;
		
		normalCB = discoverButton.colors;

		// Home starts selected, matching currentSection.
		homeButton.colors = selectedCB;

		cg = menuUiRoot.GetComponent<CanvasGroup> ();

		currentSection = "home";
	}

	void Start () {

	}

	public Sprite GetSprite(string name) {
		// Linear search by sprite name; returns the first match or null.
		for (int i = 0; i < sprites.Length; i++) {
			if (sprites[i].name == name) {
				return sprites[i];
			}
		}
		return null;
	}

	public void SetSectionTitle(string text) {
		sectionTitle.text = text;
	}

	public void DisableSceneUI() {
		gameObject.SetActive(false);
	}

	public void EnableSceneUI() {
		gameObject.SetActive(true);
	}

	public void MeClicked(){
		sectionImage.canvasRenderer.SetAlpha (1);
		sectionTitle.canvasRenderer.SetAlpha (1);
		centerpage.GetComponent<CanvasGroup> ().alpha = 1;
		centerpage.GetComponent<CanvasGroup> ().blocksRaycasts = true;

		HideSides ();
			
		BGCenter.gameObject.SetActive (true);
		videoList.gameObject.SetActive (true);

		SetSectionTitle(Localization.instance.GetLocalizedString("DownloadedVideos", "已下载视频"));

		meButton.colors = selectedCB;
		discoverButton.colors = normalCB;
		homeButton.colors = normalCB;

		// The list is hidden first. With no downloads, the empty notice shows and the centre page
		// becomes invisible and ignores input; otherwise the downloaded list opens.
		videoList.HideImmediately ();
		if(DownloadManager.instance.GetDownloadedVideoList().Count == 0){
			NoDownloadList.gameObject.SetActive (true);
			centerpage.GetComponent<CanvasGroup> ().alpha = 0;
			centerpage.GetComponent<CanvasGroup> ().blocksRaycasts = false;
			videoList.HideButton();
		}
		else {
			videoList.Open(DownloadManager.instance.GetDownloadedVideoList());
		}
		
		// Only this section sets the flag true; home, discovery and planet gaze all reset it.
		videoList.refreshAfterCancelDownload = true;

		currentSection = "me";
	}

	public void HomeClicked(){
		// The panel changes run after the coroutine's wait, while currentSection updates at once.
		StartCoroutine (DoChangeToHome (0));
		currentSection = "home";
	}

	IEnumerator DoChangeToHome (float time) {
		yield return new WaitForSeconds (time);
		sectionImage.canvasRenderer.SetAlpha (1);
		sectionTitle.canvasRenderer.SetAlpha (1);
		centerpage.GetComponent<CanvasGroup> ().alpha = 1;
		centerpage.GetComponent<CanvasGroup> ().blocksRaycasts = true;

		rightimage.gameObject.SetActive (true);
		rightpage.GetComponent<CanvasGroup> ().alpha = 1;
		rightpage.GetComponent<CanvasGroup> ().blocksRaycasts = true;

		leftimage.gameObject.SetActive (true);
		leftpage.GetComponent<CanvasGroup> ().alpha = 1;
		leftpage.GetComponent<CanvasGroup> ().blocksRaycasts = true;

		BGCenter.gameObject.SetActive (true);

		SetSectionTitle(Localization.instance.GetLocalizedString("ForYou", "VR旅游集锦"));

		homeButton.colors = selectedCB;
		discoverButton.colors = normalCB;
		meButton.colors = normalCB;

		// Home reloads initialApi as a playlist; Open on a category switches the type to
		// VideoList.
		videoList.apiType = SceneVideoListApiType.PlayList;
		videoList.Open(videoList.initialApi);
		NoDownloadList.gameObject.SetActive (false);

		videolistleft.gameObject.SetActive (true);
		videolistright.gameObject.SetActive (true);
		BGLeft.gameObject.SetActive (true);
		BGRight.gameObject.SetActive (true);
		
		videoList.refreshAfterCancelDownload = false;
	}

	public void DiscoveryClicked(){
		
		// Discovery hides the title, centre page, main list, notice and every background.
		sectionImage.canvasRenderer.SetAlpha (0);
		sectionTitle.canvasRenderer.SetAlpha (0);
		centerpage.GetComponent<CanvasGroup> ().alpha = 0;
		centerpage.GetComponent<CanvasGroup> ().blocksRaycasts = false;

		HideSides ();

		NoDownloadList.gameObject.SetActive (false);
		videoList.gameObject.SetActive (false);
		BGCenter.gameObject.SetActive (false);
		videoList.HideButton();

		SetSectionTitle(Localization.instance.GetLocalizedString("Discover", "探索"));

		homeButton.colors = normalCB;
		discoverButton.colors = selectedCB;
		meButton.colors = normalCB;
		
		videoList.refreshAfterCancelDownload = false;
		currentSection = "discovery";
	}

	public void HideSides(){
		
		// Alpha 0 with blocksRaycasts false makes each side group invisible and unresponsive to
		// gaze.
		rightimage.gameObject.SetActive (false);
		rightpage.GetComponent<CanvasGroup> ().alpha = 0;
		rightpage.GetComponent<CanvasGroup> ().blocksRaycasts = false;
		
		leftimage.gameObject.SetActive (false);
		leftpage.GetComponent<CanvasGroup> ().alpha = 0;
		leftpage.GetComponent<CanvasGroup> ().blocksRaycasts = false;

		videolistleft.gameObject.SetActive (false);
		videolistright.gameObject.SetActive (false);
		BGLeft.gameObject.SetActive (false);
		BGRight.gameObject.SetActive (false);
	}

	public void OnGazePlanet(){
		// Called on category gaze: restores the title and centre background and marks discover
		// active, without changing currentSection.
		videoList.HideButton();
		HideSides ();

		sectionImage.canvasRenderer.SetAlpha (1);
		sectionTitle.canvasRenderer.SetAlpha (1);
		
		BGCenter.gameObject.SetActive (true);

		homeButton.colors = normalCB;
		discoverButton.colors = selectedCB;
		meButton.colors = normalCB;
		
		videoList.refreshAfterCancelDownload = false;
	}

	void OnEnable() {
		// The menu root follows this object's active state, so DisableSceneUI also hides the menu.
		menuUiRoot.SetActive(true);
	}

	void OnDisable() {
		menuUiRoot.SetActive(false);
	}
}
