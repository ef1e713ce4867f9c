/*
 * Forwards clicks to PlayerUIController's play/pause toggle and lets the player UI switch the
 * button image between the play and pause sprites; Awake starts it on the play sprite.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class PlayerPlayPauseButton : MonoBehaviour
{
	private Button button;
    public Sprite playSprite, pauseSprite;

    public PlayerPlayPauseButton()
    {
    }


	private void Awake()
    {
        button = GetComponent<Button>();
        this.button.image.sprite = playSprite;
    }

    public void OnClick()
    {
        PlayerUIController.instance.PlayPauseButtonClick();
    }

    public void SetPlaySprite()
    {
        this.button.image.sprite = playSprite;
    }

    public void SetPauseSprite()
    {
        this.button.image.sprite = pauseSprite;
    }
}
