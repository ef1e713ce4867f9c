/*
 * Abstract player UI base: flags mark whether it shows in 2D or VR mode, and subclasses react to
 * update ticks, playback start and end, and resolution changes.
 */
using UnityEngine;

public abstract class PlayerUI : MonoBehaviour {

    public bool ActiveIn2DMode;
    public bool ActiveInVRMode;

    public abstract void OnUpdate(float seekBarPos, MediaPlayerCtrl.MEDIAPLAYER_STATE state, bool VRModeEnabled, bool isBuffering);
    public abstract void OnPlayingEnd(VideoInfo nextVideoInfo);
    public abstract void OnPlayingBegin(VideoInfo currentVideoInfo);
    public abstract void OnResolutionChanged(int resolutionIndex);
}
