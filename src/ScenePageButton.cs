/*
 * Represents a page button for SceneVideoList. Gazing at it shows its page number after a wait of
 * time seconds, unless the gaze leaves first. Clicking asks the list to go to the page given in
 * Init.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent(typeof(GazeActionUIButton))]
[RequireComponent(typeof(TweenBtnScale))]
public class ScenePageButton : MonoBehaviour {
	
	public Text pageNumber;

	private GazeActionUIButton ga;
	private TweenBtnScale tween;

	private float time;
	private bool gazeexited;
	
	private SceneVideoList videoList;
	private int page;
	
	void Awake() {
		ga = GetComponent<GazeActionUIButton>();
		tween = GetComponent<TweenBtnScale>();
		ga.onGazeStart += OnGazeStart;
		ga.onGazeExit += OnGazeExit;
	}

	void OnGazeStart(){
		// DoGazeStart checks this after its wait, so an exit during the wait keeps the number
		// hidden.
		gazeexited = false;
		StartCoroutine(DoGazeStart());
	}
	
	IEnumerator DoGazeStart () {
		yield return new WaitForSeconds (time);
		if(!gazeexited){
			pageNumber.gameObject.SetActive (true);
		}
	}

	void OnGazeExit(){
		pageNumber.gameObject.SetActive (false);
		gazeexited = true;

	}

	public void OnClick(){
		if(videoList != null){
			videoList.GoToPage(page);
		}
	}
	
	public void Init(SceneVideoList list, int pageIndex){
		videoList = list;
		page = pageIndex;
		pageNumber.text = page.ToString();
	}
	
}
