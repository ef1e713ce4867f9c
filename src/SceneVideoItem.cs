/*
 * Shows one video as a gaze-driven list item with title, creator, description, thumbnail and
 * creator avatar, and asks its list to play that video. Init fills the texts, resets both images
 * to placeholders and builds the image requests without sending them. Show fades and scales the
 * item in, and only when that tween ends does it send the requests, so images load for items that
 * are actually shown. Hide fades the item out, then aborts and drops any requests before calling
 * the hide delegate. Gazing for the button tween's duration reveals the description, and the
 * exited flag keeps a late coroutine from revealing it after the gaze has left.
 */
using BestHTTP;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class SceneVideoItem : SceneVideoItemBase
{
	public GazeActionUIButton gazeBG; //-----------The unity UI button component that would trigger the item animation when gazed
	public Text title;
	public Text creator;
	public Text description;
	public RawImage thumbnail;
	public RawImage creatorImage;
	public Button playButton; //--------------The button for playing the video in the item
	private TweenBtnSize sizeTween;//---------Controller for the item animation
	private TweenBtnOffset sizeOffset;
	public CanvasGroup canvasGroup;

	private VideoInfo info;
	private SceneVideoList videoList;
	private bool exited;
	private DownloadStatus downloadStatus;
	private HTTPRequest thumbReq;
	private HTTPRequest creatorReq;

	//---- Animation delegates
	private SceneVideoItemShowDelegate onShowDelegate;
	private SceneVideoItemHideDelegate onHideDelegate;

	private float time = 0.2f;

	Color alpha0 = new Color( 0.5f , 0.5f , 0.5f , 0f );

	private void Awake()
	{
		// The CanvasGroup is guaranteed by RequireComponent. The gaze button must carry a
		// TweenBtnSize, because its duration becomes the delay before the description is revealed.
		canvasGroup = GetComponent<CanvasGroup>();
		sizeTween = gazeBG.GetComponent<TweenBtnSize>();
		time = sizeTween.duration;
		gazeBG.onGazeStart += OnGazeStart;
		gazeBG.onGazeExit += OnGazeExit;
	}

	private void Start()
	{
		if( description != null )
		{
			// The description is hidden through its renderer alpha rather than by deactivating it,
			// so it keeps its place in the layout.
			description.canvasRenderer.SetAlpha( 0f );
		}
	}

	private void OnGazeStart()
	{
		// Each gaze start launches its own coroutine, and clearing the flag first lets the newest
		// one reveal the description.
		exited = false;
		StartCoroutine( DoGazeShow() );
	}

	private void OnGazeExit()
	{
		if( description != null )
		{
			description.canvasRenderer.SetAlpha( 0f );
		}
		// A pending DoGazeShow is not stopped; it reads this flag when it wakes and then does
		// nothing.
		exited = true;
	}

	private IEnumerator DoGazeShow()
	{
		// Example: if the button tween lasts 0.2 s, the description appears 0.2 s after gaze
		// start, but only if no gaze exit happened in between.
		yield return new WaitForSeconds( time );
		if( exited == false )
		{
			if( description != null )
                description.canvasRenderer.SetAlpha(1f);
        }
	}

	//------Init video item, wait to be shown
	public override void Init( VideoInfo videoInfo , SceneVideoList list )
	{
		// With a null videoInfo the previous info and visuals stay, but videoList is still set and
		// onInit still fires with the stored info.
		if( videoInfo != null )
		{
			info = videoInfo;
			if( title )
            {
				title.text = videoInfo.title;
			}
			if (creator)
            {
				// When there is no user the creator text is empty. The profile itself is assumed
				// to be non-null.
				creator.text = videoInfo.user != null ? videoInfo.user.profile.name : string.Empty;
            }
			if( description )
            {
				description.text = videoInfo.info;
			}
			if (thumbnail)
            {
				// A texture from an earlier download is destroyed before the item is reused; the
				// shared placeholder is never destroyed.
				if( thumbnail.texture != null && thumbnail.texture != SceneUIController.instance.placeholder )
					Destroy( thumbnail.texture );
				thumbnail.texture = SceneUIController.instance.placeholder;// default thumbnail texture
                string thumbUrl = string.Empty;
                // The resized map is preferred, with url_normal_medium before url_normal. The
                // original map is read only when the resized map is null, not when the resized map
                // lacks both keys.
                if (videoInfo.thumbnail_resized != null)
                {
                    if (videoInfo.thumbnail_resized.ContainsKey("url_normal_medium"))
                        thumbUrl = videoInfo.thumbnail_resized["url_normal_medium"];
                    else if (videoInfo.thumbnail_resized.ContainsKey("url_normal"))
                        thumbUrl = videoInfo.thumbnail_resized["url_normal"];
                }
                else if (videoInfo.thumbnail != null)
                {
                    if (videoInfo.thumbnail.ContainsKey("url_normal_medium"))
                        thumbUrl = videoInfo.thumbnail["url_normal_medium"];
                    else if (videoInfo.thumbnail.ContainsKey("url_normal"))
                        thumbUrl = videoInfo.thumbnail["url_normal"];
                }

				// The request is only built here and is sent by OnShowTweenFinished. With no URL
				// the placeholder stays.
				if(!string.IsNullOrEmpty(thumbUrl))
                {
					thumbReq = new HTTPRequest(new System.Uri(thumbUrl), (HTTPRequest request, HTTPResponse response) =>
					{
						OnThumbDownloadFinished(request, response);
					});
				}
            }
			if(creatorImage != null)
            {
                // Any non-placeholder avatar is destroyed, and the texture stays null until a
                // download or the placeholder fills it.
                if(creatorImage.texture != SceneUIController.instance.userPlaceholder)
                    Destroy(creatorImage.texture);
                creatorImage.texture = null;
                // The small avatar is preferred; the full one is the fallback, and the placeholder
                // is used only when there is no user or neither URL is set.
                if(videoInfo.user == null || string.IsNullOrEmpty(videoInfo.user.profile.avatar_url_small))
                {
                    if(videoInfo.user != null && !string.IsNullOrEmpty(videoInfo.user.profile.avatar_url))
                        creatorReq = new HTTPRequest(new System.Uri(videoInfo.user.profile.avatar_url), HTTPMethods.Get, false, false, (HTTPRequest req, HTTPResponse res) =>
                        {
                            OnCreatorImageDownloadFinished(req, res);
                        });
                    else
                        creatorImage.texture = SceneUIController.instance.userPlaceholder;
                }
                else
                    creatorReq = new HTTPRequest(new System.Uri(videoInfo.user.profile.avatar_url_small), HTTPMethods.Get, false, false, (HTTPRequest req, HTTPResponse res) =>
                    {
                        OnCreatorImageDownloadFinished(req, res);
                    });
            }
		}
		// Set even for a null videoInfo, so PlayVideoClick always has a list to call.
		videoList = list;
		if( onInit != null )
			onInit( info );
	}

	//---------get video info
	public override VideoInfo GetVideoInfo()
	{
		return info;
	}
	
	//-----------get video mp4 link by resolution
	public List<VideoUrl> GetSceneResolutionList()
	{
		if( info != null )
		{
			return info.media;
		}
		else
			return null;
	}
	
	//------With canvasGroup alpha animation , wait to be shown
	public override float Show( SceneVideoItemShowDelegate showDelegate )
	{
		// Raycasts stay off during the fade so the item can't be gazed at or clicked while it
		// animates; OnShowTweenFinished turns them back on.
		canvasGroup.blocksRaycasts = false;
		TweenCGAlpha.Tween(this.gameObject, .3f,1f, OnShowTweenFinished);

		onShowDelegate = showDelegate;

		// Scales from 1.1 down to 1 while fading in. The returned 0.3 matches the tween length so
		// callers can wait for it.
		TweenScale.Tween(this.gameObject, 0.3f, new Vector3(1.1f, 1.1f, 1.1f), Vector3.one, null);
		return 0.3f;
	}

	public override float Hide(SceneVideoItemHideDelegate hideDelegate)
	{
        // An item that is already invisible skips the tween: the delegate fires at once and 0.1 is
        // returned instead of 0.3.
        if (canvasGroup.alpha == 0)
        {
            canvasGroup.blocksRaycasts = false;
            onHideDelegate = hideDelegate;
            if (onHideDelegate != null) onHideDelegate(this);
            return 0.1f;
        }
        else
        {
            canvasGroup.blocksRaycasts = false;
            TweenCGAlpha.Tween(this.gameObject, .3f, 0f, OnHideTweenFinished);
            onHideDelegate = hideDelegate;
            // Shrinks toward 0.9 while fading out.
            TweenScale.Tween(this.gameObject, 0.3f, new Vector3(0.9F, 0.9F, 0.9F), null);
            return 0.3f;
        }
	}
	
	void OnShowTweenFinished()
	{
		canvasGroup.blocksRaycasts = true;

		// Downloads start only once the fade-in completes.
		if( thumbReq != null ) thumbReq.Send();

		if( creatorReq != null ) creatorReq.Send();

		if( onShowDelegate != null ) onShowDelegate( this );
	}

	void OnHideTweenFinished()
	{
		// Pending requests are aborted and dropped. A later Show sends nothing until Init builds
		// new requests.
		if( thumbReq != null && ( thumbReq.State != HTTPRequestStates.Finished || thumbReq.State != HTTPRequestStates.Aborted ) )
		{
			thumbReq.Abort();
			thumbReq = null;
		}

		if( creatorReq != null && ( creatorReq.State != HTTPRequestStates.Finished || creatorReq.State != HTTPRequestStates.Aborted ) )
		{
			creatorReq.Abort();
			creatorReq = null;
		}

		if( onHideDelegate != null ) onHideDelegate( this );
	}

	private void Update()
	{
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
		// Hides the description again, so an item disabled while gazed at doesn't come back with
		// it showing.
		if(description != null)
            description.canvasRenderer.SetAlpha(0f);
    }
	
	void OnThumbDownloadFinished( HTTPRequest req , HTTPResponse res )
    {
        // Requests that did not finish, such as aborted ones, return here and keep the
        // placeholder.
        if (req.State != HTTPRequestStates.Finished || res == null)
        {
            return;
        }

        if (res != null && res.StatusCode == 200)
        {
            Texture2D tex = res.DataAsTexture2D;
            // The texture is applied only when neither side is 8 pixels; otherwise the placeholder
            // stays.
            if (tex.width != 8 && tex.height != 8)
            {
                thumbnail.texture = tex;
                // Starts fully transparent and fades to opaque over 0.2 s.
                thumbnail.color = new Color(1, 1, 1, 0);
                TweenAlpha.Tween(thumbnail.gameObject, 0.2f, 0, 1, null);
            }
            res.Dispose();
            // Clearing the field leaves Hide with no request to abort.
            thumbReq.Dispose();
            thumbReq = null;
        }
    }

    void OnCreatorImageDownloadFinished(HTTPRequest req, HTTPResponse res)
    {
        if (req.State != HTTPRequestStates.Finished || res == null)
        {
            return;
        }
        if (res != null && res.StatusCode == 200)
        {
            Texture2D tex = res.DataAsTexture2D;
            // The avatar is assigned directly, without a fade.
            creatorImage.texture = tex;
            res.Dispose();
            creatorReq.Dispose();
            creatorReq = null;
        }
    }

    public void PlayVideoClick()
	{
		// Passes the VideoInfo; the recommend item passes itself instead.
		videoList.PlayVideoFromItem( info );
	}

    void OnApplicationFocus(bool focus)
    {
    }
}
