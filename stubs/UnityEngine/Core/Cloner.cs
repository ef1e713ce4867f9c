// Stand-in for the Unity engine (UnityEngine): what Unity's serializer does for Instantiate and AddComponent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>Fields the copy and the defaults work on: those of the scripts (and of the stand-ins below
		/// Component/Behaviour/MonoBehaviour), not the engine's own bookkeeping.</summary>
		static IEnumerable<FieldInfo> ScriptFields(Type type)
		{
			for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
				&& t != typeof(Transform) && t != typeof(RectTransform); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)) yield return f;
		}

		/// <summary>Unity serializes public and [SerializeField] fields of scripts; the stand-ins in this
		/// library keep their state in private fields, so all of theirs count.</summary>
		static bool Serialized(FieldInfo f)
		{
			if (f.DeclaringType.Assembly == typeof(Object).Assembly) return true;
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !typeof(Delegate).IsAssignableFrom(f.FieldType);
		}

		/// <summary>Null public (or [SerializeField]) fields of type UnityEvent, string, array or List get
		/// empty values.</summary>
		internal static void FillSerializedDefaults(Component c)
		{
			foreach (FieldInfo f in ScriptFields(c.GetType()))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(c) != null) continue;
				Type t = f.FieldType;
				object v = null;
				if (t == typeof(string)) v = "";
				else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
				else if (IsList(t) || (typeof(UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract)) v = Activator.CreateInstance(t, true);
				if (v != null) f.SetValue(c, v);
			}
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		internal static Object Clone(Object original)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return original.ShallowCopy();

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> sources = new List<Component>();
			List<MonoBehaviour> saved = Engine.deferList;
			List<MonoBehaviour> mine = new List<MonoBehaviour>();
			Engine.deferList = mine;
			GameObject clone;
			try
			{
				clone = CloneTree(source, map, sources);
				clone.name = source.name + "(Clone)";
				clone.transform.localPosition = source.transform.position;
				clone.transform.localRotation = source.transform.rotation;
				foreach (Component s in sources) CopyFields(s, (Component)map[s], map);
			}
			finally { Engine.deferList = saved; }
			if (saved != null) saved.AddRange(mine);
			else Engine.RunDeferred(mine);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<Component> sources)
		{
			GameObject go = new GameObject(source.name);
			go.activeSelfFlag = source.activeSelfFlag;
			map[source] = go;
			Transform st = source.transform;
			if (st is RectTransform srt) ((RectTransform)go.AddComponent(typeof(RectTransform))).sizeDelta = srt.sizeDelta;
			go.transform.CopyPose(st);
			map[st] = go.transform;
			for (int i = 1; i < source.components.Count; i++)
			{
				Component s = source.components[i];
				Component c = (Component)Activator.CreateInstance(s.GetType(), true);
				map[s] = c;
				sources.Add(s);
				if (s is Behaviour sb) ((Behaviour)c).enabledFlag = sb.enabledFlag;
				go.Attach(c);
			}
			foreach (Transform child in st.children)
			{
				GameObject cc = CloneTree(child.owner, map, sources);
				cc.transform.Attach(go.transform);
			}
			return go;
		}

		static void CopyFields(Component source, Component target, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in ScriptFields(source.GetType()))
				if (Serialized(f)) f.SetValue(target, CopyValue(f.GetValue(source), map));
		}

		/// <summary>References into the cloned tree point at the clones; arrays, lists and UnityEvents are
		/// copied; anything else is shared.</summary>
		static object CopyValue(object v, Dictionary<object, object> map)
		{
			object mapped;
			if (v == null) return null;
			if (v is Object && map.TryGetValue(v, out mapped)) return mapped;
			if (v is UnityEventBase e) return e.CloneRemapped(o => map.TryGetValue(o, out mapped) ? mapped : o);
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (IsList(v.GetType()))
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object item in (IList)v) copy.Add(CopyValue(item, map));
				return copy;
			}
			return v;
		}
	}
}
