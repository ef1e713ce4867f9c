using System.Collections.Generic;

public static class MixpanelHelper {
	/// <summary>
	/// Sends an analytics event; keyValues are name, value pairs that become its properties.
	/// </summary>
	public static void TrackEvent(string eventName, params object[] keyValues) {
		Dictionary<string, object> properties = new Dictionary<string, object>();
		for (int i = 0; i + 1 < keyValues.Length; i += 2) {
			properties[keyValues[i].ToString()] = keyValues[i + 1];
		}
		Mixpanel.Track(eventName, properties);
	}
}
