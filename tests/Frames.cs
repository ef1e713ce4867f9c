using System;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs frames of the engine stand-in and makes objects for tests that need no scene of the host.
/// </summary>
static class Frames {
	public static void Run(float seconds) {
		int n = (int)Math.Ceiling(seconds / EngineHost.FrameTime);
		for (int i = 0; i < n; i++) {
			EngineHost.Step();
		}
	}

	public static void Tap() {
		EngineHost.Press();
		EngineHost.Step();
		EngineHost.Release();
		EngineHost.Step();
	}

	public static GameObject Make(string name, Transform parent, params Type[] components) {
		GameObject go = new GameObject(name, components);
		if (parent != null) {
			go.transform.SetParent(parent, false);
		}
		return go;
	}
}
