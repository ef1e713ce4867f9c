/*
 * Represents one page slot in ScenePageSel: it stores its page index and shows selection by
 * setting the button's normal colour to its highlighted colour, or to white.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ScenePageSelItem : MonoBehaviour {
	
	public Button button;
	
	private ScenePageSel pageSel;
	/// <summary>
	/// Stays -1 until Init gives it an index.
	/// </summary>
	private int pageIdx = -1;
	private Image buttonImage;
	ColorBlock cb;
	Color tempColor;
	bool fSelected;

	public bool selected {
		get { return fSelected; }
		set {
			cb = button.colors;
			if (value) {
				cb.normalColor = cb.highlightedColor;
			} else {
				cb.normalColor = Color.white;
			}
			button.colors = cb;

			fSelected = value;
		}
	}

	void Awake() {
		pageSel = GetComponentInParent<ScenePageSel>();
	}
	
	public void Init(int pageIndex) {
		pageIdx = pageIndex;
	}
	
	public void SetAvailable(bool available){
		gameObject.SetActive(available);
	}
}
