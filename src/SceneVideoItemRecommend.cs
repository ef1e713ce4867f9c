/*
 * A recommended-video tile with the same show, hide and gaze cycle as the flank item, without the
 * sibling reordering or the background slide. Init checks the resized thumbnail URL and logs the
 * video instead of building a request when the URL is missing. The request is sent after Show's
 * fade-in and aborted on Hide. Clicking play hands this component itself to the list, not only its
 * VideoInfo.
 */
using BestHTTP;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class SceneVideoItemRecommend : SceneVideoItemBase
{
	public GazeActionUIButton gazeBG;
	public Text title;
	public RawImage thumbnail;
	public Button playButton;
	private TweenBtnSize sizeTween;//---------Controller for the item animation
	private TweenBtnOffset sizeOffset;
	public CanvasGroup canvasGroup;

	private VideoInfo info;
	private SceneVideoList videoList;
	private bool exited;
	private HTTPRequest thumbReq;
	private HTTPRequest creatorReq;

	//---- Animation delegates
	private SceneVideoItemShowDelegate onShowDelegate;
	private SceneVideoItemHideDelegate onHideDelegate;

	private float time = 0.2f;

	Color alpha0 = new Color( 0.5f , 0.5f , 0.5f , 0f );

	private void Awake()
	{
		// There is no RequireComponent here, so the GameObject must already carry a CanvasGroup
		// for Show and Hide to work.
		canvasGroup = GetComponent<CanvasGroup>();
		sizeTween = gazeBG.GetComponent<TweenBtnSize>();
		time = 0.2f;
		gazeBG.onGazeStart += OnGazeStart;
		gazeBG.onGazeExit += OnGazeExit;
		// The button and title stay hidden until a gaze lasts 0.2 s.
		if( playButton != null ) playButton.gameObject.SetActive( false );
		if( title != null ) title.gameObject.SetActive( false );
	}

	private void OnGazeStart()
	{
		exited = false;
		StartCoroutine( DoGazeShow() );
	}

	private void OnGazeExit()
	{
		if( playButton != null ) playButton.gameObject.SetActive( false );
		if( title != null ) title.gameObject.SetActive( false );
		exited = true;
	}

	private IEnumerator DoGazeShow()
	{
		yield return new WaitForSeconds( time );
		if( exited == false )
		{
            if (playButton != null)
                playButton.gameObject.SetActive(true);
            if (title != null)
                title.gameObject.SetActive(true);
		}
	}

	//------Init video item, wait to be shown
	public override void Init( VideoInfo videoInfo , SceneVideoList list )
	{
		// A null videoInfo only updates videoList; this class raises no onInit.
		if( videoInfo != null )
		{
			info = videoInfo;
			if( title ) title.text = videoInfo.title;
			if( thumbnail )
			{
				if( thumbnail.texture != null && thumbnail.texture != SceneUIController.instance.placeholder )
					Destroy( thumbnail.texture );
				thumbnail.texture = SceneUIController.instance.placeholder;// default thumbnail texture
				// A missing thumbnail_resized map, key or URL is logged along with the video JSON.
				if (videoInfo.thumbnail_resized == null || !videoInfo.thumbnail_resized.ContainsKey("url_normal_medium") || string.IsNullOrEmpty(videoInfo.thumbnail_resized["url_normal_medium"]))
				{
					Debug.Log("Thumbnail URL is Empty");
					Debug.Log(videoInfo.ToJson());
				}
				else
				{
					// The request is built but not sent until the show tween finishes.
					thumbReq = new HTTPRequest( new System.Uri( videoInfo.thumbnail_resized["url_normal_medium"] ) , ( request , response ) =>
					{
						OnThumbDownloadFinished( request , response );
					} );
				}
			}
		}
		videoList = list;
	}
	
	//---------get video info
	public override VideoInfo GetVideoInfo()
	{
		return info;
	}

	//------With canvasGroup alpha animation , wait to be shown
	public override float Show( SceneVideoItemShowDelegate showDelegate )
	{
		canvasGroup.blocksRaycasts = false;
		TweenCGAlpha.Tween( gameObject , 0.3f , 1 , OnShowTweenFinished );
		onShowDelegate = showDelegate;

		TweenScale.Tween( gameObject , 0.3f , new Vector3( 1.1F , 1.1F , 1.1F ) , Vector3.one , null );
		return 0.3f;
	}

	public override float Hide(SceneVideoItemHideDelegate hideDelegate)
	{
		// Always fades and shrinks, even when the item is already invisible.
		canvasGroup.blocksRaycasts = false;
		TweenCGAlpha.Tween(this.gameObject,0.3f,0f,OnHideTweenFinished);
		onHideDelegate = hideDelegate;
		TweenScale.Tween(this.gameObject, 0.3f, new Vector3(0.9F, 0.9F, 0.9F), null);
        return 0.3f;
	}
	
	void OnShowTweenFinished()
	{
		canvasGroup.blocksRaycasts = true;

		if( thumbReq != null ) thumbReq.Send();

		if( creatorReq != null ) creatorReq.Send();
		if( onShowDelegate != null ) onShowDelegate( this );
	}

	void OnHideTweenFinished()
	{
		// Aborts and drops pending requests so that a later Show sends nothing stale.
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
        if (onHideDelegate != null)
        {
            onHideDelegate(this);
        }
    }

	private void Update()
	{
	}

	void OnThumbDownloadFinished( HTTPRequest req , HTTPResponse res )
	{
		// Requests that did not finish, or that have no response, keep the placeholder.
		if( req.State != HTTPRequestStates.Finished || res == null )
		{
			return;
		}

		if( res.StatusCode == 200 )
		{
			Texture2D tex = res.DataAsTexture2D;
			// There is no size check: any texture from a 200 response is shown, fading in over 0.2
			// s.
			thumbnail.texture = tex;
			thumbnail.color = new Color(1,1,1,0);
			TweenAlpha.Tween( thumbnail.gameObject , 0.2f , 0 , 1 , null );
			res.Dispose();
			// The guard covers a field that may already be null, for example after Hide dropped
			// it.
			if(thumbReq!=null)
			{
				thumbReq.Dispose();
			}
			thumbReq = null;
		}
	}

	void OnCreatorImageDownloadFinished( HTTPRequest req , HTTPResponse res )
	{
		if( res != null && res.StatusCode == 200 )
		{
			// The decoded avatar is not used, since this tile has no creator image.
			Texture2D tex = res.DataAsTexture2D;
			res.Dispose();
			if(creatorReq!=null)
			{
				creatorReq.Dispose();
			}
			creatorReq = null;
		}
	}

	public void PlayVideoClick()
	{
		// Passes the item itself rather than its VideoInfo.
		videoList.PlayVideoFromItem(this);
	}
}
