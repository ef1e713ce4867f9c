/*
 * Links gaze events on the background to tweens: gaze enter plays the fade and size tweens
 * forward, and gaze exit reverses them and slides the settings page back if it sits above its
 * anchor.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PlayerVRControlPanel : MonoBehaviour {
    public GameObject BG;
    public RectTransform page;

    private void Awake() {
        var bgButtonScript = BG.GetComponent<GazeActionUIButton>();
        bgButtonScript.onGazeStart += new UnityAction(BGOnGazeEnter);
        bgButtonScript.onGazeExit += new UnityAction(BGOnGazeExit);
    }

    public void BGOnGazeEnter() {
        BG.GetComponent<TweenCGAlpha>().PlayForward();
        BG.GetComponent<TweenSize>().PlayForward();
    }

    public void BGOnGazeExit() {
        BG.GetComponent<TweenCGAlpha>().PlayReverse();
        BG.GetComponent<TweenSize>().PlayReverse();
        OnSettingPanelPointerExit();
    }

    public void OnSettingPanelPointerExit() {
        // hide the Settings Panel("Page") with pos tween
        if (page.anchoredPosition.y > 0) {
            page.GetComponent<TweenPos>().PlayReverse();
        }

    }
}
