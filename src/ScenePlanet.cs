/*
 * Represents a gazeable planet: hovering shows the shared selector effect around it, leaving hides
 * it, and triggering opens the video list with the planet's api path if one is set.
 */
using UnityEngine;

[RequireComponent(typeof(GazeActionGameObject))]
public class ScenePlanet : MonoBehaviour {

	public string title;

	private GazeActionGameObject ga;
	public string api;
	public TextMesh textmesh;
	public Color textColor;
	void Start() {
		// Listeners are added in Start, not Awake, so they exist only from the first frame.
		ga = GetComponent<GazeActionGameObject>();
		ga.onHover.AddListener(OnGazeEnter);
		ga.onExit.AddListener(OnGazeLeave);
		ga.onTrigger.AddListener(OnAction);
	}
	
	void OnGazeEnter() {
		// Particle radius is the x scale minus 40; e.g. scale 100 gives a radius of 60.
		SceneUIController.instance.selector.Show(gameObject, transform.localScale.x - 40f);
		
	}
	
	void OnGazeLeave() {
		SceneUIController.instance.selector.Hide();
	}
	
	public void OnAction() {
		if (!string.IsNullOrEmpty(api)) {
			SceneUIController.instance.videoList.Open(api);
		}
	}

	[ContextMenu("Reset Pos")]
	void ResetPosition() {
		SphereCollider col = GetComponent<SphereCollider>();
		Vector3 center = col.center;
		// Moves the pivot onto the collider's world centre, then zeroes the collider offset.
		Vector3 realCenter = this.transform.TransformPoint(center);
		this.transform.position = realCenter;
		col.center = Vector3.zero;
	}
}
