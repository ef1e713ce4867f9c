using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// UI strings in the device's language, from Resources/Localization/&lt;SystemLanguage&gt;.json.
/// </summary>
public class Localization {
	public static readonly Localization instance = new Localization();

	private Dictionary<SystemLanguage, Dictionary<string, string>> tables = new Dictionary<SystemLanguage, Dictionary<string, string>>();

	/// <summary>
	/// Returns fallback when the language has no table or the table lacks the key.
	/// </summary>
	public string GetLocalizedString(string key, string fallback) {
		Dictionary<string, string> table;
		if (!tables.TryGetValue(Application.systemLanguage, out table)) {
			TextAsset asset = Resources.Load<TextAsset>("Localization/" + Application.systemLanguage.ToString());
			table = asset != null ? FastJson.Deserialize<Dictionary<string, string>>(asset.text) : null;
			tables[Application.systemLanguage] = table;
		}
		string text;
		if (table != null && table.TryGetValue(key, out text)) {
			return text;
		}
		return fallback;
	}
}
