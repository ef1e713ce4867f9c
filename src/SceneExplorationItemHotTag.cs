/*
 * Represents a tag button that remembers its list, tag name and category, and on gaze asks
 * SceneExplorationList.OpenTag to load videos for that tag.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class SceneExplorationItemHotTag : MonoBehaviour {

	private GazeActionUIButton ga;

	private SceneExplorationList explorationlist;
	public Text tagName;
	private int categoryId;

	public void Init(SceneExplorationList list, string name, int Id) {
		// categoryId is stored even when name is null and the button is hidden.
		categoryId = Id;

		if (name == null) {
			gameObject.SetActive(false);
			return;
		} else {
			gameObject.SetActive(true);
		}

		explorationlist = list;
		tagName.text = name;
	}

	void Awake() {
		ga = GetComponent<GazeActionUIButton>();
	}

	public void OnTagGaze(){
		Debug.Log (tagName.text);
		explorationlist.OpenTag (tagName.text, categoryId);
	}
}
