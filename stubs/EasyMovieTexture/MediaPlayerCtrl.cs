// Stand-in for the Easy Movie Texture player: plays nothing, but keeps the player's state machine
// (load check, ready, playing on the frame clock, end, seek, pause, stop, unload).
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }
    public enum MEDIAPLAYER_ERROR { MEDIA_ERROR_UNKNOWN, MEDIA_ERROR_IO, MEDIA_ERROR_NOT_FOUND, MEDIA_ERROR_UNSUPPORTED }

    public delegate void VideoEvent();
    public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);

    /// <summary>Host setting: how long every video lasts, in seconds, unless the instance says otherwise.</summary>
    public static float DefaultDuration = 10f;

    static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

    public string m_strFileName = "";
    public GameObject[] m_TargetMaterial = new GameObject[0];
    public bool m_bAutoPlay = true;
    public bool m_bPauseUpdateTexture;
    /// <summary>Host setting: this player's video length in seconds; 0 or less uses DefaultDuration.</summary>
    public float duration;

    public VideoEvent OnReady;
    public VideoEvent OnEnd;
    public VideoEvent OnVideoFirstFrameReady;
    public VideoError OnVideoError;

    MEDIAPLAYER_STATE state = MEDIAPLAYER_STATE.NOT_READY;
    float position;        // seconds
    float length;          // seconds, set when READY
    bool firstFrameSent;
    int loadId;            // bumped by Load/UnLoad; a check of an older load is dropped

    /// <summary>Checks in the background that the video can be opened, then goes READY (or ERROR) on the main thread.</summary>
    public void Load(string path)
    {
        m_strFileName = path ?? "";
        state = MEDIAPLAYER_STATE.NOT_READY;
        position = 0;
        length = 0;
        firstFrameSent = false;
        int id = ++loadId;
        SynchronizationContext main = EngineHost.MainContext;
        string file = m_strFileName;
        Task.Run(() => CanOpen(file)).ContinueWith(t => main.Post(_ => Opened(id, t.Result), null));
    }

    static async Task<bool> CanOpen(string path)
    {
        try
        {
            Uri uri = new Uri(path);
            if (uri.IsFile) return File.Exists(uri.LocalPath);
            if (uri.Scheme != "http" && uri.Scheme != "https") return false;
            using (var res = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead))
                return res.IsSuccessStatusCode;
        }
        catch (Exception)
        {
            return false;
        }
    }

    void Opened(int id, bool ok)
    {
        if (id != loadId || this == null) return;
        if (!ok)
        {
            state = MEDIAPLAYER_STATE.ERROR;
            if (OnVideoError != null) OnVideoError(MEDIAPLAYER_ERROR.MEDIA_ERROR_NOT_FOUND, MEDIAPLAYER_ERROR.MEDIA_ERROR_IO);
            return;
        }
        length = duration > 0 ? duration : DefaultDuration;
        state = MEDIAPLAYER_STATE.READY;
        if (OnReady != null) OnReady();
        if (m_bAutoPlay && state == MEDIAPLAYER_STATE.READY) Play();
    }

    void Update()
    {
        if (state != MEDIAPLAYER_STATE.PLAYING) return;
        position += Time.deltaTime;
        if (position >= length)
        {
            position = length;
            state = MEDIAPLAYER_STATE.END;
            if (OnEnd != null) OnEnd();
        }
    }

    public void Play()
    {
        if (state == MEDIAPLAYER_STATE.NOT_READY || state == MEDIAPLAYER_STATE.ERROR || state == MEDIAPLAYER_STATE.PLAYING) return;
        if (state == MEDIAPLAYER_STATE.END) position = 0;
        state = MEDIAPLAYER_STATE.PLAYING;
        if (!firstFrameSent)
        {
            firstFrameSent = true;
            if (OnVideoFirstFrameReady != null) OnVideoFirstFrameReady();
        }
    }

    public void Pause()
    {
        if (state == MEDIAPLAYER_STATE.PLAYING) state = MEDIAPLAYER_STATE.PAUSED;
    }

    public void Stop()
    {
        if (state == MEDIAPLAYER_STATE.NOT_READY || state == MEDIAPLAYER_STATE.ERROR) return;
        state = MEDIAPLAYER_STATE.STOPPED;
        position = 0;
    }

    public void UnLoad()
    {
        loadId++;
        state = MEDIAPLAYER_STATE.NOT_READY;
        position = 0;
        length = 0;
    }

    bool IsOpen() { return state != MEDIAPLAYER_STATE.NOT_READY && state != MEDIAPLAYER_STATE.ERROR; }

    public MEDIAPLAYER_STATE GetCurrentState() { return state; }

    /// <summary>Duration in ms; 0 before READY.</summary>
    public int GetDuration() { return IsOpen() ? (int)(length * 1000) : 0; }

    /// <summary>Position in ms.</summary>
    public int GetSeekPosition() { return (int)(position * 1000); }

    public void SeekTo(int ms)
    {
        if (!IsOpen()) return;
        position = Mathf.Clamp(ms / 1000f, 0, length);
    }

    /// <summary>Position as a fraction of the duration, 0..1.</summary>
    public float GetSeekBarValue() { return length > 0 ? position / length : 0; }

    public void SetSeekBarValue(float value)
    {
        if (!IsOpen()) return;
        position = Mathf.Clamp(value, 0, 1) * length;
    }

    /// <summary>Buffered percent: 100 once the video is open.</summary>
    public int GetCurrentSeekPercent() { return IsOpen() ? 100 : 0; }
}
