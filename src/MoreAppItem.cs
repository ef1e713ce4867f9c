/*
 * Shows one promoted app as a card. Init hides the card and downloads its cover over HTTP, and the
 * request callback sets the texture and fades the card in over 0.4 seconds. The button label and
 * the click action both depend on whether the app named by schema is installed: an installed app
 * is opened, and otherwise the store URL is opened. Each click also sends an analytics event with
 * the app name, the one-based display position and the installed flag. MoreAppData holds one
 * promoted app's fields, and ClientConfig holds two client feature flags.
 */
using UnityEngine;
using UnityEngine.UI;
using BestHTTP;
using System;

using DG.Tweening;

/// <summary>
/// 其他应用item
/// </summary>
public class MoreAppItem : MonoBehaviour
{
    public Text title;
    public Text buttonText;
    public Button button;
    public RawImage image;
    public CanvasGroup canvasGroup;

    public GameObject loadingIcon;

    /// <summary>
    /// Set to true only once the cover is shown and the card has faded in; MoreAppUI calls Init
    /// again only on items where this is still false.
    /// </summary>
    public bool loaded = false;

    private MoreAppData data;

    private int idx = -1;
    #region 公开方法

    /// <summary>
    /// Hides the card (invisible, no raycasts, spinner on) until its cover arrives, or fades it in
    /// again when the cover is already loaded. A null info leaves the content unchanged, but the
    /// index is still stored.
    /// </summary>
    public void Init(MoreAppData info,int index)
    {
        if (info != null)
        {
            loaded = false;
            this.canvasGroup.alpha = 0;
            this.canvasGroup.blocksRaycasts = false;
            this.loadingIcon.SetActive(true);
            // A texture from an earlier successful load is reused, so a repeated Init skips the
            // download and only replays the fade-in.
            if (this.image.texture == null)
            {
                var req = new HTTPRequest(new Uri(info.cover), false, HandleOnRequestFinishedDelegate);
                req.Send();
            }
            else
            {
                DG.Tweening.ShortcutExtensions46.DOFade(this.canvasGroup, 1, 0.4f);
                this.canvasGroup.blocksRaycasts = true;
                this.loadingIcon.SetActive(false);
                this.loaded = true;
            }
            this.title.text = info.app_name;
            this.data = info;
            // ButtonClick checks installation again at click time, so the click action follows the
            // current state even if this label is out of date.
            if (Manager.NativeCheckAppInstalled(this.data.schema))
            {

                this.buttonText.text = Localization.instance.GetLocalizedString("MoreAppOpen", "立即打开");
            }
            else
            {

                this.buttonText.text = Localization.instance.GetLocalizedString("MoreAppDownload", "现在下载");
            }
        }
        this.idx = index;
    }


    private void HandleOnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response)
    {
        // On a failed or unfinished request the card stays invisible with the spinner on, and
        // loaded stays false, so the next Init call downloads again.
        if (response == null || originalRequest.State != HTTPRequestStates.Finished)
        {
            if (null != response)
            {
                response.Dispose();
            }
            return;
        }

        if (response.DataAsTexture2D != null)
        {
            this.image.texture = response.DataAsTexture2D;
            DG.Tweening.ShortcutExtensions46.DOFade(this.canvasGroup, 1, 0.4f);
            this.canvasGroup.blocksRaycasts = true;
            this.loadingIcon.SetActive(false);
            this.loaded = true;
            response.Dispose();
        }
    }

    public void ButtonClick()
    {
        bool installed = false;
        if (Manager.NativeCheckAppInstalled(this.data.schema))
        {
            installed = true;
            Manager.NativeOpenApp(this.data.schema);
        }
        else
        {
            installed = false;
            Application.OpenURL(this.data.store);
        }
        MixpanelHelper.TrackEvent("vr跳转子app_点击安装子app按钮",
             new object[] { "app名称", this.data.app_name,"app展示位置",idx + 1,"是否已安装",installed });
    }
    #endregion
}
public class MoreAppData
{
    public int uid;
    public string app_id;
    public string app_name;
    public string cover;
    public string schema;
    public string store;
}
public class ClientConfig
{
    public bool push_notification;
    public bool cross_promotion_enable;
}
