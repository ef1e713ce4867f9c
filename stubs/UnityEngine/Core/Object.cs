// Stand-in for the Unity engine (UnityEngine): Object (null semantics of destroyed objects, Destroy, Instantiate, DontDestroyOnLoad).
using System;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		/// <summary>As Unity: a destroyed object equals null; two live objects are equal only if they are the same.</summary>
		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, null)) return IsNull(b);
			if (ReferenceEquals(b, null)) return IsNull(a);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other)
		{
			return other == null ? destroyed : ReferenceEquals(this, other);
		}

		public override int GetHashCode() { return base.GetHashCode(); }

		public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		/// <summary>Carried out at the end of the current frame.</summary>
		public static void Destroy(Object obj)
		{
			if (!IsNull(obj)) Engine.pendingDestroy.Add(obj);
		}

		/// <summary>Clones a GameObject tree (or the tree of a component's object, returning the clone's
		/// matching component); references inside the tree point at the clones.</summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return (T)Cloner.Clone(original);
		}

		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

		/// <summary>Marks the root of the object's hierarchy to survive EngineHost.LoadScene.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (IsNull(go)) return;
			Transform t = go.transform;
			while (t.parentTransform != null) t = t.parentTransform;
			t.gameObject.keepOnLoad = true;
		}
	}
}
