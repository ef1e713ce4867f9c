// Stand-in for the Easy Movie Texture player: the flat seek bar that follows a player.
using UnityEngine;

public class SeekBarCtrl : MonoBehaviour
{
    public MediaPlayerCtrl m_srcVideo;

    /// <summary>The player's position, 0..1.</summary>
    public float seekBarValue { get { return m_srcVideo != null ? m_srcVideo.GetSeekBarValue() : 0; } }
}
