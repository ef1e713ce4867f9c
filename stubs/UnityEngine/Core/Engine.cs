// Stand-in for the Unity engine (UnityEngine): the player loop's bookkeeping (messages by reflection, activation, coroutines, destruction).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		// Non-null while a scene builder or a clone runs: behaviours made meanwhile wait here.
		internal static List<MonoBehaviour> deferList;

		/// <summary>The Unity messages a behaviour type defines, found once per type.</summary>
		internal sealed class Messages
		{
			public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy,
				OnApplicationQuit, OnApplicationFocus;
			// Unity's default script execution order runs the EventSystem before other scripts.
			public bool early;
		}

		static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();

		internal static Messages Of(MonoBehaviour b)
		{
			Type type = b.GetType();
			Messages m;
			if (cache.TryGetValue(type, out m)) return m;
			m = new Messages
			{
				Awake = Find(type, "Awake"), OnEnable = Find(type, "OnEnable"), Start = Find(type, "Start"),
				Update = Find(type, "Update"), LateUpdate = Find(type, "LateUpdate"),
				OnDisable = Find(type, "OnDisable"), OnDestroy = Find(type, "OnDestroy"),
				OnApplicationQuit = Find(type, "OnApplicationQuit"),
				OnApplicationFocus = Find(type, "OnApplicationFocus", typeof(bool)),
			};
			for (Type t = type; t != null; t = t.BaseType)
				if (t.FullName == "UnityEngine.EventSystems.EventSystem") m.early = true;
			cache[type] = m;
			return m;
		}

		static MethodInfo Find(Type type, string name, params Type[] args)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, flags, null, args, null);
				if (m != null && m.ReturnType == typeof(void)) return m;
			}
			return null;
		}

		/// <summary>Calls a message; an exception is logged, as Unity does, and does not stop the frame.</summary>
		internal static void Send(MonoBehaviour b, MethodInfo m, params object[] args)
		{
			if (m == null) return;
			try { m.Invoke(b, args.Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
		}

		internal static void Register(MonoBehaviour b)
		{
			behaviours.Add(b);
			if (deferList != null)
			{
				b.deferred = true;
				deferList.Add(b);
			}
			else Refresh(b);
		}

		/// <summary>Runs the deferred behaviours' Awake/OnEnable in creation order.</summary>
		internal static void RunDeferred(List<MonoBehaviour> list)
		{
			foreach (MonoBehaviour b in list) b.deferred = false;
			foreach (MonoBehaviour b in list) Refresh(b);
		}

		/// <summary>Brings a behaviour's messages in line with its state: Awake once when first active in
		/// hierarchy, OnEnable/OnDisable as (enabled and active) changes; coroutines stop when inactive.</summary>
		internal static void Refresh(MonoBehaviour b)
		{
			if (b.destroyed || b.dying || b.deferred) return;
			if (!b.awoken && b.owner.activeInHierarchy)
			{
				b.awoken = true;
				Send(b, Of(b).Awake);
			}
			if (b.destroyed || b.dying) return;
			bool on = b.awoken && b.enabledFlag && b.owner.activeInHierarchy;
			if (on && !b.live)
			{
				b.live = true;
				Send(b, Of(b).OnEnable);
			}
			else if (!on && b.live)
			{
				b.live = false;
				Send(b, Of(b).OnDisable);
			}
			if (!b.owner.activeInHierarchy) StopCoroutines(b);
		}

		internal static void RefreshTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour b) Refresh(b);
			foreach (Transform child in go.transform.children.ToArray())
				RefreshTree(child.owner);
		}

		static void StopCoroutines(MonoBehaviour b)
		{
			foreach (Coroutine c in coroutines)
				if (c.owner == (object)b) c.done = true;
		}

		/// <summary>Runs a coroutine to its next yield and notes what it waits for.</summary>
		internal static void Advance(Coroutine c)
		{
			if (c.done) return;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e)
			{
				Debug.LogError(e);
				more = false;
			}
			if (!more || c.done) { c.done = true; return; }
			object y = c.routine.Current;
			c.endOfFrame = y is WaitForEndOfFrame;
			c.readyFrame = Time.frameCount + 1;
			c.readyTime = y is WaitForSeconds w ? Time.now + w.seconds : 0;
		}

		/// <summary>Resumes the coroutines due now (yield null, WaitForSeconds) or, with endOfFrame, those
		/// waiting for the end of the frame.</summary>
		internal static void RunCoroutines(bool endOfFrame)
		{
			int count = coroutines.Count;
			for (int i = 0; i < count; i++)
			{
				Coroutine c = coroutines[i];
				if (c.done || c.endOfFrame != endOfFrame) continue;
				if (!endOfFrame && (c.readyFrame > Time.frameCount || Time.now + 1e-5 < c.readyTime)) continue;
				Advance(c);
			}
		}

		/// <summary>Destroys at once: OnDisable then OnDestroy on the behaviours (children included) when
		/// messages is true, then marks everything destroyed.</summary>
		internal static void DestroyNow(Object obj, bool messages)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go == null && comp == null) { obj.destroyed = true; return; }
			if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }

			List<Component> parts = new List<Component>();
			if (go != null) CollectTree(go, parts);
			else parts.Add(comp);
			List<MonoBehaviour> dying = new List<MonoBehaviour>();
			foreach (Component c in parts)
				if (c is MonoBehaviour b) { b.dying = true; dying.Add(b); }
			if (messages)
			{
				foreach (MonoBehaviour b in dying)
					if (b.live) { b.live = false; Send(b, Of(b).OnDisable); }
				foreach (MonoBehaviour b in dying)
					if (b.awoken) Send(b, Of(b).OnDestroy);
			}
			if (go != null)
			{
				Transform t = go.transform;
				if (t.parentTransform != null) t.parentTransform.children.Remove(t);
				else roots.Remove(go);
			}
			else comp.owner.components.Remove(comp);
			foreach (Component c in parts)
			{
				c.destroyed = true;
				c.owner.destroyed |= go != null;
			}
			foreach (MonoBehaviour b in dying) StopCoroutines(b);
		}

		static void CollectTree(GameObject go, List<Component> parts)
		{
			parts.AddRange(go.components);
			foreach (Transform child in go.transform.children) CollectTree(child.owner, parts);
		}

		/// <summary>Carries out the Destroy calls made so far (and those their OnDestroy makes).</summary>
		internal static void DestroyPending()
		{
			while (pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in batch) DestroyNow(o, true);
			}
			behaviours.RemoveAll(b => b.destroyed);
			coroutines.RemoveAll(c => c.done);
		}

		internal static void Clear()
		{
			foreach (GameObject go in roots.ToArray())
			{
				List<Component> parts = new List<Component>();
				CollectTree(go, parts);
				foreach (Component c in parts) { c.destroyed = true; c.owner.destroyed = true; }
			}
			roots.Clear();
			behaviours.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			deferList = null;
		}
	}
}
