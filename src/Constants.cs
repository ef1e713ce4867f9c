/*
 * Keeps the app name, agent name and version as statics, builds the user agent string from them,
 * and lets a scene instance override each static in Awake.
 */
using UnityEngine;

public class Constants : MonoBehaviour {
	public static string VEER_VER = "1.0.15";
	public static string VEER_NAMEAGENT = "NovaVRMobileHorror";
	public static string VEER_NAME = "Nova VR Mobile Horror";
	public static string OS = string.Empty;
	public static string Model = string.Empty;
	public string name;
	public string nameAgent;
	public string version;

	public static string GetAgentString() {
		// With OS and Model unset, the parentheses read "(; ; )".
		return "Mozilla/5.0 (" + OS + "; ; " + Model + ") " + VEER_NAMEAGENT + "/" + VEER_VER;
	}

	void Awake() {
		if (!string.IsNullOrEmpty(name)) {
			VEER_NAME = name;
		}

		if (!string.IsNullOrEmpty(nameAgent)) {
			VEER_NAMEAGENT = nameAgent;
		}

		if (!string.IsNullOrEmpty(version)) {
			VEER_VER = version;
		}
	}
}
