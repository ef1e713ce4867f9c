/*
 * Turns on VR mode through the GvrViewer instance at start, waits waitTime seconds (3 by default)
 * in a coroutine, then starts loading the scene named by scene asynchronously.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class SplashScene : MonoBehaviour {

    public Canvas canvas;
    public string scene;
    public float waitTime = 3.0f;

	// Use this for initialization
	void Start () {
        StartCoroutine(DoSplash());
        GvrViewer.Instance.VRModeEnabled = true;
	}


    IEnumerator DoSplash() {
        yield return new WaitForSeconds(waitTime);
        SceneManager.LoadSceneAsync(scene);
    }
	// Update is called once per frame
	void Update () {
	
	}


    
    
}
