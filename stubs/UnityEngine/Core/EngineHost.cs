// Stand-in for the Unity engine (UnityEngine): EngineHost, the host-facing player loop (scenes, frames, input, gaze).
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	public static class EngineHost
	{
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<KeyValuePair<string, AsyncOperation>> pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
		static readonly MainThreadContext context = new MainThreadContext();

		public static float FrameTime = 1 / 30f;

		/// <summary>Posts run on the main thread during the next Step.</summary>
		public static SynchronizationContext MainContext { get { return context; } }

		/// <summary>What the user looks at (null for nothing), hit at GazeLocalPoint from its centre.</summary>
		public static GameObject GazeTarget { get; set; }
		public static Vector2 GazeLocalPoint { get; set; }
		/// <summary>Where the head looks (GvrViewer reads it).</summary>
		public static Quaternion HeadPose { get; set; } = Quaternion.identity;

		static EngineHost() { Time.Reset(FrameTime); }

		public static IEnumerable<GameObject> Roots { get { return Engine.roots.ToArray(); } }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>Destroys the roots not kept by DontDestroyOnLoad, then builds the scene.</summary>
		public static void LoadScene(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build)) throw new ArgumentException("No scene registered as " + name);
			Enter();
			foreach (GameObject go in Engine.roots.ToArray())
				if (!go.keepOnLoad) Engine.DestroyNow(go, true);
			Engine.behaviours.RemoveAll(b => b.destroyed);
			BuildScene(build);
		}

		/// <summary>Runs the builder; the behaviours it creates get Awake/OnEnable after it returns, in
		/// creation order.</summary>
		public static void BuildScene(Action build)
		{
			Enter();
			List<MonoBehaviour> saved = Engine.deferList, mine;
			Engine.deferList = new List<MonoBehaviour>();
			try { build(); }
			finally
			{
				mine = Engine.deferList;
				Engine.deferList = saved;
			}
			if (saved != null) saved.AddRange(mine);
			else Engine.RunDeferred(mine);
		}

		internal static AsyncOperation QueueLoad(string name)
		{
			AsyncOperation op = new AsyncOperation();
			pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
			return op;
		}

		static void Enter()
		{
			SynchronizationContext.SetSynchronizationContext(context);
			context.mainThreadId = Environment.CurrentManagedThreadId;
		}

		/// <summary>One frame: clock, posted work, Start, Update, coroutines, LateUpdate, end-of-frame
		/// coroutines, pending Destroy calls, pending scene load, input edges cleared.</summary>
		public static void Step()
		{
			Enter();
			Time.deltaTime = FrameTime;
			Time.now += FrameTime;
			Time.frameCount++;
			Input.BeginFrame();
			context.Drain();
			List<MonoBehaviour> all = Engine.behaviours;
			for (int i = 0; i < all.Count; i++)
			{
				MonoBehaviour b = all[i];
				if (b.live && !b.started && !b.dying)
				{
					b.started = true;
					Engine.Send(b, Engine.Of(b).Start);
				}
			}
			int count = all.Count;
			for (int pass = 0; pass < 2; pass++)
				for (int i = 0; i < count; i++)
				{
					MonoBehaviour b = all[i];
					if (b.live && b.started && !b.dying && Engine.Of(b).early == (pass == 0))
						Engine.Send(b, Engine.Of(b).Update);
				}
			Engine.RunCoroutines(false);
			count = all.Count;
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour b = all[i];
				if (b.live && b.started && !b.dying) Engine.Send(b, Engine.Of(b).LateUpdate);
			}
			Engine.RunCoroutines(true);
			Engine.DestroyPending();
			while (pendingLoads.Count > 0)
			{
				KeyValuePair<string, AsyncOperation> load = pendingLoads[0];
				pendingLoads.RemoveAt(0);
				LoadScene(load.Key);
				load.Value.isDone = true;
			}
			Input.EndFrame();
		}

		/// <summary>OnApplicationQuit to the behaviours of active objects.</summary>
		public static void Quit() { Broadcast(m => m.OnApplicationQuit); }

		/// <summary>OnApplicationFocus(focus) to the behaviours of active objects.</summary>
		public static void Focus(bool focus) { Broadcast(m => m.OnApplicationFocus, focus); }

		static void Broadcast(Func<Engine.Messages, System.Reflection.MethodInfo> message, params object[] args)
		{
			Enter();
			foreach (MonoBehaviour b in Engine.behaviours.ToArray())
				if (b.awoken && !b.destroyed && !b.dying && b.owner.activeInHierarchy)
					Engine.Send(b, message(Engine.Of(b)), args);
		}

		/// <summary>Forgets everything (no messages): objects, scenes, input, time, Application values.</summary>
		public static void Reset()
		{
			Engine.Clear();
			Camera.cameras.Clear();
			scenes.Clear();
			pendingLoads.Clear();
			context.Clear();
			FrameTime = 1 / 30f;
			Time.Reset(FrameTime);
			Input.Reset();
			Application.Reset();
			GazeTarget = null;
			GazeLocalPoint = Vector2.zero;
			HeadPose = Quaternion.identity;
		}

		/// <summary>"Root/Child/Grandchild" by names from the roots, inactive objects included.</summary>
		public static GameObject Find(string path)
		{
			string[] names = path.Split('/');
			foreach (GameObject root in Engine.roots)
			{
				if (root.name != names[0]) continue;
				Transform found = Transform.Walk(root.transform, names, 1);
				if (found != null) return found.gameObject;
			}
			return null;
		}

		/// <summary>A screen tap goes down: next frame GetMouseButtonDown(0); touchCount 1 while held.</summary>
		public static void Press() { Input.Press(); }

		/// <summary>The tap ends: next frame GetMouseButtonUp(0); touchCount 0.</summary>
		public static void Release() { Input.Release(); }

		/// <summary>Next frame Input.GetKeyUp(key) is true.</summary>
		public static void KeyUp(KeyCode key) { Input.KeyUp(key); }

		public static Vector3 MousePosition
		{
			get { return Input.mousePosition; }
			set { Input.mousePosition = value; }
		}
	}
}
