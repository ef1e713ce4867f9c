// Stand-in for the Unity engine (UnityEngine.Events): UnityAction delegates and UnityEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> calls = new List<Delegate>();

		/// <summary>
		/// This stub clears every listener, including those carried over by CloneRemapped. Unity's
		/// RemoveAllListeners removes only runtime listeners and keeps the persistent ones set in
		/// the inspector.
		/// </summary>
		public void RemoveAllListeners() { calls.Clear(); }

		/// <summary>A copy whose listeners on objects inside a cloned tree call the clones, as Unity's
		/// inspector-wired listeners do after Instantiate.</summary>
		internal UnityEventBase CloneRemapped(Func<object, object> remap)
		{
			UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			foreach (Delegate d in calls)
			{
				object target = d.Target is Object ? remap(d.Target) : d.Target;
				copy.calls.Add(ReferenceEquals(target, d.Target) ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method));
			}
			return copy;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.RemoveAll(d => d.Equals(call)); }

		public void Invoke()
		{
			foreach (Delegate d in calls.ToArray()) ((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { calls.RemoveAll(d => d.Equals(call)); }

		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in calls.ToArray()) ((UnityAction<T0>)d)(arg0);
		}
	}
}
