using UnityEngine;

/// <summary>
/// Keeps an object on a sphere around the origin, facing it.
/// </summary>
public class SphereTransform : MonoBehaviour {
	public float distance = 1;

	/// <summary>
	/// Moves the object to distance along its present direction from the origin.
	/// </summary>
	public void Recalculate() {
		Vector3 direction = transform.position.normalized;
		if (direction == Vector3.zero) {
			direction = Vector3.forward;
		}
		transform.position = direction * distance;
		transform.rotation = Quaternion.LookRotation(direction);
	}
}
