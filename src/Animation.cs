using UnityEngine;

[System.Serializable]
public class AnimTrigger {
	public string animation;
	public string key;
	public AnimationPlayMode playMode;
}

[RequireComponent(typeof(Animation))]
public class AnimationTrigger : MonoBehaviour {
	public AnimTrigger[] triggers;
	
	private Animation anim;

	void Awake() {
		anim = GetComponent<Animation>();
	}

	void Update() {
		for (int i = 0; i < triggers.Length; ++i) {
			// Triggers with no key are skipped, so their animation is never played from input.
			if (string.IsNullOrEmpty(triggers[i].key)) {
				continue;
			}

			// The key is parsed to a KeyCode every frame, ignoring case, so "a" and "space" both
			// parse. A name that is not a KeyCode member throws inside Update.
			if (Input.GetKeyUp((KeyCode)System.Enum.Parse(typeof(KeyCode), triggers[i].key, true))) {
				anim.Play(triggers[i].animation, triggers[i].playMode);
			}
		}
	}
}
