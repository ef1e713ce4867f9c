/*
 * Fills resolution buttons from a list of video URLs, labelling each with its name or, if that is
 * empty, its resolution, such as 720p. Buttons beyond the list are hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneResSelect : MonoBehaviour {
	
	public CanvasGroup panel;
	public SceneResSelectItem[] items;
	
	private List<VideoUrl> resList;

	private float t;
	
	public void Init(List<VideoUrl> list) {
		resList = list;
		if (resList != null) {
			for (int i = 0; i < items.Length; i++) {
				if (i >= resList.Count) {
					items[i].gameObject.SetActive(false);
					continue;
				}
				// Entries with a resolution of 0 or less leave their button's active state and
				// label unchanged.
				if (resList[i].resolution > 0) {
					items[i].gameObject.SetActive(true);
					string resName = resList[i].name;
					if(string.IsNullOrEmpty(resName)){
						resName = resList[i].resolution.ToString() + "p";
					}
					items[i].Init(resName, i, resList[i].size);
				}
			}
		}
		// The component is disabled after every Init, even for a null list.
		this.enabled = false;
	}
		
	public int GetItemIndex(SceneResSelectItem item) {
		for (int i = 0; i < items.Length; i++) {
			if (items[i] == item) {
				return i;
			}
		}
		return -1;
	}

}
