/*
 * Provides the highlight effect for a gazed object. Show moves it onto the object, sizes and plays
 * the particle ring, and places the light on a sphere short of the object. Update then raises the
 * light intensity each frame until it reaches 8.
 */
using UnityEngine;

public class ScenePlanetSelector : MonoBehaviour {
	
	public new Light light;
	public ParticleSystem particles;
	private SphereTransform lightSphereTrans;
	private bool show;

	public void Show(GameObject go, float psRadius) {
		if (lightSphereTrans == null) {
			lightSphereTrans = light.GetComponent<SphereTransform>();
		}
		transform.position = go.transform.position;
		ParticleSystem.ShapeModule shape = particles.shape;
		shape.radius = psRadius;
		particles.Play();
		gameObject.SetActive(true);
		float dist = Vector3.Distance(go.transform.position, Vector3.zero);
		light.transform.localPosition = Vector3.zero;
		// Example: an object 500 from the origin with radius 60 puts the light 440 out.
		lightSphereTrans.distance = dist - psRadius;
		lightSphereTrans.Recalculate();
		show = true;
	}

	void Update() {
		if (show) {
			if (light.intensity < 8) {
				light.intensity += 0.5f;
			}
		}
	}
	
	public void Hide() {
		// Stops the particles but leaves the object active and the light intensity unchanged.
		particles.Stop();
		show = false;
	}
	
}
