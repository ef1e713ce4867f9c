/*
 * Loads exploration categories from the info server, binds them to the category objects under this
 * object, then serves category and tag requests by sending a query to the shared video list. Start
 * calls Init, which shows loading and disables VR input until OnExpDataFinished parses the reply;
 * a failed HTTP check sends the request again. Opening a category shows its tag buttons after a
 * one-second delay, using the tags of the bound category record.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneExplorationList : MonoBehaviour {

	public string api;
	public SceneExplorationItemHotTagSel tagSel;
	private List<ExplorationCategoryInfo> data;
	private SceneExplorationItemCategory explorationItemCategory;
	public SceneExplorationItemHotTag[] tagButtons;
	private List<VideoTagInfo> tags;

	public int thumbResizeWidth = 640;
	public int thumbResizeHeight = 360;
	
	private List<SceneExplorationItemCategory> categoryItemList = new List<SceneExplorationItemCategory>();

	private string currentTag = "ALL";
	
	void Awake() {
		// Passing true includes inactive children, so items hidden at edit time are still bound.
		SceneExplorationItemCategory[] items = GetComponentsInChildren<SceneExplorationItemCategory>(true);
		for (int i = 0; i < items.Length; i++) {
			categoryItemList.Add(items[i]);
		}
	}

	void Start () {
		Init();
	}
	
	public void Init() {
		HUDCanvas.instance.SetLoadingStart(this);
		VRInputModule.instance.enabled = false;
		BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new System.Uri( Manager.instance.infoServerUrl + api), false, true, OnExpDataFinished);
		request.Send();
	}

	public SceneExplorationItemCategory GetCategoryItemWithId(int categoryId) {
		// Walks backwards so destroyed entries can be removed in place; returns the match nearest
		// the end, or null.
		for (int i = categoryItemList.Count - 1; i >= 0; i--) {
			if (categoryItemList[i] == null) {
				categoryItemList.RemoveAt(i);
				continue;
			}
			if (categoryItemList[i].categoryId == categoryId) {
				return categoryItemList[i];
			}
		}
		return null;
	}

	void OnExpDataFinished(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse res){
		HUDCanvas.instance.SetLoadingFinish(this);
		
		if (!Manager.instance.HTTPCheck(req, res)) {
			// Requests again at once; Init shows loading and disables input again.
			Init();
			return;
		}
		try {
			JSONObject rtnJson = new JSONObject(res.DataAsText);
			data = FastJson.Deserialize<List<ExplorationCategoryInfo>>(rtnJson["data"].ToString(false));
			// Items whose categoryId has no matching uid in the reply are hidden; a null parse
			// leaves every item as it was.
			if(categoryItemList.Count > 0 && data != null){
				for (int i = categoryItemList.Count - 1; i >= 0; i--) {
					bool found = false;
					for (int j = 0; j < data.Count; j++) {
						if(data[j].uid == categoryItemList[i].categoryId) {
							categoryItemList[i].Init(this, data[j]);
							found = true;
							break;
						}
					}
					if(!found) {
						categoryItemList[i].gameObject.SetActive(false);
					}
				}
			}
			// Input is re-enabled only after a parse that does not throw; an exception leaves it
			// disabled.
			VRInputModule.instance.enabled = true;
		} catch (System.Exception ex) {
			Debug.Log (ex.Message);
			Debug.Log (ex.StackTrace);
		}
	}
	
	public void Open(int categoryId) {
		// Example: categoryId 7 gives /videos?category=7&per=24&page=1, the first page of 24
		// videos.
		string apiRequestStr = "/videos?category=" + System.Convert.ToString(categoryId) + "&per=24&page=1";
		SceneUIController.instance.videoList.apiType = SceneVideoListApiType.VideoList;
		SceneUIController.instance.videoList.Open(apiRequestStr);
		ShowExplorationItemHotTags(categoryId);
	}

	public void OpenTag(string name, int categoryId) {
		// ALL reloads the whole category; any other tag queries by its escaped name alone, without
		// the category.
		if(name == "ALL"){
			Open (categoryId);
		}
		else {
			string apiRequestStr = "/videos?&t=" + System.Uri.EscapeDataString(name);
			SceneUIController.instance.videoList.Open(apiRequestStr);	
		}

		UpdateSelButton(name);
	}

	void UpdateSelButton (string name){
		if(tagSel != null){
			tagSel.RefreshTagSelect(name);
		}
	}

	public void ShowExplorationItemHotTags(int categoryId){
		if(tagSel != null){
			StartCoroutine(DoShowPlanetTags(categoryId));
		}
	}

	IEnumerator DoShowPlanetTags(int categoryId) {
		yield return new WaitForSeconds (1f);
		tagSel.gameObject.SetActive(true);
		explorationItemCategory = GetCategoryItemWithId(categoryId);
		tags = explorationItemCategory.GetData().tags;

		// Button 0 always carries currentTag, which stays ALL here, so it returns to the whole
		// category.
		tagButtons [0].gameObject.SetActive (true);
		tagButtons[0].Init (this, currentTag, categoryId);
		
		// Button i + 1 takes tag i; buttons past tags.Count are hidden, and tags beyond the button
		// count are dropped.
		for (int i = 0; i < tagButtons.Length - 1; i++) {
			if (i < tags.Count) {
				tagButtons[i + 1].gameObject.SetActive (true);
				tagButtons [i + 1].Init(this, tags[i].name, categoryId);
			} else {
				tagButtons[i + 1].gameObject.SetActive (false);
			}
		}
		if(tagSel != null){
			tagSel.Init(currentTag, tags);
		}
		
	}

}
