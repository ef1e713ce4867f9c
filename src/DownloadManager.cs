using UnityEngine;
using System.Collections.Generic;
using System.IO;
using BestHTTP;
using System;

/// <summary>
/// Downloadmanager class
/// Handles all the downloads
/// </summary>
public class DownloadManager : MonoBehaviour
{
	/// <summary>
	/// True if the download manager is busy 
	/// </summary>
	public bool running;
	/// <summary>
	/// The items that wait/are being downloaded
	/// </summary>
	public List<DownloadItem> items;

	/// <summary>
	/// Head of the queue that is being fetched, or null when idle; IsDownloading and the progress
	/// getters compare against its video_id.
	/// </summary>
	private DownloadItem currentDownloadingItem;
	private List<VideoInfo> downloadedInfoList;
	/// <summary>
	/// The one request in flight for the current item; when it is null, LateUpdate starts a new
	/// chain with TryDownload.
	/// </summary>
	private HTTPRequest request;
	/// <summary>
	/// Fraction from 0 to 1 of the current item's video bytes written so far.
	/// </summary>
	private float progress;
	/// <summary>
	/// Content-length of the latest streamed video response; it stays 0 until the first video
	/// header arrives.
	/// </summary>
	private long totalBytes;
	/// <summary>
	/// Once set, LateUpdate stops the queue and reports Error every frame until StartDownload
	/// clears the flag.
	/// </summary>
	private bool error;

	/// <summary>
	/// Delegate that is called when starting the download, can be used to show a loading icon.
	/// </summary>
	public OnDownloadStartDelegate downloadStartDelegate;
	/// <summary>
	/// The delegate that triggers on download progress.
	/// </summary>
	public OnDownloadProgressDelegate downloadProgressDelegate;
	/// <summary>
	/// The delegate that triggers on download finished.
	/// </summary>
	public OnDownloadFinishedDelegate downloadFinishedDelegate;

	/// <summary>
	/// Set whenever a new request is sent, so the first fragment batch truncates the target file;
	/// cleared after that batch is written.
	/// </summary>
	private bool first = false;
	/// <summary>
	/// Bytes per streamed fragment, used as StreamFragmentSize for every video request.
	/// </summary>
	private int fragmentSize = 4096;
    /// <summary>
    /// Singleton instance of this manager
    /// </summary>
    public static DownloadManager instance = null;
	/// <summary>
	/// Awake runs before Start, so other components can reach instance in their own Start.
	/// </summary>
	private void Awake()
	{
		instance = this;
	}
	/// <summary>
	/// The queue and the downloaded list must both be loaded before StartDownload reads items and
	/// before AddDownload's duplicate checks run.
	/// </summary>
	private void Start()
	{
		currentDownloadingItem = null;
		LoadDownloadInfo();
		LoadDownloadedVideoInfo();
		StartDownload ();
	}
	/// <summary>
	/// Starts the download queue
	/// </summary>
	public void StartDownload()
	{
		error = false;
		// Only marks the head as current; no request is sent here. The next LateUpdate finds
		// request null and calls TryDownload. Clearing error also unfreezes LateUpdate, even when
		// the queue is empty.
		if (items.Count > 0 && !items[0].finished)
		{
			currentDownloadingItem = items[0];
			running = true;
		}
	}
	/// <summary>
	/// Saves the queue as it stands, including the unfinished current item, so it is resumed on the
	/// next Start.
	/// </summary>
	void OnApplicationQuit()
	{
		if (request != null) {
			// Detached first, so the abort does not drop the item being fetched from the saved queue.
			request.Callback = null;
			request.Abort();
		}
		SaveDownloadInfo ();
	}
	/// <summary>
	/// Loads in the download queue info
	/// </summary>
	void LoadDownloadInfo()
	{
        // SaveDownloadInfo writes this file when the app quits and when an item finishes.
        string path = Application.persistentDataPath + "/queue.info";
		// A missing file gives an empty queue; a read or parse failure is logged and also gives an
		// empty queue.
		try{
			if(File.Exists(path)){
				items = FastJson.Deserialize<List<DownloadItem>> (File.ReadAllText (path));
                // Byte counts restart at zero because the resumed video request sets first, and
                // ProcessFragments then deletes the partial file and rewrites it from the start.
                for (int i = 0; i < items.Count; i++)
                {
                    items[i].downloaded = 0;
                }
			}else{
				items = new List<DownloadItem>();
			}

		}catch(Exception e){
			Debug.Log(e.Message);
			Debug.Log(e.StackTrace);
			items = new List<DownloadItem>();
		}
    }
    /// <summary>
    /// Returns early on a successful parse; a missing file or a failed parse (which is logged)
    /// falls through to an empty list.
    /// </summary>
    void LoadDownloadedVideoInfo()
    {
        if (File.Exists(VideoInfoPath()))
        {
            try
            {
                string downloadStr = File.ReadAllText(VideoInfoPath());
                downloadedInfoList = FastJson.Deserialize<List<VideoInfo>>(downloadStr);
                return;
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
                Debug.Log(ex.StackTrace);
            }
        }
        downloadedInfoList = new List<VideoInfo>();
	}
	/// <summary>
	/// Saves the downloaded video info to the phone.
	/// </summary>
	public void SaveDownloadedVideoInfo()
	{
        // This throws if the downloads folder does not exist yet. The folder is created when a
        // thumbnail, avatar or video of a download is saved.
        File.WriteAllText(VideoInfoPath(), FastJson.Serialize(downloadedInfoList));
	}
	/// <summary>
	/// Adds the download from the given video info and resolution.
	/// </summary>
	/// <param name="info">Info.</param>
	/// <param name="resolution">Resolution.</param>
	public void AddDownload(VideoInfo info, int resolution)
	{
		// A video is added at most once. Calls for an id that is already downloaded, currently
		// downloading or already in the queue are ignored.
		if (IsDownloaded(info.uid))
			return;
		if (IsDownloading(info.uid))
			return;
		if (IsDownloadQueued(info.uid))
			return;

		DownloadItem item = new DownloadItem();
		item.Init (info, resolution);
		// The new item goes to the end of the queue; it is not saved until SaveDownloadInfo runs
		// on quit or when an item finishes.
		items.Add (item);
	}
	void SaveDownloadInfo()
	{
		// Serializes the whole queue, including the current item at index 0 and its finished flag.
		File.WriteAllText(Application.persistentDataPath + "/queue.info", FastJson.Serialize(items));
	}

    /// <summary>
    /// The same video_id always gives the same stem, so the ".mp4", ".jpg" and "u.jpg" files of a
    /// video sit side by side, and a new download overwrites the old files. The stem comes from
    /// MD5.Md5Sum of the id with a fixed suffix appended.
    /// </summary>
    string GetLocalFileNameNoExt(int video_id)
    {
        return "/downloads/" + MD5.Md5Sum(video_id.ToString() + "veerdownloads");
    }
	/// <summary>
	/// Linear scan by uid over the finished list.
	/// </summary>
	bool IsDownloaded(int video_id){
		for (int i = 0; i < downloadedInfoList.Count; i++) {
			if(downloadedInfoList[i].uid == video_id)
				return true;
		}
		return false;
	}
	/// <summary>
	/// True only for the current item, whether it is fetching its thumbnail, its avatar or its
	/// video.
	/// </summary>
	bool IsDownloading(int video_id)
	{
		if (currentDownloadingItem == null)
			return false;
		if (currentDownloadingItem.video_id == video_id)
			return true;
		return false;
	}
	/// <summary>
	/// Also matches the current item, because it stays at items[0] until LateUpdate removes it.
	/// </summary>
	bool IsDownloadQueued(int video_id)
	{
		for(int i = 0; i < items.Count; i++){
			if(items[i].video_id == video_id)
				return true;
		}

		return false;
	}
    string DownloadedPath(int video_id)
    {
        return Application.persistentDataPath + GetLocalFileNameNoExt(video_id) + ".mp4";
    }
    string DownloadedThumbnailPath(int video_id)
    {
        return Application.persistentDataPath + GetLocalFileNameNoExt(video_id) + ".jpg";
    }
    string DownloadedUserAvatarPath(int video_id)
    {
        return Application.persistentDataPath + GetLocalFileNameNoExt(video_id) + "u.jpg";
    }
	string DownloadingPath(int video_id)
	{
		return Application.persistentDataPath + GetLocalFileNameNoExt(video_id) + ".down";
	}
    /// <summary>
    /// Lives inside the downloads folder, so it can only be written once that folder exists.
    /// </summary>
    string VideoInfoPath()
    {
        return Application.persistentDataPath + "/downloads" + "/veerdownloads.info";
    }
	/// <summary>
	/// Gets a list of all downloaded videos.
	/// </summary>
	/// <returns>List of downloaded videos.</returns>
	public List<VideoInfo> GetDownloadedVideoList()
	{
		return downloadedInfoList;
	}
    public void RemoveFromDownloadedWithIndex(int index)
    {
        if (index >= 0 && index < downloadedInfoList.Count)
        {
			File.Delete(downloadedInfoList[index].media [0].url.Replace("file://", String.Empty));
            if (downloadedInfoList[index].thumbnail.ContainsKey("url_normal_medium"))
                File.Delete(downloadedInfoList[index].thumbnail["url_normal_medium"].Replace("file://", String.Empty));
            if(!String.IsNullOrEmpty(downloadedInfoList[index].user.profile.avatar_url_small))
                File.Delete(downloadedInfoList[index].user.profile.avatar_url_small.Replace("file://", String.Empty));
            downloadedInfoList.RemoveAt(index);
            SaveDownloadedVideoInfo();
        }
    }
    /// <summary>
    /// Finds the first entry with a matching uid and removes it together with its files; an unknown
    /// uid does nothing.
    /// </summary>
    public void RemoveFromDownloaded(VideoInfo info)
    {
        int index = -1;
        for (int i = 0; i < downloadedInfoList.Count; i++)
            if (downloadedInfoList[i].uid == info.uid)
            {
                index = i;
                break;
            }
        if (index > -1)
        {
            RemoveFromDownloadedWithIndex(index);
        }
    }
    /// <summary>
    /// Copies the video info to a new object
    /// </summary>
    /// <param name="info">Info.</param>
    VideoInfo CopyVideoInfo(VideoInfo info)
    {
        // Builds new category, tag, thumbnail-dictionary, user and profile objects, so later edits
        // to the copy leave the source untouched. urls starts empty. avatar_url_small is not
        // copied here; OnDownloadRequestFinished sets it on the copy.
        VideoInfo newInfo = new VideoInfo();
        newInfo.uid = info.uid;
        newInfo.video_id = info.video_id;
        newInfo.title = info.title;
        newInfo.info = info.info;
        newInfo.is_stereo = info.is_stereo;
        newInfo.duration = info.duration;
        newInfo.like_count = info.like_count;
        newInfo.have_i_liked = info.have_i_liked;
        newInfo.comment_count = info.comment_count;
        newInfo.view_count = info.view_count;
        newInfo.categories = new List<VideoCategoryInfo>();
        if (info.categories != null)
        {
            for (int i = 0; i < info.categories.Count; i++)
            {
                VideoCategoryInfo cat = new VideoCategoryInfo();
                cat.name = info.categories[i].name;
                cat.tags = new List<VideoTagInfo>();
                if (info.categories[i].tags != null)
                    foreach (VideoTagInfo tag in info.categories[i].tags)
                    {
                        VideoTagInfo tag1 = new VideoTagInfo();
                        tag1.name = tag.name;
                        tag1.uid = tag.uid;
                        cat.tags.Add(tag1);
                    }
                cat.thumbnail = info.categories[i].thumbnail;
                cat.uid = info.categories[i].uid;
                newInfo.categories.Add(cat);
            }
        }
        newInfo.media = new List<VideoUrl>();
        for (int i = 0; i < info.media.Count; i++)
        {
            VideoUrl url = new VideoUrl();
            url.resolution = info.media[i].resolution;
            url.name = info.media[i].name;
            url.size = info.media[i].size;
            url.url = info.media[i].url;
            url.name_short = info.media[i].name_short;
        }
        newInfo.urls = new Dictionary<string, string>();
        newInfo.thumbnail = new Dictionary<string, string>();
        foreach (var item in info.thumbnail)
        {
            newInfo.thumbnail[item.Key] = item.Value;
        }
        newInfo.user = new VideoUserInfo();
        newInfo.user.uid = info.user.uid;
        newInfo.user.username = info.user.username;
        newInfo.user.is_creator = info.user.is_creator;
        newInfo.user.is_vip = info.user.is_vip;
        newInfo.user.vip_days_left = info.user.vip_days_left;
        newInfo.user.profile = new VideoUserProfile();
        newInfo.user.profile.name = info.user.profile.name;
        newInfo.user.profile.info = info.user.profile.info;
        newInfo.user.profile.avatar_url = info.user.profile.avatar_url;
        return newInfo;
    }

	/// <summary>
	/// Gets the download progress of the given video.
	/// </summary>
	/// <returns>Download progress.</returns>
	/// <param name="info">Video info.</param>
	public float GetDownloadProgress(VideoInfo info)
	{
		// The current item is checked first because it also counts as queued. Queued items report
		// 0 and unknown videos report -1.
		if(currentDownloadingItem != null && info.uid == currentDownloadingItem.video_id)
			return progress;
		if(IsDownloadQueued(info.uid))
			return 0f;
		return -1f;
	}

    /// <summary>
    /// Gets the size of the download video.
    /// </summary>
    public float GetVideoSize(VideoInfo info)
    {
        // Integer division before the float conversion gives whole megabytes: 5,500,000 bytes
        // gives 5,371, then 5.
        if (currentDownloadingItem != null && info.uid == currentDownloadingItem.video_id)
            return totalBytes/1024/1024;
        return -1.0f;
    }

	/// <summary>
	/// Cancels the download of the given video.
	/// </summary>
	/// <param name="info">Video info.</param>
	public void CancelDownload(VideoInfo info)
	{
		// path stays empty only on the queued-only branch, which returns before using it.
		string path = string.Empty;
		
        // Thumbnail and avatar files are deleted in every case, including for a video that is only
        // queued.
        if (File.Exists(DownloadedThumbnailPath(info.uid)))
            File.Delete(DownloadedThumbnailPath(info.uid));
        if (File.Exists(DownloadedUserAvatarPath(info.uid)))
            File.Delete(DownloadedUserAvatarPath(info.uid));

        int downloaded_status = -1;
		// Downloading is checked before Downloaded, so a video that is being re-fetched is treated
		// as an in-flight download.
		if (IsDownloading(info.uid))
        {
			path = DownloadedPath(info.uid);
			downloaded_status = 0; //0-downloading 1-downloaded fully

        }
        else if (IsDownloaded(info.uid))
        {
			path = DownloadedPath(info.uid);
			downloaded_status = 1;
        }
        else
        {
            //we can only have one video at element 0
            //kill all other downloads with same uid
            for (int i = items.Count - 1; i >= 1; i--)
            {
                if (items[i].video_id == info.uid)
                {
                    items.RemoveAt(i);
                }
            }
			return;
		}
        // For a finished video: delete the mp4, remove its first matching entry, and save the list
        // only if something was removed.
        if (downloaded_status == 1)
        {
            //we have to kill the video file
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            //remove the video info from the list
            bool saveNeededAfterDelete = false;
            //iterate through all downloaded infos
            for (int i = 0; i < downloadedInfoList.Count; i++)
            {
                if (downloadedInfoList[i].uid == info.uid)
                {
                    //remove it
                    downloadedInfoList.RemoveAt(i);
                    saveNeededAfterDelete = true;
                    break;
                }
            }
            if (saveNeededAfterDelete)
            {
                SaveDownloadedVideoInfo();
            }
        }
        else if (downloaded_status == 0)
        {
            if (request != null)
            {
                request.Abort();
                request = null;
            }
            if (File.Exists(path)) { File.Delete(path); }
        }
	}

	/// <summary>
	/// Gets the download status of the given video.
	/// </summary>
	/// <returns>Status of the video in the download manager.</returns>
	/// <param name="info">Video info.</param>
	public DownloadStatus GetVideoStatus(VideoInfo info)
	{
		// Order matters: the current item would also match as Waiting, and a queued re-download
		// would also match as Downloaded.
		if(IsDownloading(info.uid))
		{
			return DownloadStatus.Downloading;
		}else if(IsDownloadQueued(info.uid))
		{
			return DownloadStatus.Waiting;
		}else if(IsDownloaded(info.uid))
		{
			return DownloadStatus.Downloaded;
		}
		return DownloadStatus.NoStatus;
	}
    /// <summary>
    /// Same checks and order as the VideoInfo overload, keyed by a bare uid.
    /// </summary>
    public DownloadStatus GetVideoStatus(int video_uid)
    {
        if (IsDownloading(video_uid))
        {
            return DownloadStatus.Downloading;
        }
        else if (IsDownloadQueued(video_uid))
        {
            return DownloadStatus.Waiting;
        }
        else if (IsDownloaded(video_uid))
        {
            return DownloadStatus.Downloaded;
        }
        return DownloadStatus.NoStatus;
    }
    public string GetVideoDownloadedPath(VideoInfo info)
    {
        if (IsDownloaded(info.uid))
        {
            return DownloadedPath(info.uid);
        }
        return string.Empty;
    }
    /// <summary>
    /// Runs after every Update, so callbacks and public calls made during the frame are seen before
    /// the queue advances.
    /// </summary>
    void LateUpdate()
	{
		// While error is set the queue is frozen. Listeners get Error every frame, with id 0 when
		// there is no current item.
		if (error) {
			running = false;
		    if (downloadProgressDelegate != null)
		    {
		       if (currentDownloadingItem != null)
           			downloadProgressDelegate (currentDownloadingItem.video_id, 0, DownloadStatus.Error);
                else
                    downloadProgressDelegate(0, 0, DownloadStatus.Error);
		    }
			return;
		}
		// When idle, the head becomes current, and a chain starts only if no request is still
		// pending.
		if (currentDownloadingItem == null) {
			if(items.Count > 0)
			{
				//proceed
				progress = 0;
				currentDownloadingItem = items[0];
				if(request == null)
				{
					TryDownload();
					running = true; // progressive download is running
				}
			}else{
				running = false;
				return;
			}
		}
		// A finished item is always at index 0, so RemoveAt(0) drops it. Both lists are saved
		// here; the next item's chain starts on a later frame through the request == null branch,
		// because request was cleared when the item finished.
		if (currentDownloadingItem.finished) {
            items.RemoveAt(0);
			progress = 1f;
			SaveDownloadInfo ();
            SaveDownloadedVideoInfo();
			if(items.Count > 0)
			{
				currentDownloadingItem = items[0];
			}else{
				currentDownloadingItem = null;
				running = false;
			}
		} else if (request == null) {
			TryDownload();
		}
	}
    /// <summary>
    /// Used when we want to update the progress for a resumed progressive download
    /// </summary>
    public void UpdateDownloadProgress()
    {
        if (downloadProgressDelegate != null)
        {
            if (currentDownloadingItem != null)
                downloadProgressDelegate(currentDownloadingItem.video_id, progress, DownloadStatus.Downloading);
            else
                downloadProgressDelegate(-1, 0, DownloadStatus.NoStatus);
        }
    }
    void TryDownload()
	{
		if (currentDownloadingItem.finished) { return; }
        if (request != null)
        {
            request.Dispose();
            request = null;
        }
		if (!string.IsNullOrEmpty (currentDownloadingItem.thumbnailurl)) {

            request = new HTTPRequest(new Uri(currentDownloadingItem.thumbnailurl), false, false, OnThumbDownloadFinished);
            request.Send();
            first = true;
        } //SEN-3436 download UserAvatar aswell
        else if (!String.IsNullOrEmpty(currentDownloadingItem.avatar_url.Trim()) && !currentDownloadingItem.avatar_url.StartsWith("file://"))
        {
            // An avatar already stored locally is skipped, and the video is fetched next.
            request = new HTTPRequest(new Uri(currentDownloadingItem.avatar_url), false, false, OnUserAvatarDownloadFinished);
            request.Send();
            first = true;
        }
		else // progressiv dl
		{
            if (currentDownloadingItem.url.StartsWith("file://"))
            {
                currentDownloadingItem.finished = true;
                return;
            } 
            // The downloads folder must exist before ProcessFragments writes the mp4 into it.
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/downloads");
			request = new HTTPRequest(new Uri (currentDownloadingItem.url), false, false, OnDownloadRequestFinished);
			request.StreamFragmentSize = fragmentSize;
			// With streaming on, the callback fires repeatedly in the Processing state, each time
			// with fragments of up to fragmentSize bytes, and then once in the Finished state.
			request.UseStreaming = true;
			request.Send ();
            first = true;
			progress = 0;
        }
	}
	/// <summary>
	/// Any state other than Finished, or a null response, drops the current item through
	/// DownloadAbort. On success the jpg is written, and the chain continues with the avatar if
	/// avatar_url is non-empty, else with the video.
	/// </summary>
	void OnThumbDownloadFinished(HTTPRequest req, HTTPResponse res)
	{
		if (req.State != HTTPRequestStates.Finished || res == null) {
			DownloadAbort ();
			return;
		}
		if (currentDownloadingItem == null) { return; }

        string fileName = Application.persistentDataPath + GetLocalFileNameNoExt(currentDownloadingItem.video_id) + ".jpg";
        if (req.State == HTTPRequestStates.Finished)
        {
            //we need to save this to somewhere
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/downloads");
            File.WriteAllBytes(fileName, res.Data);

            // The old request is disposed and cleared before its replacement is assigned, so
            // request always refers to the step in flight.
            req.Dispose();
            res.Dispose();
            req = null;
            if (request != null)
            {
                request.Dispose();
                request = null;
            }
            if (!String.IsNullOrEmpty(currentDownloadingItem.avatar_url))
            {
                request = new HTTPRequest(new Uri(currentDownloadingItem.avatar_url), false, false, OnUserAvatarDownloadFinished);
                request.Send();
            }
            else
            {
                request = new HTTPRequest(new Uri(currentDownloadingItem.url), false, true, OnDownloadRequestFinished);
                request.StreamFragmentSize = fragmentSize;
                request.UseStreaming = true;
                request.Send();
                first = true;
                progress = 0;
            }
        }
	}
    /// <summary>
    /// Writes the avatar next to the video as "u.jpg", then always continues with the streamed
    /// video request.
    /// </summary>
    void OnUserAvatarDownloadFinished(HTTPRequest req, HTTPResponse res)
    {
        if (req.State != HTTPRequestStates.Finished || res == null)
        {
            DownloadAbort();
            return;
        }
        if (currentDownloadingItem == null) { return; }

        string fileName = Application.persistentDataPath + GetLocalFileNameNoExt(currentDownloadingItem.video_id) + "u.jpg";
        if (req.State == HTTPRequestStates.Finished)
        {
            //we need to save this to somewhere
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/downloads");
            File.WriteAllBytes(fileName, res.Data);

            req.Dispose();
            res.Dispose();
            req = null;
            if (request != null)
            {
                request.Dispose();
                request = null;
            }
            request = new HTTPRequest(new Uri(currentDownloadingItem.url), false, true, OnDownloadRequestFinished);
            request.StreamFragmentSize = fragmentSize;
            request.UseStreaming = true;
            request.Send();
            first = true;
            progress = 0;
        }
    }
	/// <summary>
	/// Runs once per fragment batch while Processing and once more when Finished. Any other state,
	/// or a null response, drops the item through DownloadAbort and returns.
	/// </summary>
	void OnDownloadRequestFinished(HTTPRequest req, HTTPResponse res)
	{
		if ((req.State != HTTPRequestStates.Finished && req.State != HTTPRequestStates.Processing) || res == null) {
			DownloadAbort ();
			return;
		}
		// The item is gone because of a cancel or an abort, so the stream is stopped instead of
		// being written anywhere.
		if (currentDownloadingItem == null) {
            //just stop
            req.Abort();
            return;
        }
        string fileName = Application.persistentDataPath + GetLocalFileNameNoExt(currentDownloadingItem.video_id) + ".mp4";
        long fragmentChunk = 0;

		if (req.State == HTTPRequestStates.Processing) {
			//save stuff
			string tBytesString = res.GetFirstHeaderValue("content-length");
			// long.Parse throws if the header value is not a number.
			totalBytes = long.Parse(tBytesString);
			// The item's size is recorded only the first time, while it is still 0.
			if (currentDownloadingItem != null && currentDownloadingItem.size == 0) {
				currentDownloadingItem.size = totalBytes;
			}
			List<byte[]> fragments = res.GetStreamedFragments();
			if (fragments != null) {
				fragmentChunk = ProcessFragments (fragments, fileName, first);
				first = false;
				currentDownloadingItem.downloaded += fragmentChunk;
                // Cumulative bytes over the total: 1,048,576 of 4,194,304 gives 0.25.
                progress = (float)currentDownloadingItem.downloaded / (float)totalBytes;
				if(downloadProgressDelegate != null){
					downloadProgressDelegate(currentDownloadingItem.video_id, progress, DownloadStatus.Downloading);
					}
			}
		} else if (req.State == HTTPRequestStates.Finished) {
			string totalBytesString = res.GetFirstHeaderValue("content-length");
			totalBytes = long.Parse (totalBytesString);
			List<byte[]> fragments = res.GetStreamedFragments();
			if (fragments != null) {
				fragmentChunk = ProcessFragments (fragments, fileName, first);
				first = false;
				currentDownloadingItem.downloaded += fragmentChunk;
				progress = (float)currentDownloadingItem.downloaded / (float)totalBytes;
			}
			// Forced to 1 even if the header and the written byte count disagree.
			progress = 1f;
			req.Dispose ();
			res.Dispose ();
			//save videoInfo file
            VideoInfo video = CopyVideoInfo(currentDownloadingItem.originalInfo);
            video.media.Clear();
            VideoUrl url = new VideoUrl();
            url.resolution = 0;
            url.name = "local";
            url.url = "file://" + DownloadedPath(currentDownloadingItem.video_id);
            url.size = 0;
            //file must be there
            video.media.Add(url);
            video.thumbnail.Clear();
            video.thumbnail["url_normal_medium"] = "file://" + DownloadedThumbnailPath(currentDownloadingItem.video_id);

            if (File.Exists(DownloadedUserAvatarPath(currentDownloadingItem.video_id)))
                video.user.profile.avatar_url_small = "file://" + DownloadedUserAvatarPath(currentDownloadingItem.video_id);
            else
                video.user.profile.avatar_url_small = string.Empty;

            //lets delete it from the list just in case
            if (IsDownloaded(currentDownloadingItem.video_id))
            {
                //lets remove it
                for (int i = downloadedInfoList.Count - 1; i >= 0; i--)
                {
                    if (downloadedInfoList[i].uid == currentDownloadingItem.video_id)
                    {
                        downloadedInfoList.RemoveAt(i);
                    }
                }
            }
			// The list is saved by LateUpdate on the next frame, not here.
			downloadedInfoList.Add(video);
			request = null;
			// Once finished is set, LateUpdate removes the item from the head of the queue and
			// moves on.
			currentDownloadingItem.finished = true;
			if(downloadProgressDelegate != null)
				downloadProgressDelegate(currentDownloadingItem.video_id, 1f, DownloadStatus.Downloaded);
		} else if (req.State == HTTPRequestStates.TimedOut) {
			Debug.LogError("Processing the request Timed Out!");
            error = true;
            req = null;
		}else if(req.State == HTTPRequestStates.Error){
			// The request finished with an unexpected error. The request's Exception property may contain more info about the error.
			Debug.LogError("Request Finished with Error! " + req.Exception.Message);
            error = true;
            req = null;
        } else if(req.State == HTTPRequestStates.ConnectionTimedOut){
			Debug.LogError("Connection Timed Out!");
            error = true;
            req = null;
        }
	}

	/// <summary>
	/// Removes the current item wherever it sits in the queue and clears request, so the next
	/// LateUpdate promotes the new head. The queue file is not rewritten here.
	/// </summary>
	void DownloadAbort()
	{
		if (currentDownloadingItem != null) {
			//notify about the cancel
			if(downloadProgressDelegate != null){
					downloadProgressDelegate(currentDownloadingItem.video_id, 0f, DownloadStatus.NoStatus);
				}
			items.Remove(currentDownloadingItem);
			currentDownloadingItem = null;
		}
		request = null;
	}
	/// <summary>
	/// Returns the bytes written in this batch: fragments of 4096 and 1200 bytes give 5296. On the
	/// first batch the old file is deleted and a new one is created; later batches append to the
	/// end.
	/// </summary>
	int ProcessFragments(List<byte[]> fragments, string fileName, bool first = false)
	{
    	int fragmentChunk = 0;

    	if (first && File.Exists(fileName))
        	File.Delete(fileName);

    	FileMode mode = FileMode.OpenOrCreate;
		if (first) {
			mode = FileMode.OpenOrCreate;
		} else {
			mode = FileMode.Append;
		}
		using (FileStream stream = new FileStream(fileName, mode)) {
        	// Write the fragments to the end of the file.
        	for (int i = 0; i < fragments.Count; ++i) {
        	   stream.Write (fragments [i], 0, fragments [i].Length);
				fragmentChunk += fragments [i].Length;
		   }
		}
		return fragmentChunk;
	}

	/// <summary>
	/// Unlike OnApplicationQuit, this does not save the queue.
	/// </summary>
	void OnDestroy()
	{
		// If we didn't finish yet, then we abort the request.
		// Just be sure that there are no leftover callbacks that would cause an error because we are gone.
		if (request != null && request.State < HTTPRequestStates.Finished)
		{
			request.OnProgress = null;
			request.Callback   = null;
			request.Abort();
		}
	}
}

/// <summary>
/// NoStatus must stay the first value: a new DownloadItemUI starts there.
/// </summary>
public enum DownloadStatus
{
	NoStatus,
	Waiting,
	Downloading,
	Downloaded,
	/// <summary>
	/// Listeners receive this only from LateUpdate while error is set.
	/// </summary>
	Error,
}

public delegate void OnDownloadStartDelegate();
/// <summary>
/// progress runs from 0 to 1. videoId is 0 for an error with no current item, and -1 from
/// UpdateDownloadProgress when idle.
/// </summary>
public delegate void OnDownloadProgressDelegate(int videoId, float progress, DownloadStatus status);
public delegate void OnDownloadFinishedDelegate();
