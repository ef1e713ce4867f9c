/*
 * Plain data describing a video: categories with tags, per-quality media entries, a creator, and
 * the VideoInfo record that ties them together and can write itself out as JSON.
 */
using UnityEngine;
using System.Collections.Generic;

public class VideoCategoryInfo {
	public int uid;
	public string name;
	public string thumbnail;
	public List<VideoTagInfo> tags;
}

public class VideoTagInfo {
	public int uid;
	public string name;
}

public class VideoUrl {
	public int resolution;
	public string name;
	public long size;
	public string url;
	public string name_short;
}

public class VideoCreator {
	public int uid;
	public string name;
	public string thumbnail;
	public string info;
}

[System.Serializable]
public class VideoInfo {
	public int uid;
	public int video_id;
	public string title;
	public string info;
	public Dictionary<string, string> urls;
	/// <summary>
	/// Addressed by position: DownloadItem.Init uses its resolution argument as an index here, not
	/// as a VideoUrl.resolution value.
	/// </summary>
	public List<VideoUrl> media;
	/// <summary>
	/// DownloadItem.Init reads the url_normal key from this map when the map is present.
	/// </summary>
	public Dictionary<string, string> thumbnail;
	public Dictionary<string, string> thumbnail_resized;
	public bool is_stereo;
	public string stereo_type;
	public double duration;
	public int like_count;
	public bool have_i_liked;
	public int comment_count;
	public ulong view_count;
	public ulong share_count;
	public double time_delta_created_at;
	public List<VideoCategoryInfo> categories;
	public VideoUserInfo user;

	public string ToJson() {
        return FastJson.Serialize(this);
    }
}
