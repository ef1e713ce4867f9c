/*
 * Builds the cross-promotion strip. Start hides the strip and its button, then asks
 * /client_configs whether cross promotion is enabled, and only then fetches /cross_promotions. The
 * list is parsed once, one MoreAppItem is instantiated under the scroll content for each entry,
 * and the open button is revealed. items and datas share indexes, so entry i of datas belongs to
 * card i. Opening the strip initializes cards whose covers have not loaded and turns off the VR
 * input module; closing hides the strip and turns the module back on.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using UnityEngine;
using UnityEngine.UI;
public class MoreAppUI : MonoBehaviour
{
	
	public CanvasGroup scrollRectCanvasGroup;
	public ScrollRect scrollRect;
	public MoreAppItem itemPrefab;
	public HorizontalLayoutGroup layout;
	public Button moreAppButton;

	private List<MoreAppItem> items = new List<MoreAppItem>();

	private List<MoreAppData> datas = new List<MoreAppData>();


	void Start()
	{
		this.scrollRectCanvasGroup.gameObject.SetActive(false);
		this.moreAppButton.gameObject.SetActive(false);
		var req = new HTTPRequest(new Uri(Manager.instance.GetAPIUrl("/client_configs")),(HTTPRequest request, HTTPResponse response) =>
		{
			if (response == null || request.State != HTTPRequestStates.Finished)
				return;
			var data = FastJson.Deserialize<JsonData<ClientConfig>>(response.DataAsText);
			if (data.data.cross_promotion_enable)
			{
				this.RefreshMoreAppData();
			}
		});
		req.Send();
	}

	private void RefreshMoreAppData()
	{
		var req = new HTTPRequest(new Uri(Manager.instance.GetAPIUrl("/cross_promotions")), (HTTPRequest request, HTTPResponse response) =>
		{
			if (response == null || request.State != HTTPRequestStates.Finished)
				return;
			// Once datas holds entries, later responses are ignored, so a repeated refresh adds no
			// duplicate cards.
			if (this.datas.Count == 0)
			{//避免反复刷新时重复加载item
				var data = FastJson.Deserialize<JsonData<List<MoreAppData>>>(response.DataAsText);
				if (data.data != null)
				{
					this.datas.AddRange(data.data);
					//init items
					for (int i = 0; i < datas.Count; i++)
					{
						MoreAppItem item = GameObject.Instantiate(this.itemPrefab);
						item.transform.SetParent(this.scrollRect.content.transform);
						item.transform.SetAsLastSibling();
						item.transform.localScale = Vector3.one;
						this.items.Add(item);
					}
					this.moreAppButton.gameObject.SetActive(true);
					MixpanelHelper.TrackEvent("vr跳转子app_显示跳转按钮");
				}
			}
		});
		req.Send();
	}

	public void MoreAppButtonClick()
	{
		this.scrollRectCanvasGroup.gameObject.SetActive(true);
		this.scrollRectCanvasGroup.alpha = 1;
		this.scrollRectCanvasGroup.blocksRaycasts = true;
		// Cards with loaded true keep their state; the others are initialized again, which retries
		// their cover download.
		for (int i = 0; i < this.items.Count; i++)
		{
			if (!items[i].loaded)
				this.items[i].Init(this.datas[i], i);
		}
		this.moreAppButton.gameObject.SetActive(false);
		VRInputModule.instance.DeactivateModule();
		VRInputModule.instance.enabled = false;
		MixpanelHelper.TrackEvent("vr跳转子app_点击跳转按钮");
	}

	public void CloseButtonClick()
	{
		this.scrollRectCanvasGroup.gameObject.SetActive(false);
		this.moreAppButton.gameObject.SetActive(true);
		VRInputModule.instance.ActivateModule();
		VRInputModule.instance.enabled = true;
	}




}
