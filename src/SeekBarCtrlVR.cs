/*
 * Drives a VR video seek bar from gaze. seekSlider mirrors the video position every frame, while
 * previewSlider follows where the gaze hits the bar and shows the matching time. Holding the gaze
 * steady for gazeConfirmDelay seconds makes the preview handle clickable. A click then copies the
 * preview value into seekSlider and seeks the video through OnEndDrag. Leaving the bar hides the
 * preview and resets it to the playback position.
 */
using System;
using UnityEngine;

using UnityEngine.UI;

using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform))]
public class SeekBarCtrlVR : GazeActionUI, IPointerClickHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler {


    public MediaPlayerCtrl m_srcVideo = null;
    public Slider seekSlider = null;

    public Slider previewSlider = null;
    public Text previewTime = null;
    

    private float m_fDeltaTime = 0.0f;
    public float m_fDragTime = 0.2f;

    private float m_fLastValue = 0.0f;

    private float m_fLastSetValue = 0.0f;

    private bool m_bActiveDrag = true;
    private bool m_bUpdate = true;

    private RectTransform rect;
    private Image image;

    private Image previewSliderHandle;

    public float seekBarValue {
        get { return seekSlider.value; }
    }

    void Awake() {
        image = GetComponent<Image>();
        rect = GetComponent<RectTransform>();
        previewSliderHandle = previewSlider.handleRect.GetComponent<Image>();
    }

    void Start () {
        previewSlider.value = 0;
        triggerTime = 0;
    }

    void Update()
    {
        if (!m_bUpdate) return;

        if (m_srcVideo != null && seekSlider != null)
        {
            seekSlider.value = m_srcVideo.GetSeekBarValue ();
        }
    }

    public void Disable() {
        image.raycastTarget = false;
        previewSlider.value = 0;
        previewTime.color = new Color(1f, 1f, 1f, 0f);
    }
    public void Enable() {
        image.raycastTarget = true;
    }

    public override bool isEnabled() {
        return seekSlider.interactable;
    }

    /// <summary>
    /// Formats minutes and seconds from a zero DateTime, so 83500 gives 01:23; an hour or more
    /// wraps, with 3700000 giving 01:40.
    /// </summary>
    string MillisecondsToMSString(int ms) {
        DateTime dt = new DateTime(0L);
        dt = dt.AddMilliseconds(ms);
        return dt.ToString("mm:ss");
    }

    public override void OnGazeStay(Vector3 intersectionPos) {
        base.OnGazeStay(intersectionPos);
        Vector3 local = transform.InverseTransformPoint(intersectionPos);
        // Maps the hit point to 0..1 across the bar: with width 400 and left edge x = -200, a hit
        // at local x 0 gives 0.5.
        float v = (local.x - rect.rect.x) / rect.rect.width;
        // The timer t grows only while the gaze stays within 0.02 of the last preview value; any
        // larger move restarts it.
        if (Mathf.Abs(previewSlider.value - v) < 0.02f) {
            t += Time.deltaTime;
        }else{
            t = 0;
            previewSliderHandle.raycastTarget = false;
        }
        

        previewSlider.value = v;
        previewTime.text = MillisecondsToMSString(Mathf.RoundToInt(v * PlayerUIController.instance.GetCurrentDuration()));

        if (t > gazeConfirmDelay) {
            previewSliderHandle.raycastTarget = true;
        }
        else {
            previewSliderHandle.raycastTarget = false;
        }

    }

    /// <summary>
    /// Because the class lists the pointer interfaces again, these public handlers take the place
    /// of GazeActionUI's explicit ones for this component.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData) {
        previewSliderHandle.color = Color.white;
        previewTime.color = Color.white;

        m_bActiveDrag = true;
        seekfrom = seekSlider.value;
        t = 0;
    }

    public void OnPointerExit(PointerEventData eventData) {
        m_bActiveDrag = false;
        t = 0;

        previewSliderHandle.color = new Color(1f, 1f, 1f, 0f);
        previewTime.color = new Color(1f, 1f, 1f, 0f);
        previewSlider.value = seekSlider.value;
        previewSliderHandle.raycastTarget = false;
    }

    private float t = 0;
    private float gazeConfirmDelay = 2;
    private float seekfrom = 0;

    public void OnPointerClick(PointerEventData eventData) {
        PreviewSliderHandleAction();
    }

    /// <summary>
    /// Seeks only when a drag is active; otherwise it just records the slider value.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData) {
        if (!m_bActiveDrag) {
            m_fLastValue = seekSlider.value;
            return;
        }

        m_srcVideo.SetSeekBarValue(seekSlider.value);
        m_fLastSetValue = seekSlider.value;
        m_bActiveDrag = false;

    }

    void OnDisable() {
        previewSlider.value = 0;
        previewTime.color = new Color(1f, 1f, 1f, 0f);

    }

    public void PreviewSliderHandleAction() {
        previewSliderHandle.raycastTarget = false;
        
        // Nothing is sought when the preview already matches the playback position.
        if (previewSlider.value != seekSlider.value) {
            m_bActiveDrag = true;
            seekSlider.value = previewSlider.value;
            OnEndDrag(null);
        }
        t = 0;
    }
}
