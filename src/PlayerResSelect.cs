/*
 * Fills the resolution menu from the controller's list of video URLs. Items past the end of the
 * list, or whose resolution exceeds the device's highest, are disabled; the rest get a label and a
 * selected flag that matches the current index. A current index of -2 locks the menu button and
 * shows the downloaded label instead. RefreshResolutionSelect relabels and reselects items after a
 * change, and ResolutionButtonClick shows or hides all items together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerResSelect : MonoBehaviour {
    public PlayerResSelectItem[] items;
    public Button resButton;
    public Text resText;
    private List<VideoUrl> resList;

    public bool opened = false;
    private float t = 0f;
    public void Init()
    {
        resList = PlayerUIController.instance.GetResolutionList();
		int currentIndex = PlayerUIController.instance.GetCurrentResolutionIndex();
		this.resButton.interactable = true;
        // When the controller reports -2, the button is locked, the label shows the downloaded
        // text and no item is touched.
        if (currentIndex == -2)
        {
			this.resButton.interactable = false;
            this.resText.text = "已下载";
            return;
        }


        if (resList != null)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (i >= resList.Count)
                {
                    items[i].Disable();
                    continue;
                }
                else
                {
                    // Entries named local, or with a resolution of 0 or less, are left as they
                    // are: neither initialized nor disabled.
                    if (resList[i].name != "local" && resList[i].resolution > 0)
                    {//如果视频分辨率小于实际分辨率会禁用，解决在更高分辨率的设备上播放失真问题
                        if (resList[i].resolution > Manager.NativeGetHighestResolution())
                        {
                            this.items[i].Disable();
                            continue;
                        }

                        string resName = resList[i].name;
                        if(string.IsNullOrEmpty(resName))
                        {
                            // An entry with no name is labeled from its resolution; for example,
                            // 720 becomes 720p.
                            resName = resList[i].resolution.ToString() + "p";
                        }
                        items[i].Init(resName,i);
                        if (currentIndex == i)
                        {
                            items[i].selected = true;
                            resText.text = resName;
                        }
                        else
                        {
                            items[i].selected = false;
                        }
                    }
                }
              
            }
        }
    }

    public void RefreshResolutionSelect()
    {
        int selectIndex = PlayerUIController.instance.GetCurrentResolutionIndex();
        if (selectIndex == -2)
        {
            return;
        }
        // Uses resList from the last Init call, indexed by the controller's current resolution
        // index.
        string resName = resList[selectIndex].name;
        if (string.IsNullOrEmpty(resName))
        {
            resName = resList[selectIndex].resolution.ToString() + "p";
        }
        resText.text = resName;
        for (int i = 0; i < items.Length; i++)
        {
            if(i == selectIndex)
            {
                items[i].selected = true;
            }else
            {
                items[i].selected = false;
            }
        }
    }

	void Update()
	{
	}
	void OnPanelGazeEnter()
	{
		this.enabled = false;
		t = 0;
	}
	void OnPanelGazeExit()
	{
	}

	public void ResolutionButtonClick()
	{
		// Each click flips one shared flag and shows or hides every item, disabled ones included.
		opened = !opened;
		for (int i = 0; i < items.Length; i++)
		{
			items[i].SetAvailable(opened);
		}
	}


	public int GetItemIndex(PlayerResSelectItem item)
	{
		for (int i = 0; i < items.Length; i++)
		{
			if(items[i] == item)
			{
				return i;

			}
		}
		return -1;
	}

	private void TweenCGFinished()
	{
	}
}
