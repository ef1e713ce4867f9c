/*
 * Clicking starts a scene through Manager with a 1-second transition.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerBackButton : MonoBehaviour
{

    public PlayerBackButton()
    {
    }

    public void OnClick()
    {
        Manager.instance.StartSceneWithTransition(1f);
    }
}
