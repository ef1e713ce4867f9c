/*
 * Loads a list of videos and shows it a page at a time across the child item slots. The list comes
 * either from an info server path or from a list handed in. A server load hides the slots, fetches
 * the JSON, parses it off the main thread, and then calls DoShow. DoShow counts the pages, sets up
 * the page and arrow buttons, and starts a staggered refresh in which each hidden slot is refilled
 * from videoInfoList for the current page. Paging, swipes and page buttons change currentPage and
 * rerun that refresh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using BestHTTP;
using U3D.Threading.Tasks;

public class SceneVideoList : MonoBehaviour {
    /// <summary>
    /// Replaced in Awake by every SceneVideoItemBase among the children, inactive ones included, in
    /// hierarchy order; slot i shows entry currentPage * items.Length + i.
    /// </summary>
    public SceneVideoItemBase[] items;
    public Button nextPageButton;
    public Button prevPageButton;
    public Button nextBtnCenterAbove;		//center video top up the button
    public Button prevBtnCenterAbove;		//center video top up the button
    public ScenePageSel scenepagesel;		//Selected page button
    public CanvasGroup pageButtonsRoot;
    public ScenePageButton[] pageButtons;
    public SceneVideoListApiType apiType = SceneVideoListApiType.Info;
    public int thumbResizeWidth = 640;
    public int thumbResizeHeight = 360;
    public string initialApi;
    public bool refreshAfterCancelDownload = false;
    public GameObject errorPanel;

    public PlayVideoSource sourceType;

    /// <summary>
    /// Set only by Open with a list, so Refresh can restore that list; an HTTP load clears it.
    /// </summary>
    List<VideoInfo> refVideoInfoList = null;
    List<VideoInfo> videoInfoList = new List<VideoInfo>();
    /// <summary>
    /// Zero-based; maxPage is the zero-based last page and is -1 when there are no videos.
    /// </summary>
    int currentPage = 0;
    int maxPage = 0;
    bool refreshFinished = true;

    string infoApi;
    /// <summary>
    /// Raw path of the last Open call, without the resize query, used by OnEnable to reload.
    /// </summary>
    string lastApi = string.Empty;

    bool opened = false;
    /// <summary>
    /// When set, DoShow counts pages from its total_count instead of the loaded list.
    /// </summary>
    Pagination pagination;

    HTTPRequest req;
    HTTPRequest lastReq;
    ApiDataProtocol<List<VideoInfo>> apiData = new ApiDataProtocol<List<VideoInfo>>();

    void Awake() {
        if (errorPanel) {
            errorPanel.gameObject.SetActive(false);
        }
        items = GetComponentsInChildren<SceneVideoItemBase>(true);
    }

	void Start () {

        // Only LAN reachability (Wi-Fi or cable) continues; otherwise a notice is shown, the page
        // buttons are hidden, and no list is loaded or swipe hooked.
        if (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            HUDCanvas.instance.ShowHUDInfo("No Wifi Connectivity. \nPlease Use In Wifi Environment", 3);
            pageButtonsRoot.alpha = 0;
            pageButtonsRoot.blocksRaycasts = false;
            return;
        }
        Open(initialApi);
        
        // Swipes from an optional ControllerResponder on the same object page the list through
        // OnScroll.
        ControllerResponder responder = GetComponent<ControllerResponder>();
        if (responder) {
            responder.onSwipe += OnScroll;
        }
	}

    void OnEnable()
    {
        // Reloads the last path when the object was disabled before its load finished.
        if (!opened && !string.IsNullOrEmpty(lastApi))
        {
            Open(lastApi);
            Debug.Log("OnEnable Open API: " + lastApi);
        }
    }

    void OnDisable()
    {
        // Only an unfinished load is aborted, and the loading indicator is released for this
        // owner.
        if (!opened && req != null)
        {
            req.Abort();
            HUDCanvas.instance.SetLoadingFinish(this);
        }
    }

    public void Open(string infoPath)
    {
        // An empty or null path is ignored and the current list stays.
        if (string.IsNullOrEmpty(infoPath)) {
            return;
        }
        lastApi = infoPath;

        HUDCanvas.instance.SetLoadingStart(this);

        // Slots vanish at once here; DoOpen then runs their Hide animations as well.
        foreach (SceneVideoItemBase i in items)
        {
            CanvasGroup c = i.gameObject.GetComponent<CanvasGroup>();
            if (c != null)
            {
                c.alpha = 0;
                c.blocksRaycasts = false;
            }

        }

        gameObject.SetActive(true);
        // Cleared after the object is active, so OnDisable aborts this load and OnEnable reopens it
        // until DoShow sets it again.
        opened = false;
        // Adds the thumbnail size to the query: with the default sizes, /videos becomes
        // /videos?resize=640x360 and /videos?tag=a becomes /videos?tag=a&resize=640x360.
        if (infoPath.Contains("?")) {
            infoApi = infoPath + "&resize=" + thumbResizeWidth + "x" + thumbResizeHeight;
        } else {
            infoApi = infoPath + "?resize=" + thumbResizeWidth + "x" + thumbResizeHeight;
        }

        DoOpen(infoApi);
        
    }

    public void Open(List<VideoInfo> list) {

        // Cancels any pending server load so that its callback, which ignores aborted requests,
        // cannot replace the given list.
        opened = false;

        if (req != null) {
            if (req.State == HTTPRequestStates.Initial || req.State == HTTPRequestStates.Processing || req.State == HTTPRequestStates.Queued) {
                req.Abort();
                HUDCanvas.instance.SetLoadingFinish(this);
            }
            req.Dispose();
            req = null;
        }

        StartCoroutine(DoOpenWithList(list));
    }

    void DoOpen(string infoPath) {
        if (errorPanel) {
            errorPanel.SetActive(false);
        }
        pageButtonsRoot.alpha = 0;
        pageButtonsRoot.blocksRaycasts = false;

        // Clears the handed-in list so Refresh shows the server result instead.
        refVideoInfoList = null;

        float time = 0;
        for (int i = 0; i < items.Length; i++) {
            time += items[i].Hide();
        }

        // Only one request is kept: an unfinished one is aborted and the earlier one disposed
        // before the new one is made.
        if (req != null) {
            if (req.State == HTTPRequestStates.Initial || req.State == HTTPRequestStates.Processing || req.State == HTTPRequestStates.Queued) {
                req.Abort();
            }
            req.Dispose();
            req = null;
        }

        req = new HTTPRequest(new System.Uri(Manager.instance.infoServerUrl + infoPath), false, true, HTTPCallback);
        req.Send();
    }

    /// <summary>
    /// Appends a page only when the list does not already reach it: for page 3 with 10 per page, a
    /// list of 20 grows and a list of 25 is left alone.
    /// </summary>
    void ApiDataCallback(bool success, int page, int per, Pagination p, List<VideoInfo> data) {
        if (!success) {
            if (errorPanel) {
                errorPanel.gameObject.SetActive(true);
            }
            return;
        }
        pagination = p;
        if (videoInfoList.Count <= (page - 1) * per) {
            videoInfoList.AddRange(data);
        }
    }

    void HTTPCallback(HTTPRequest req, HTTPResponse res) {
        // Aborted requests also call back and are ignored; one that failed to connect shows the
        // error panel. Only a finished request is parsed.
        if (req.State != HTTPRequestStates.Finished) {
            if (req.State != HTTPRequestStates.Aborted) {
                ErrorHandling(req);
            }
            return;
        }
        if (!Manager.instance.HTTPCheck(req, res)) {
            ErrorHandling(req);
            return;
        }

        if (apiType == SceneVideoListApiType.Info || apiType == SceneVideoListApiType.VideoList) {
            // Info and VideoList responses carry the videos directly in data; parsing runs on a
            // worker task, and the result is applied on the main thread because DoShow changes
            // Unity objects.
            Task<JsonData<List<VideoInfo>>>.Run(() => FastJson.Deserialize<JsonData<List<VideoInfo>>>(res.DataAsText)).ContinueInMainThreadWith(t => {
                videoInfoList.Clear();
                videoInfoList.AddRange(t.Result.data);
                currentPage = 0;
                DoShow();
                HUDCanvas.instance.SetLoadingFinish(this);
            });
        }
        else if (apiType == SceneVideoListApiType.PlayList) {
            // PlayList responses wrap the videos in a Playlist, so only its videos are kept.
            Task<JsonData<Playlist>>.Run(() => FastJson.Deserialize<JsonData<Playlist>>(res.DataAsText)).ContinueInMainThreadWith(t => {
                videoInfoList.Clear();
                videoInfoList.AddRange(t.Result.data.videos);
                currentPage = 0;
                DoShow();
                HUDCanvas.instance.SetLoadingFinish(this);
            });
        }
    }

    /// <summary>
    /// Hides the slots one after another 0.1 s apart, then waits out what remains of their summed
    /// hide times before showing the list.
    /// </summary>
    IEnumerator DoOpenWithList(List<VideoInfo> list) {
        if (errorPanel) {
            errorPanel.SetActive(false);
        }
        float t = 0;
        for (int i = 0; i < items.Length;i++ ) {
            t += items[i].Hide();
            // Each 0.1 s step is taken off the total: three slots hiding for 0.5 s each leave a
            // final wait of 1.5 - 0.3 = 1.2 s.
            yield return new WaitForSeconds(0.1f);
            t -= 0.1f;
        }
        yield return new WaitForSeconds(t);

        if (list != null) {
            refVideoInfoList = list;
            videoInfoList.Clear();
            videoInfoList.AddRange(list);
            currentPage = 0;
            DoShow();
        }

        opened = true;
    }

    public void Hide() {
        StartCoroutine(DoHide());
    }
    IEnumerator DoHide() {
        float t = 0;
        for (int i = 0; i < items.Length; i++) {
            t += items[i].Hide();
            yield return new WaitForSeconds(0.1f);
            t -= 0.1f;
        }
        yield return new WaitForSeconds(t);
    }

    public void HideImmediately(){
        for (int i = 0; i < items.Length; i++) {
            CanvasGroup c = items[i].gameObject.GetComponent<CanvasGroup>();
            if (c != null) {
                c.alpha = 0;
                c.blocksRaycasts = false;
            }
        }
    }

    void DoShow() {
        if (pagination == null) {
            // Counts pages from zero: 23 videos over 6 slots give ceil(3.83) - 1 = 3. An empty
            // list gives -1, which hides every page button and leaves each slot unfilled.
            maxPage = Mathf.CeilToInt((float)videoInfoList.Count / (float)items.Length) - 1;
        } else {
            maxPage = Mathf.CeilToInt((float)pagination.total_count / (float)items.Length) - 1;
        }

        if (currentPage > maxPage) {
            currentPage = maxPage;
        }

        for (int i = 0; i < pageButtons.Length; i++) {
            // The first maxPage + 1 page buttons are shown and numbered from 1; the rest are
            // hidden.
            if (i <= maxPage) {
                pageButtons[i].gameObject.SetActive(true);
                pageButtons[i].Init(this, i + 1);
                if (scenepagesel != null ) {
                    scenepagesel.Init(currentPage);
                }
            }
            else {
                pageButtons[i].gameObject.SetActive(false);
            }
        }

        // With a single page or none, all arrow buttons are disabled; otherwise only next and its
        // centre copy are enabled.
        if (maxPage < 1) {
            nextPageButton.interactable = false;
            prevPageButton.interactable = false;
            nextPageButton.image.raycastTarget = false;
            prevPageButton.image.raycastTarget = false;
            if (nextBtnCenterAbove) {
                nextBtnCenterAbove.interactable = false;
                nextBtnCenterAbove.image.raycastTarget = false;
            }
            if (prevBtnCenterAbove) {
                prevBtnCenterAbove.interactable = false;
                prevBtnCenterAbove.image.raycastTarget = false;
            }
        }
        else {
            nextPageButton.interactable = true;
            nextPageButton.image.raycastTarget = true;
            prevPageButton.interactable = false;
            prevPageButton.image.raycastTarget = false;
            if (nextBtnCenterAbove) {
                nextBtnCenterAbove.interactable = true;
                nextBtnCenterAbove.image.raycastTarget = true;
            }
            if (prevBtnCenterAbove) {
                prevBtnCenterAbove.interactable = false;
                prevBtnCenterAbove.image.raycastTarget = false;
            }
        }

        pageButtonsRoot.alpha = 0.7f;
        pageButtonsRoot.blocksRaycasts = true;

        StartCoroutine(DoRefreshItemsNext());
        opened = true;
        
    }

    /// <summary>
    /// Hides the slots in order 0.1 s apart, passing OnItemHide so each slot is refilled for the
    /// current page; the final wait covers the remaining hide time.
    /// </summary>
    IEnumerator DoRefreshItemsNext() {
        float t = 0;
        refreshFinished = false;
        for (int i = 0; i < items.Length; i++) {
            t += items[i].Hide(OnItemHide);
            yield return new WaitForSeconds(0.1f);
            t -= 0.1f;
        }
        yield return new WaitForSeconds(t);
        refreshFinished = true;
    }

    IEnumerator DoRefreshItemsPrev() {
        refreshFinished = false;
        // Runs the slots in reverse and waits a fixed 1 s instead of summing hide times.
        for (int i = items.Length - 1; i >= 0;i-- ) {
            items[i].Hide(OnItemHide);
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(1f);
        refreshFinished = true;
    }

    void OnItemHide(SceneVideoItemBase item) {
        if (item != null) {
            int i = GetSceneVideoItemIndex(item);
            if (i > -1) {
                // Maps slot to list entry: on page 2 with 6 slots, slot 4 shows entry 16. Entries
                // past the end leave the slot hidden on a short last page.
                int idx = currentPage * items.Length + i;
                if (idx >= 0 && idx < videoInfoList.Count) {
                    item.Init(videoInfoList[idx], this);
                    item.Show();
                }
            }
        }
    }

    void HTTPLoadDataPage(int page) {
        // Async HTTPCallback is not really use now. because of we need to show next page when ready
        HTTPRequest req = new HTTPRequest(new System.Uri(infoApi + "page=" + page), false, false, (request, response) => { });
    }

    void UpdatePageButtons(){
        // Next is disabled on the last page; previous is enabled whenever the page is past the
        // first.
        if (currentPage == maxPage) {
            nextPageButton.interactable = false;
            nextPageButton.image.raycastTarget = false;
            if (nextBtnCenterAbove) {
                nextBtnCenterAbove.interactable = false;
                nextBtnCenterAbove.image.raycastTarget = false;
            }
        }
        else {
            nextPageButton.interactable = true;
            prevPageButton.interactable = true;
            nextPageButton.image.raycastTarget = true;
            prevPageButton.image.raycastTarget = true;
            if (nextBtnCenterAbove) {
                nextBtnCenterAbove.interactable = true;
                nextBtnCenterAbove.image.raycastTarget = true;
            }
            if (prevBtnCenterAbove) {
                prevBtnCenterAbove.interactable = true;
                prevBtnCenterAbove.image.raycastTarget = true;
            }
        }
        if (currentPage > 0) {
            prevPageButton.interactable = true;
            prevPageButton.image.raycastTarget = true;
            if (prevBtnCenterAbove) {
                prevBtnCenterAbove.interactable = true;
                prevBtnCenterAbove.image.raycastTarget = true;
            }
        }
        else {
            prevPageButton.interactable = false;
            prevPageButton.image.raycastTarget = false;
            if (prevBtnCenterAbove) {
                prevBtnCenterAbove.interactable = false;
                prevBtnCenterAbove.image.raycastTarget = false;
            }
        }
        // pageButton Number Update
        if (maxPage >= pageButtons.Length && currentPage > pageButtons.Length / 2 && currentPage < maxPage - pageButtons.Length / 2) {
            for (int i = 0; i < pageButtons.Length; i++) {
                pageButtons[i].Init(this, currentPage - pageButtons.Length / 2 + 1 + i);
            }
        }
        // page number Update
        if (scenepagesel != null) {
            scenepagesel.RefreshPageSelect(currentPage);
        }
        
    }

    public void NextPage() {
        // Does nothing on the last page; the buttons are updated before the slots refresh.
        if (currentPage >= maxPage) {
            return;
        }

        currentPage++;
        if (currentPage > maxPage) {
            currentPage = maxPage;
        }

        UpdatePageButtons();

        // After refresh Buttons 
        StartCoroutine(DoRefreshItemsNext());
    }

    public void PrevPage() {
        // Does nothing on the first page; going back refreshes the slots in reverse order.
        if (currentPage <= 0) {
            return;
        }
        currentPage--;

        if (currentPage < 0) {
            currentPage = 0;
        }
        UpdatePageButtons();
        // After refresh Buttons 
        StartCoroutine(DoRefreshItemsPrev());
    }

    public void GoToPage(int page) {
        // Takes a one-based page and ignores pages out of range. The refresh direction follows
        // whether the target is after or before the current page, and there is no refresh for the
        // same page.
        int p = page - 1;
        if (p >= 0 && p <= maxPage) {
            if (p > currentPage) { // next
                currentPage = p;
                StartCoroutine(DoRefreshItemsNext());
            }
            else if (p < currentPage) { // prev
                currentPage = p;
                StartCoroutine(DoRefreshItemsPrev());
            }
            UpdatePageButtons();
        }
        
    }

    int GetSceneVideoItemIndex(SceneVideoItemBase item) {
        for (int i = 0; i < items.Length; i++) {
            if (items[i] == item) {
                return i;
            }
        }
        return -1;
    }

    public void PlayVideoFromItem(VideoInfo info) {
        // Stops a visible player first, then makes the whole loaded list the playlist.
        if (PlayerUIController.instance != null && PlayerUIController.instance.gameObject.activeInHierarchy) {
            PlayerUIController.instance.StopPlaying();
        }
        PlaylistManager.instance.UpdatePlaylistWithList(videoInfoList);
        Manager.instance.StartPlayerWithTransition(info, 1);
        // Reports the view with its source; for Video sources it also sends the video the player
        // holds, if the player has started before, as from_id.
        if (sourceType != PlayVideoSource.None) {
            // The PUT goes to infoServerUrl/videos/{video_id}/view, and its response is not
            // handled.
            HTTPRequest req = new HTTPRequest(new System.Uri(Manager.instance.infoServerUrl + "/videos/" + info.video_id + "/view"), HTTPMethods.Put, false, true, (request, response) => {

            });
            req.AddField("from_type", sourceType.ToString());
            if (sourceType == PlayVideoSource.Video && PlayerUIController.instance != null) {
                VideoInfo parent = PlayerUIController.instance.GetCurrentVideoInfo();
                if (parent != null) {
                    req.AddField("from_id", parent.video_id.ToString());
                }
            }
            req.Send();
        }
        
    }

    public void PlayVideoFromItem(SceneVideoItemBase item) {
        VideoInfo info = item.GetVideoInfo();
        // A missing VideoInfo is only logged and is still passed to the player.
        if (info == null) {
            Debug.Log("VideoInfo in SceneVideoItem is NULL");
        }
        // Recommended items leave the current playlist as it is; other items replace it with the
        // loaded list.
        if (item is SceneVideoItemRecommend) {
        }
        else {
            PlaylistManager.instance.UpdatePlaylistWithList(videoInfoList);
        }
        Manager.instance.StartPlayerWithTransition(info, 1);
    }

    public void HideButton() {
        if (nextBtnCenterAbove) {
            nextBtnCenterAbove.gameObject.SetActive(false);
        }
        if (prevBtnCenterAbove) {
            prevBtnCenterAbove.gameObject.SetActive(false);
        }
    }

    public void OnScroll(Vector2 delta) {
        // A swipe with negative x goes to the next page and positive x to the previous one; zero
        // does nothing.
        if (delta.x < 0) {
            NextPage();
        }
        else if (delta.x > 0) {
            PrevPage();
        }
    }
    public void Refresh() {
        // A handed-in list is restored first; after an HTTP load, the current list is shown again
        // as is.
        if (refVideoInfoList != null) {
            videoInfoList.Clear();
            videoInfoList.AddRange(refVideoInfoList);
        }
        DoShow();
    }

    /// <summary>
    /// Clears loading, hides every slot and shows the error panel; the request is kept for retry
    /// only when an error panel exists.
    /// </summary>
    void ErrorHandling(HTTPRequest req) {
        HUDCanvas.instance.SetLoadingFinish(this);
        for (int i = 0; i < items.Length; i++) {
            items[i].Hide();
        }
        if (errorPanel) {
            errorPanel.gameObject.SetActive(true);
            lastReq = req;
        }

    }

    /// <summary>
    /// Sends the kept request again once and forgets it; the panel is hidden either way.
    /// </summary>
    public void RetryButtonClick() {
        errorPanel.gameObject.SetActive(false);
        if (lastReq != null) {
            lastReq.Send();
            lastReq = null;
        }
    }
}

/// <summary>
/// Selects how HTTPCallback reads the response: Info and VideoList as a list in data, PlayList as a
/// Playlist with videos.
/// </summary>
public enum SceneVideoListApiType
{
    Info,
    PlayList,
    VideoList,
}

/// <summary>
/// Sent as from_type when a view is reported, so the names are the API's values.
/// </summary>
public enum PlayVideoSource
{
    None,
    Video,
}
