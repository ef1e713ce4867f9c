using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the tests that run the app as a user does: the API stand-in on a free port, and the
/// host's scenes driven through its commands, in a data folder of their own.
/// </summary>
public abstract class HostTest : IDisposable {
	protected readonly ApiServer server;
	protected readonly string dataDir;
	protected HostSession host;

	protected HostTest(string firstScene = "Main") {
		server = ApiServer.Start(0, null);
		dataDir = Path.Combine(Path.GetTempPath(), "vrtest-" + Guid.NewGuid().ToString("N"));
		Device.Reset();
		Mixpanel.Clear();
		Application.openedURLs.Clear();
		host = new HostSession(server.Url, dataDir, firstScene);
	}

	public virtual void Dispose() {
		server.Stop();
		EngineHost.Reset();
		if (Directory.Exists(dataDir)) {
			Directory.Delete(dataDir, true);
		}
	}

	/// <summary>
	/// Runs host commands in order and returns what they printed.
	/// </summary>
	protected string Run(params string[] lines) {
		StringBuilder output = new StringBuilder();
		foreach (string line in lines) {
			output.Append(host.Run(line));
		}
		return output.ToString();
	}

	/// <summary>
	/// Runs frames until the condition holds; false after the given seconds.
	/// </summary>
	protected bool WaitUntil(Func<bool> condition, float seconds = 5) {
		for (int n = (int)(seconds * HostSession.FramesPerSecond); n > 0; n--) {
			if (condition()) {
				return true;
			}
			host.Frame();
		}
		return condition();
	}

	/// <summary>
	/// The data of an answer of the API stand-in, fetched as a test's own request.
	/// </summary>
	protected JToken Api(string path) {
		using (HttpClient client = new HttpClient()) {
			return JObject.Parse(client.GetStringAsync(server.Url + path).Result)["data"];
		}
	}

	protected string[] Titles(JToken videos) {
		return videos.Select(v => (string)v["title"]).ToArray();
	}

	protected static GameObject Find(string path) {
		GameObject go = EngineHost.Find(path);
		if (go == null) {
			throw new ArgumentException("No object at " + path);
		}
		return go;
	}

	protected static string TextAt(string path) {
		return Find(path).GetComponent<Text>().text;
	}

	protected static bool Shown(string path) {
		return Find(path).activeInHierarchy;
	}
}
