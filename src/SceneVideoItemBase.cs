/*
 * Contract for one slot in SceneVideoList: Init binds a VideoInfo and the list, Show and Hide
 * return times the list sums into waits, and Hide takes a callback the list uses to refill the
 * slot.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class SceneVideoItemBase : MonoBehaviour {
    public SceneVideoItemOnInitDelegate onInit = null;
    public abstract void Init(VideoInfo info, SceneVideoList list);
    public abstract float Show(SceneVideoItemShowDelegate showDelegate = null);
    public abstract float Hide(SceneVideoItemHideDelegate hideDelegate = null);

    public abstract VideoInfo GetVideoInfo();
}

public delegate void SceneVideoItemOnInitDelegate(VideoInfo info);
public delegate void SceneVideoItemShowDelegate(SceneVideoItemBase item);
public delegate void SceneVideoItemHideDelegate(SceneVideoItemBase item);
