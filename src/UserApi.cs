/*
 * User account data: ids, creator and VIP flags, VIP days left, and a nested profile with name,
 * info text and avatar URLs.
 */
using UnityEngine;

public class VideoUserProfile {
	public string name;
	public string info;
	public string avatar_url;
	public string avatar_url_small;
	public bool like_viewable;
}

public class VideoUserInfo {
	public int uid;
	public string userid;
	public string username;
	public bool is_creator;
	public bool is_vip;
	public int vip_days_left;
	public VideoUserProfile profile;
}
