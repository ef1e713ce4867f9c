/*
 * Tracks which video list playback is walking through: the main playlist, or a recommendation
 * chain built from the server's list of related videos. currentPlaylist points at one of the two
 * lists by reference and currentIndex indexes into it. GetNextVideo and GetPrevVideo answer
 * through a delegate, which may fire later, after a network response, when the chain needs
 * extending. The latest full recommendation response is kept separately and shown in every
 * registered SceneVideoList.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlaylistManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; the last instance to wake replaces any earlier one.
	/// </summary>
	public static PlaylistManager instance = null;

	public List<VideoInfo> playlist = new List<VideoInfo> ();
	public List<VideoInfo> recommendList = new List<VideoInfo> ();
	/// <summary>
	/// Full copy of the latest recommendation response; recommendList may instead hold a chain
	/// grown one item per request.
	/// </summary>
	public List<VideoInfo> originRecommendList = new List<VideoInfo> ();
	/// <summary>
	/// Compared by reference against playlist and recommendList to tell which mode is active.
	/// </summary>
	private List<VideoInfo> currentPlaylist;
	private List<SceneVideoList> recommendVideoLists = new List<SceneVideoList>();

	public int currentIndex;
	/// <summary>
	/// Playlist position saved on switching into the recommendation chain; GetPrevVideo at chain
	/// index 0 returns to it.
	/// </summary>
	private int playlistIndex = -1;

	/// <summary>
	/// Non-null while a recommendation request is in flight; UpdateRecommendList refuses to start
	/// another.
	/// </summary>
	private BestHTTP.HTTPRequest recommendRequest;

	private VideoInfo currentRecommendVideoInfo;

	public void RegisterRecommendVideoList (SceneVideoList list)
	{
		if (list == null)
		{
			return;
		}
		// Duplicate registrations are ignored. A new list is filled at once if recommendations
		// have already arrived.
		if (!recommendVideoLists.Contains (list))
		{
			recommendVideoLists.Add (list);
			if (originRecommendList.Count > 0)
			{
				list.Open(originRecommendList);
			}
		}
	}

	void Awake ()
	{
		instance = this;
		currentPlaylist = playlist;
	}

	public void UpdatePlaylistWithList (List<VideoInfo> list, Pagination pagination = null, string apiWithoutPaging = "")
	{
		if (list == null)
		{
			return;
		}
		// The playlist is replaced only while it is the active list, so an active recommendation
		// chain is left untouched.
		if (currentPlaylist == playlist)
		{
			playlist.Clear ();
			playlist.AddRange (list);
		}
	}

	public void UpdatePlaylistManager (VideoInfo info)
	{
		if (currentRecommendVideoInfo == info)
		{
			return;
		}
		UpdateCurrentIndexWithInfo (info);
		UpdateRecommendList (info, ((VideoInfo video) => {
			foreach (var list in recommendVideoLists)
			{
				list.Open(originRecommendList);
			}
		}));
	}

	private void UpdateCurrentIndexWithInfo (VideoInfo info)
	{
		if (info == null)
		{
			return;
		}

		int playIndex, recommendIndex;
		playIndex = playlist.IndexOf (info);
		recommendIndex = recommendList.IndexOf (info);

		// A video found in both lists counts as a playlist hit. Moving from playlist to a
		// recommended video saves the playlist position and restarts the chain as just that video
		// at index 0.
		if (playIndex != -1)
		{
			if (currentPlaylist == recommendList)
			{
				recommendList.Clear ();
			}
			currentPlaylist = playlist;
			currentIndex = playIndex;
		}
		else if (recommendIndex != -1)
		{
			if (currentPlaylist == playlist)
			{
				playlistIndex = currentIndex;
				currentPlaylist = recommendList;
				recommendList.Clear ();
				recommendList.Add (info);
				currentIndex = 0;
			}
			else if (currentPlaylist == recommendList)
			{
				currentIndex = recommendIndex;
			}
		}
	}

	private void UpdateRecommendList (VideoInfo info, VideoInfoDelegate vDelegate)
	{
		// While a request is in flight, this returns without ever invoking vDelegate.
		if (recommendRequest != null)
		{
			return;
		}
		recommendRequest = new BestHTTP.HTTPRequest (new System.Uri (Manager.instance.GetAPIUrl ("/videos/" + info.video_id.ToString () + "/more")),
		                                                        false, true, (originalRequest, response) => {
			if (!Manager.instance.HTTPCheck (originalRequest, response))
			{
				// Clearing the request on failure lets a later call retry.
				recommendRequest = null;
				return;
			}

			try
			{
				var data = FastJson.Deserialize <JsonData<List<VideoInfo>>>(response.DataAsText);
				// In playlist mode the whole response replaces recommendList. In chain mode only
				// its first item is appended and handed to the delegate, which is how GetNextVideo
				// extends the chain.
				if (currentPlaylist == playlist)
				{
					recommendList.Clear ();
					recommendList.AddRange (data.data);
					if (vDelegate != null)
					{
						vDelegate (null);
					}
				}
				else if (currentPlaylist == recommendList)
				{
					recommendList.Add (data.data[0]);
					if (vDelegate != null)
					{
						vDelegate (recommendList[recommendList.Count-1]);
					}
				}
				originRecommendList.Clear();
				originRecommendList.AddRange(data.data);
				data = null;

				recommendRequest.Dispose ();
				recommendRequest = null;
				response.Dispose ();
			} catch (System.Exception e) {
				Debug.Log (e.Message);
				Debug.Log (e.StackTrace);
				recommendRequest = null;
			}
		}
		).Send();
	}

	public void GetNextVideo (VideoInfo videoInfo, VideoInfoDelegate videoInfoDelegate)
	{
		if (currentPlaylist == playlist)
		{
			if (currentIndex >= playlist.Count -1)
			{
				videoInfoDelegate (null);
			}
			else
			{
				videoInfoDelegate (playlist[currentIndex + 1]);
			}
		}
		else if (currentPlaylist == recommendList)
		{
			// At the end of the chain the next video comes asynchronously from a new
			// recommendation fetch based on videoInfo.
			if (currentIndex >= recommendList.Count -1)
			{
				UpdateRecommendList (videoInfo, videoInfoDelegate);
			}
			else
			{
				videoInfoDelegate (recommendList[currentIndex + 1]);
			}
		}
	}

	public void GetPrevVideo (VideoInfo videoInfo, VideoInfoDelegate videoInfoDelegate)
	{
		if (currentPlaylist == playlist)
		{
			if (currentIndex <= 0)
			{
				videoInfoDelegate (null);
			}
			else
			{
				videoInfoDelegate (playlist[currentIndex - 1]);
			}
		}
		else if (currentPlaylist == recommendList)
		{
			if (currentIndex == 0)
			{
				// A chain entered with no playlist position has no previous video.
				videoInfoDelegate (playlistIndex >= 0 && playlistIndex < playlist.Count ? playlist[playlistIndex] : null);
			}
			else
			{
				videoInfoDelegate (recommendList[currentIndex - 1]);
			}
		}
	}

	public bool HasPrevVideo ()
	{
		if (currentPlaylist == playlist)
		{
			return (currentIndex > 0);
		}
		else if (currentPlaylist == recommendList)
		{
			// Always true here: chain index 0 falls back to the saved playlist position, and the
			// end of the chain fetches more.
			return true;
		}
		return false;
	}

	public bool HasNextVideo ()
	{
		if (currentPlaylist == playlist)
		{
			// Also false when currentIndex is negative or the playlist is empty.
			return (currentIndex >= 0 && currentIndex < (playlist.Count -1));
		}
		else if (currentPlaylist == recommendList)
		{
			return true;
		}
		return false;
	}

	public void ClearPlaylistManager ()
	{
		// Returns to playlist mode; currentIndex and playlistIndex keep their old values.
		playlist.Clear ();
		recommendList.Clear ();
		originRecommendList.Clear();
		currentPlaylist = playlist;
	}
}

public delegate void VideoInfoDelegate(VideoInfo videoInfo);
