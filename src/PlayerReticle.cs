using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// PlayerScene专用准星，包含GazeAction
/// </summary>
[RequireComponent(typeof(TweenScale))]
[RequireComponent(typeof(TweenColor))]
public class PlayerReticle : MonoBehaviour,IGvrGazePointer
{

	/// Allowable inner angle range for the ReticlePointer.
	///
	/// The provided angle is used as the base diameter of the reticle,
	/// with the parent ReticlePointer adjusting the resulting angle to
	/// reflect the varying pointer radii.
	private const float kReticleMinInnerAngle = 0.0f;

	/// Allowable outer angle range for the ReticlePointer.
	///
	/// The provided angle is used as the base diameter of the reticle,
	/// with the parent ReticlePointer adjusting the resulting angle to
	/// reflect the varying pointer radii.
	private const float kReticleMinOuterAngle = 0.0f;

	/// Grow angle range for the ReticlePointer.
	///
	/// The parent ReticlePointer adjusts this angle according to its
	/// pointer radii to determine how much to grow the reticle in response to
	/// being gazed at.
	private const float kReticleGrowthAngle = 0.0f;


	/// Minimumly allowable distance to the reticle in meters.
	/// This can be useful in conjunction with enabling raycast depth to configure the reticle
	/// to avoid comfort issues for close by objects.
	private const float kReticleDistanceMin = 0.45f;

	/// Maximum distance to the reticle in meters.
	private const float kReticleDistanceMax = 999f;


	private TweenScale twScale;
	private TweenColor twColor;
	public PlayerReticleGaze gaze;

	private Canvas hudCanvas;
    private float reticleDistanceInMeters = 10f;

    public float baseScale = 0.002f;

	public UnityAction globalOnGazeStart, globalOnGazeExit, globalOnGazeStay, globalOnGazeTrigger;


	public GameObject currentGazeObject;
	private Vector2 viewportPoint = Vector2.zero;


	private GameObject gazeObject;
	private GazeActionUI currentGazeAction;

    private Image image;

    private void Awake()
    {
        twScale = GetComponent<TweenScale>();
        twColor = GetComponent<TweenColor>();
        twScale.enabled = false;
        twColor.enabled = false;
        gaze = GetComponentInChildren<PlayerReticleGaze>();
		hudCanvas = GetComponentInParent<Canvas>();
        image = GetComponent<Image>();
    }
    void Start()
    {

    }
    private void OnEnable()
    {
        VRInputModule.gazePointer = this;
    }

	/// <summary>
	/// Clears the pointer only if it is still this reticle, so a reticle enabled later is not
	/// unregistered.
	/// </summary>
	private void OnDisable()
	{
		if (VRInputModule.gazePointer == this) {
			VRInputModule.gazePointer = null;
		}
	}

	private void LateUpdate()
	{
		this.hudCanvas.transform.localPosition = new Vector3(0, 0, this.reticleDistanceInMeters);
		var camera = this.hudCanvas.worldCamera;
		// Keeps the reticle at a constant apparent size: 2·tan(fov/2)·distance·baseScale. For
		// example, fov 60°, 10 m and 0.002 give about 0.023.
		var scale = 
			2 * Mathf.Tan(Mathf.Deg2Rad * camera.fieldOfView / 2) * reticleDistanceInMeters * baseScale;
		
		this.hudCanvas.transform.localScale = new Vector3(scale, scale, scale);

	}


	/// Ignore any interaction with the reticle.
	public void OnGazeEnabled() {	
	}

	public void OnGazeDisabled() {
	}

	public GameObject GetCurrentGazeObject()
	{
		return this.gazeObject;
	}

	public void OnGazeStart(Camera camera, GameObject targetObject, Vector3 intersectionPosition, bool isInteractive) {
		this.currentGazeAction = targetObject.GetComponent<GazeActionUI>();
		// The reticle grows only when the target does not hide the gaze and has a nonzero
		// triggerTime.
		bool showGaze = true;
		if(this.currentGazeAction != null)
		{
			showGaze = !this.currentGazeAction.hideGaze;
			showGaze = showGaze && this.currentGazeAction.triggerTime != 0;
		}
		if (showGaze) 
		{
            	twScale.PlayForward();
			    twColor.PlayForward();
		}

        if (this.currentGazeAction != null && this.currentGazeAction.isEnabled())
        {
            this.gaze.OnGazeEnter(this.currentGazeAction.triggerTime, this.currentGazeAction,currentGazeAction.continuousGaze);
        }


		this.currentGazeAction = targetObject.GetComponent<GazeActionUI>();
		if (this.currentGazeAction != null && this.currentGazeAction.isEnabled())
		{
			this.gaze.OnGazeEnter(this.currentGazeAction.triggerTime, this.currentGazeAction, currentGazeAction.continuousGaze);


		}

		this.gazeObject = targetObject;
		SetGazeTarget(intersectionPosition);

		if (globalOnGazeStart != null)
			this.globalOnGazeStart();

		this.gazeObject = targetObject;
    }
    public void OnGazeStay(Camera camera, GameObject targetObject, Vector3 intersectionPosition, bool isInteractive) {
		SetGazeTarget(intersectionPosition);

		if (this.currentGazeAction != null && this.currentGazeAction.isEnabled())
		{
			this.currentGazeAction.OnGazeStay(intersectionPosition);
		}

		if (globalOnGazeStay != null)
			this.globalOnGazeStay();

		this.gazeObject = targetObject;
              
	}

    public void OnGazeExit(Camera camera, GameObject targetObject) {
        twScale.PlayReverse();
        twColor.PlayReverse();
        // After exit, the distance sits at the 999 m maximum until the next SetGazeTarget.
        reticleDistanceInMeters = kReticleDistanceMax;
		this.gazeObject = null;
		this.gaze.OnGazeLeave();
		//hide progress

        if (globalOnGazeExit != null)
            this.globalOnGazeExit();

		this.gazeObject = null;
    }




     /// <summary>
     /// A click on a GazeActionUI target cancels its dwell countdown.
     /// </summary>
     public void OnGazeTriggerStart(Camera camera) {
        if (this.gazeObject != null)
        {
			GazeActionUI gazeAction = this.gazeObject.GetComponent<GazeActionUI>();
			if (gazeAction)
			{
				this.gaze.OnGazeLeave();
			}
        }
	}

	

	/// <summary>
	/// Global trigger listeners fire only on trigger end.
	/// </summary>
	public void OnGazeTriggerEnd(Camera camera) {

		if (this.globalOnGazeTrigger != null)
			this.globalOnGazeTrigger();
	}

	/// Returns the visible inner and outer angle for pointer angle reporting.
	public void GetPointerRadius(out float innerRadius, out float outerRadius) {
		float minInnerAngle = kReticleMinInnerAngle;
		float minOuterAngle = kReticleMinOuterAngle;

		// With both angles at 0, both radii are 0.
		innerRadius = 2.0f * Mathf.Tan(minInnerAngle);
		outerRadius = 2.0f * Mathf.Tan(minOuterAngle);
	}

	private void SetGazeTarget(Vector3 target) {
		Vector3 targetLocalPosition = 
			hudCanvas.worldCamera.transform.InverseTransformPoint(target);
		
		// Depth in camera space is clamped to [0.45, 999] m. For example, a hit at 0.2 m puts the
		// reticle at 0.45 m.
		reticleDistanceInMeters =
			Mathf.Clamp(targetLocalPosition.z, kReticleDistanceMin, kReticleDistanceMax);
	}
	public Vector2 GetViewportPoint()
	{
		// Viewport coordinates in the main camera, where (0.5, 0.5) is the centre.
		this.viewportPoint = Camera.main.WorldToViewportPoint(this.transform.position);
		return this.viewportPoint;
	}

    public void SetAlpha(float alpha)
    {
        if(image)
        {
            var c = image.color;
            c.a = alpha;
            image.color = c;
        }
    }

}
