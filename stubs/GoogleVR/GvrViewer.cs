// Stand-in for the Google VR SDK: the viewer (VR mode, recenter, head pose from the host).
using UnityEngine;

public class GvrViewer : MonoBehaviour
{
    /// <summary>The viewer of the scene, set in Awake.</summary>
    public static GvrViewer Instance { get; private set; }

    public bool VRModeEnabled { get; set; } = true;

    /// <summary>How many times Recenter was called.</summary>
    public int RecenterCount { get; private set; }

    /// <summary>The host's head pose.</summary>
    public Pose3D HeadPose { get { return new Pose3D(EngineHost.HeadPose); } }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    /// <summary>Makes the current head direction the forward one.</summary>
    public void Recenter()
    {
        EngineHost.HeadPose = Quaternion.identity;
        RecenterCount++;
    }
}

public class Pose3D
{
    public Pose3D(Quaternion orientation) : this(Vector3.zero, orientation) { }
    public Pose3D(Vector3 position, Quaternion orientation)
    {
        Position = position;
        Orientation = orientation;
    }

    public Vector3 Position { get; private set; }
    public Quaternion Orientation { get; private set; }
}
