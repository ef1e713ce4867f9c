/*
 * Clicking starts a scene through Manager with a 1-second transition.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerHomeButton : MonoBehaviour
{

    public PlayerHomeButton()
    {
    }

    public void OnClick()
    {
        Manager.instance.StartSceneWithTransition(1f);
    }
}
