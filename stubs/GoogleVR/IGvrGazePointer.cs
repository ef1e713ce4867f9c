// Stand-in for the Google VR SDK: the gaze pointer interface that the input module drives.
using UnityEngine;

public interface IGvrGazePointer
{
    void OnGazeEnabled();
    void OnGazeDisabled();
    void OnGazeStart(Camera camera, GameObject targetObject, Vector3 intersectionPosition, bool isInteractive);
    void OnGazeStay(Camera camera, GameObject targetObject, Vector3 intersectionPosition, bool isInteractive);
    void OnGazeExit(Camera camera, GameObject targetObject);
    void OnGazeTriggerStart(Camera camera);
    void OnGazeTriggerEnd(Camera camera);
    void GetPointerRadius(out float innerRadius, out float outerRadius);
}
