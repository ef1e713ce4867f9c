using UnityEngine;
using System.Collections.Generic;

public class SceneExplorationItemHotTagSel : MonoBehaviour {

	public SceneExplorationItemHotSelItem[] items;
	private List<VideoTagInfo> tags;
	private string firstTag = "ALL";
	/// <summary>
	/// Slot 0 is the fixed "ALL" button and tag i goes into slot i + 1, so items needs at least
	/// tags.Count + 1 entries; the slots after them are hidden.
	/// </summary>
	public void Init(string tagName, List<VideoTagInfo> videotags) {
		tags = videotags;
		// Slot 0 is only switched on and selected when the current tag is "ALL"; it is not
		// deselected here.
		if(tagName == firstTag){
			items[0].gameObject.SetActive (true);
			items[0].selected = true;
		}
		for (int i = 0; i < tags.Count; i++){
			items[(i + 1)].gameObject.SetActive (true);
			items[(i + 1)].Init(tags[i].name);
			if(items[(i + 1)].GetTagName() == tagName){
				items[(i + 1)].selected = true;	
			}
			else {
				items[(i + 1)].selected = false;	
			}
		}
		for (int i = tags.Count + 1; i < items.Length; i++){
			items[i].gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Init must have run first, because this walks the tags list that Init stores.
	/// </summary>
	public void RefreshTagSelect(string selName){
		if(selName == firstTag){
			items[0].selected = true;
		}
		else{
			items[0].selected = false;	
		}
		for (int i = 0; i < tags.Count; i++){
			if(items[(i + 1)].GetTagName() == selName){
				items[(i + 1)].selected = true;	
			}
			else {
				items[(i + 1)].selected = false;	
			}
		}
	}
}
