// Stand-in for the Unity engine (UnityEngine): Application (values the host sets), NetworkReachability, SystemLanguage.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string dataPath;

		/// <summary>Created on first use, as Unity guarantees it exists.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (dataPath == null) dataPath = Path.Combine(Path.GetTempPath(), "unity-stand-in", "persistent");
				Directory.CreateDirectory(dataPath);
				return dataPath;
			}
			set { dataPath = value; }
		}

		public static NetworkReachability internetReachability { get; set; }
		public static SystemLanguage systemLanguage { get; set; }

		/// <summary>Every URL opened, in order.</summary>
		public static List<string> openedURLs = new List<string>();

		public static void OpenURL(string url)
		{
			openedURLs.Add(url);
			Debug.Log("OpenURL " + url);
		}

		internal static void Reset()
		{
			dataPath = null;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			systemLanguage = SystemLanguage.English;
			openedURLs.Clear();
		}

		static Application() { Reset(); }
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2,
	}

	/// <summary>A subset of Unity's languages, with Unity's values.</summary>
	public enum SystemLanguage
	{
		Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Spanish = 34,
		ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42,
	}
}
