/*
 * Drives a gazeable category object in the exploration scene. SceneExplorationList calls Init with
 * the server record whose uid matches categoryId, or with null to hide the object. A gaze trigger
 * then opens that category's video list and tag bar and sets the section title from the stored
 * record.
 */
using UnityEngine;

[RequireComponent(typeof(GazeActionGameObject))]
public class SceneExplorationItemCategory : MonoBehaviour {

	public int categoryId;
	public TextMesh name;

	private ExplorationCategoryInfo data;
	private GazeActionGameObject gago;
	private SceneExplorationList explorationlist;
	
	void Awake() {
		gago = GetComponent<GazeActionGameObject>();
		// Registered once in Awake; OnItemGaze reads data.name, so Init must have run with a
		// non-null record before the first trigger.
		gago.onTrigger.AddListener(OnItemGaze);
	}

	public void Init(SceneExplorationList list, ExplorationCategoryInfo infoData) {
		explorationlist = list;

		if (infoData == null) {
			gameObject.SetActive(false);
			return;
		} else {
			gameObject.SetActive(true);
		}
		
		data = infoData;

		if (name != null) {
			name.text = data.name;
		}
	}

	void OnItemGaze(){
		if (!string.IsNullOrEmpty (categoryId.ToString ())) {
			SceneUIController.instance.OnGazePlanet ();	
			explorationlist = gameObject.GetComponentInParent<SceneExplorationList>();
			explorationlist.Open (categoryId);
			SceneUIController.instance.SetSectionTitle(data.name);
		}
	}

	public int GetCategoryId() {
		return categoryId;
	}

	public ExplorationCategoryInfo GetData() {
		return data;
	}

	[ContextMenu("Reset Pos")]
	void ResetPosition() {
		SphereCollider col = GetComponent<SphereCollider>();
		Vector3 center = col.center;
		// Moves the object's pivot to the collider's world-space centre and zeroes the offset, so
		// the collider stays in place while the pivot moves onto it.
		Vector3 realCenter = this.transform.TransformPoint(center);
		this.transform.position = realCenter;
		col.center = Vector3.zero;
	}
}
