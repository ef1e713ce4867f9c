/*
 * Runs the same lifecycle as the plain video item: Init builds a thumbnail request, Show fades the
 * item in and then sends it, and Hide fades the item out and aborts it. Gazing reveals the play
 * button and title instead of a description. Gaze start also moves the item to the last sibling so
 * it draws above its neighbours, and slides an info background down with DOTween. Gaze exit slides
 * the background back and hides the button and title at once.
 */
using BestHTTP;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( CanvasGroup ) )]
public class SceneVideoItemFlank : SceneVideoItemBase
{
	public GazeActionUIButton gazeBG;	//-----------The unity UI button component that would trigger the item animation when gazed
	public Text title;
	public RawImage thumbnail;
	public Button playButton;			//--------------The button for playing the video in the item
    public Image infoBg;
	private TweenBtnSize sizeTween;		//---------Controller for the item animation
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
    Color initBgCr = new Color( 0.4f , 0.4f , 0.4f , 1f );

	private void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		sizeTween = gazeBG.GetComponent<TweenBtnSize>();
		// The reveal delay is a fixed 0.2 s here, not the button tween's duration.
		time = 0.2f;
		gazeBG.onGazeStart += OnGazeStart;
		gazeBG.onGazeExit += OnGazeExit;
        // The button and title start hidden; DoGazeShow reveals them.
        if (playButton != null)
        	playButton.gameObject.SetActive( false );

		if( title != null ) title.gameObject.SetActive( false );
	}

	private void OnGazeStart()
	{
		exited = false;
		StartCoroutine( DoGazeShow() );
		// The last sibling is drawn on top in a UI canvas, so siblings don't cover the gazed item.
		transform.SetAsLastSibling();
        if (infoBg)
        {
            // Moves the background to local y -150 over 0.1 s; OnGazeExit moves it back to -72.
            infoBg.transform.DOLocalMoveY(-150f, 0.1f).SetEase(Ease.OutSine);
        }

	}

	private void OnGazeExit()
	{
        if (playButton != null)
        	playButton.gameObject.SetActive( false );
		if( title != null ) title.gameObject.SetActive( false );
        if (infoBg)
        {
            infoBg.transform.DOLocalMoveY(-72f, 0.1f).SetEase(Ease.OutSine);
        }
            
        exited = true;
    }

	private IEnumerator DoGazeShow()
	{
		// Example: the button and title appear 0.2 s after gaze start, unless exited became true
		// in between.
		yield return new WaitForSeconds( time );
		if( exited == false )
		{
            if (playButton != null)
            	playButton.gameObject.SetActive( true );
			if( title != null ) title.gameObject.SetActive( true );
		}
	}

	//------Init video item, wait to be shown
	public override void Init( VideoInfo videoInfo , SceneVideoList list )
	{
		if( videoInfo != null )
		{
			info = videoInfo;
			if( title ) title.text = videoInfo.title;
			if( thumbnail )
			{
				if( thumbnail.texture != null && thumbnail.texture != SceneUIController.instance.placeholder )
					Destroy( thumbnail.texture );
				thumbnail.texture = SceneUIController.instance.placeholder;// default thumbnail texture
				// Restores full opacity, because a finished download sets alpha to 0 before fading
				// in.
				thumbnail.color = Color.white;
                // Any exception while building the request, such as a null map, a missing
                // url_normal_medium key or a bad URI, is swallowed and the placeholder stays.
                try
                {
                	thumbReq = new HTTPRequest( new System.Uri( videoInfo.thumbnail_resized["url_normal_medium"] ) , ( request , response ) =>
					{
						OnThumbDownloadFinished( request , response );
					} );
                }
                catch (System.Exception)
                {
                	//ignore
                }
			}
		}
		videoList = list;
		// Unlike the plain item, onInit gets the argument itself, so a null videoInfo is passed on
		// as null.
		if( onInit != null )
			onInit( videoInfo );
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

        TweenScale.Tween(gameObject, 0.3f, new Vector3(1.1F, 1.1F, 1.1F), Vector3.one, null);
        return 0.3f;
	}

	public override float Hide(SceneVideoItemHideDelegate hideDelegate)
	{
		// Always runs the tween; there is no shortcut for an item that is already invisible.
		canvasGroup.blocksRaycasts = false;
		TweenCGAlpha.Tween( gameObject , 0.3f , 0 , OnHideTweenFinished );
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
		// Aborts and drops pending requests before the hide delegate runs.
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
	}
	
	void OnThumbDownloadFinished( HTTPRequest req , HTTPResponse res )
	{
		// Only a 200 response is used; the request state is not checked here.
		if( res != null && res.StatusCode == 200 )
		{
            Texture2D tex = res.DataAsTexture2D;
            if (tex != null)
            {
                // A texture that is exactly 8 by 8 is replaced by the placeholder. The 0.2 s
                // fade-in runs in both cases.
                if (tex.width == 8 && tex.height == 8)
                {
                    thumbnail.texture = SceneUIController.instance.placeholder;
                }
                else
                {
                    thumbnail.texture = tex;
                    thumbnail.color = new Color(1, 1, 1, 0);
                }
				TweenAlpha.Tween( thumbnail.gameObject , 0.2f , 0 , 1 , null );
			}
			res.Dispose();
			thumbReq.Dispose();
			thumbReq = null;
		}
	}

    void OnCreatorImageDownloadFinished(HTTPRequest req, HTTPResponse res)
    {
        if (res != null && res.StatusCode == 200)
        {
            Texture2D tex = res.DataAsTexture2D;
            // The decoded avatar is not used, since this item has no creator image.
            res.Dispose();
            creatorReq.Dispose();
            creatorReq = null;
        }
    }

    public void PlayVideoClick()
	{
		// Hands the stored VideoInfo to the list.
		videoList.PlayVideoFromItem( info );
	}
}
