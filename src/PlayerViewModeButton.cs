/*
 * Button handler that asks PlayerUIController to toggle the view mode, passing 0.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class PlayerViewModeButton : MonoBehaviour {

	private Image image;

	void Awake()
	{
		image = GetComponent<Image>();
	}

	public void OnClick () {
		PlayerUIController.instance.ToggleViewMode (0);
	}
}
