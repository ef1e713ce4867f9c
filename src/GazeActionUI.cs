using UnityEngine;
using UnityEngine.EventSystems;

using UnityEngine.UI;

/// <summary>
/// Base for gaze targets: routes pointer enter, exit and click to overridable gaze hooks when
/// isEnabled is true.
/// </summary>
public class GazeActionUI : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {
    /// <summary>
    /// raycast continuous stay gaze on this component. Which will Action repeatedly after gaze
    /// </summary>
    public bool continuousGaze = false;
    
    /// <summary>
    /// when gazing, hide the gaze pointer 
    /// </summary>
    public bool hideGaze = false;

    /// <summary>
    /// gaze pointer is on this component
    /// </summary>
    bool triggering = false;

    /// <summary>
    /// avoid gaze performed trigger and click event together
    /// </summary>
    protected bool clicked = false;

    /// <summary>
    /// if gaze stayed time more than triggerTIme will be trigered
    /// </summary>
    public float triggerTime = 2;

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) {
        if (isEnabled()) {

            triggering = true;
            OnGazeStart();
        }
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData) {
        if (isEnabled()) {
            triggering = false;
            OnGazeExit();
        }
        else {
            // When disabled, a gaze that started earlier is still ended so the reticle does not
            // stay in its gazing state.
            if (triggering) {
                triggering = false;
                ((PlayerReticle)VRInputModule.gazePointer).gaze.OnGazeLeave();
            }
        }
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData) {
        if (isEnabled()) {
            // Click ends the gaze and sets clicked so a gaze trigger does not fire as well.
            triggering = false;
            clicked = true;
            ((PlayerReticle)VRInputModule.gazePointer).gaze.OnGazeLeave();
            Action();
        }
    }

    public virtual bool isEnabled() {
        return true;
    }

    public virtual void Action() {
        triggering = false;
    }

    public virtual void OnGazeStart() {

    }

    public virtual void OnGazeExit() {

    }

    public virtual void OnGazeStay(Vector3 intersectionPos) {

    }



}
