/*
 * Represents a resolution button in a download menu. It stores its index and label and shows a
 * rounded-up file size. On hover it widens with a tween and reveals the size, and on click it asks
 * the parent DownloadItemUI to download that resolution.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class SceneResSelectItem : MonoBehaviour {
	
	public Button button;
	public Text text;
	public Text sizeText;
	
	private DownloadItemUI downloadUI;
	private int resIdx = -1;

	ColorBlock cb;
	Color tempColor;
	private LayoutElement le;
	private float minw = 0;
	private bool exit;

	void Awake() {
		downloadUI = GetComponentInParent<DownloadItemUI>();
		le = GetComponent<LayoutElement>();
		if (le) {
			// The starting minimum width is the base for both tweens: hover goes to it plus 100,
			// exit returns to it.
			minw = le.minWidth;
		}
	}
	
	public void Init(string resName, int resIndex, long size = 0) {
		resIdx = resIndex;
		text.text = resName;
		// A size of 0 or less leaves sizeText as it was.
		if (size > 0 && sizeText) {
			sizeText.text = FileSizeToString(size);
		}
	}

	string FileSizeToString(long size) {
		float s = size;
		string[] units = { "B", "KB", "MB", "GB", "TB", "PB" };
		int counter = 0;

		// Divides by 1024 while above 1024, stopping at PB; e.g. 1,500,000 bytes becomes about
		// 1.43 MB, shown as 2MB after rounding up.
		while (s > 1024) {
			s /= 1024;
			counter++;
			if (counter >= units.Length - 1) {
				break;
			}
		}

		string postfix = "B";
		if (counter >= 0 && counter < units.Length) {
			postfix = units[counter];
		}

		return Mathf.CeilToInt(s) + postfix;
	}
	
	public void OnClick() {
		if (downloadUI) {
			downloadUI.DownloadVideo(resIdx);
		} else {
			Debug.LogWarning("DownloadItemUI Not Found");
		}
	}

	public void OnHover() {
		// exit stops the size text from appearing if the gaze leaves before the 0.2 s widening
		// tween completes.
		exit = false;
		DOTween.To(() => le.minWidth, x => le.minWidth = x, 
		           minw + 100f, 0.2f).SetEase(Ease.OutSine).
		OnComplete(delegate(){
			if (sizeText && !exit) {
				sizeText.gameObject.SetActive(true);
			}
		});
	}
	
	public void OnExit() {
		exit = true;
		if (sizeText) {
			sizeText.gameObject.SetActive(false);
		}
		DOTween.To(() => le.minWidth, x => le.minWidth = x, 
		           minw, 0.2f).SetEase(Ease.OutSine);
	}
	
	public void SetAvailable(bool available){
		gameObject.SetActive(available);
	}
}
