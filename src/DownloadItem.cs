/*
 * Records one video download: Init copies the id, the chosen media URL and the thumbnail and
 * avatar URLs from a VideoInfo and resets progress, or marks the item empty with id -1 when given
 * null.
 */
using UnityEngine;
using System.Linq;
using BestHTTP;

[System.Serializable]
public class DownloadItem {
	public int video_id;
	public string url;
	public bool finished;
	public long downloaded;
	public long size;

	public VideoInfo originalInfo;

	public string thumbnailurl;
	public string avatar_url;

	public void Init(VideoInfo videoInfo, int resolution) {
		if (videoInfo != null) {
			video_id = videoInfo.uid;
			
			// resolution is a position in the media list, and an out-of-range index leaves url as
			// it was.
			if (resolution >= 0 && resolution < videoInfo.media.Count) {
				url = videoInfo.media[resolution].url;	
			}
			finished = false;
			downloaded = 0;
			size = 0;

			thumbnailurl = string.Empty;
			avatar_url= string.Empty;
			if (videoInfo.thumbnail != null) {
				if (videoInfo.thumbnail.ContainsKey("url_normal")) {
					thumbnailurl = videoInfo.thumbnail["url_normal"];
				}
			}

			if (videoInfo.user.profile.avatar_url != null) {
				avatar_url = videoInfo.user.profile.avatar_url;
			}

			originalInfo = videoInfo;
		} else {
			originalInfo = null;

			video_id = -1;
			url = string.Empty;
		}
	}
}
