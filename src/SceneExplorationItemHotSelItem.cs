/*
 * Represents one tag slot in the hot-tag selection bar: it holds the tag name it was given and
 * shows selection by swapping the button's normal colour.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class SceneExplorationItemHotSelItem : MonoBehaviour {
	
	public Button button;
	private string tagname;
	private SceneExplorationItemHotTagSel tagSel;
	ColorBlock cb;
	Color tempColor;
	bool fSelected;
	
	public bool selected {
		get { return fSelected; }
		set {
			cb = button.colors;
			// Selecting copies the highlighted colour into the normal colour; deselecting sets it
			// to white, not back to its first value.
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
		tagSel = GetComponentInParent<SceneExplorationItemHotTagSel>();
	}
	
	public void Init(string name) {
		tagname = name;
	}
	
	public void SetAvailable(bool available){
		gameObject.SetActive(available);
	}

	public string GetTagName() {
		return tagname;
	}

}
