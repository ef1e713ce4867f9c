/*
 * One entry of the resolution menu: it stores its list index from Init and, when clicked, asks
 * PlayerUIController to switch to that index. Init and Disable call Awake first, so the references
 * are filled even if the object has not run Awake yet.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class PlayerResSelectItem : MonoBehaviour {
	public Button button;
	public Text text;
	public Image image;
	private PlayerResSelect resolutionSelect;
	private ColorBlock cb;
	private Color tempColor;

	private bool fSelected;

	/// <summary>
	/// Selection is shown by copying the button's highlighted color into its normal color, and
	/// deselecting sets the normal color to white.
	/// </summary>
	public bool selected
	{
		set
		{
			if(button)
			{
				cb = button.colors;
				if (value)
				{
					cb.normalColor = cb.highlightedColor;
				} else
				{
					cb.normalColor = Color.white;
				}
				button.colors = cb;
			}

			this.fSelected = value;
		}
		get
		{
			return this.fSelected;
		}
	}


    private int resIdx = -1;
    private void Awake()
	{
		// Each lookup runs only while its field is unset, so repeated Awake calls from Init and
		// Disable keep the existing references.
		if(resolutionSelect == null)
		resolutionSelect = GetComponentInParent<PlayerResSelect>();
		if (button == null)
		{
			button = GetComponent<Button>();
		}
		if(text == null)
		{
			text = GetComponentInChildren<Text>(true);
		}
		if(image == null)
		{
			image = GetComponent<Image>();
		}
	}

	public void Init(string resName,int resIndex)
	{
		Awake();
		this.button.interactable = true;
		this.image.raycastTarget =true;
		this.text.text = resName;
        this.resIdx = resIndex;
	}
	public void Disable()
	{
		Awake();
		this.selected = false;
		this.button.interactable = false;
		this.image.raycastTarget = false;
	}

	public void OnClick()
    {
        PlayerUIController.instance.ChangeVideoResolution(resIdx);
    }

	public void SetAvailable(bool available)
	{
		this.gameObject.SetActive(available);
	}
}
