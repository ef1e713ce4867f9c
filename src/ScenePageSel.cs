using UnityEngine;

public class ScenePageSel : MonoBehaviour {
	
	public ScenePageSelItem[] items;

	/// <summary>
	/// Every slot is shown, initialised with its own index, and only slot currentPage is selected.
	/// </summary>
	public void Init(int currentPage) {
		for (int i = 0; i < items.Length; i++){
			items[i].gameObject.SetActive (true);
			items[i].Init(i);

			if(currentPage == i){
				items[i].selected = true;	
			}
			else {
				items[i].selected = false;	
			}
		}
	}

	public void RefreshPageSelect(int currentPage) {
		for (int i = 0; i < items.Length; i++){
			if(i == currentPage){
				items[i].selected = true;	
			}
			else {
				items[i].selected = false;	
			}
		}
	}
	
	/// <summary>
	/// Returns -1 when the item is not in items.
	/// </summary>
	public int GetItemIndex(ScenePageSelItem item) {
		for (int i = 0; i < items.Length; i++) {
			if (items[i] == item) {
				return i;
			}
		}
		return -1;
	}

}
