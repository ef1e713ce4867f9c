/*
 * Moves this object by TweenOffset from its position with TweenPos over duration, either at once
 * or after a delay that lets the UI hide first.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TweenPlanetOffset : MonoBehaviour {
	public TweenMain.Style style;
	public TweenMain.Method method = TweenMain.Method.EaseInOut;
	public Vector3 TweenOffset = Vector3.zero;
	public float duration = 1.0f;

	// Use this for initialization
	void Start () {
		
	}
	
	public void TweenPlanetIn(bool waitForUIHide, float time) {
		// Every call sets the depth offset to 2000, overwriting any z from the Inspector, while x
		// and y keep their values.
		TweenOffset.z = 2000;
		// A zero or negative time, or waitForUIHide false, starts the tween right away.
		if (waitForUIHide && time > 0) {
			StartCoroutine(DoTweenPlanetIn(time));
		}
		else {
			DoPlanetsInImmediate();
		}
	}

	IEnumerator DoTweenPlanetIn(float time) {
		yield return new WaitForSeconds(time);
		// The start position is read when the delay ends.
		TweenPos.Tween(gameObject, duration, transform.position, transform.position + TweenOffset, style, method, null, CSpace.Anchored);

	}

	void DoPlanetsInImmediate() {
		TweenPos.Tween(gameObject, duration, transform.position, transform.position + TweenOffset, style, method, null, CSpace.Anchored);
	}
}
