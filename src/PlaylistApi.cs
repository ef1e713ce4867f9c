/*
 * Plain data for a playlist: a Playlist pairs a numeric uid with a header of display text,
 * counters and owner, plus the VideoInfo entries it contains.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlaylistHeader {
	public string title;
	public string info;
	public string status;
	public string thumbnail;
	public string thumbnail_ratio;
	public int like_count;
	public int share_count;
	public bool have_i_liked;
	public double time_delta_updated_at;
	public string thumbnail_url_watermark;
	public string thumbnail_url_share_micro;
	public double time_delta_created_at;
	public VideoTagInfo[] tags;
	public VideoUserInfo user;
}

public class Playlist {
	public uint uid;
	public PlaylistHeader header;
	public List<VideoInfo> videos;
}
