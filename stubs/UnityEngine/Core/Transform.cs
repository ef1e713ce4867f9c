// Stand-in for the Unity engine (UnityEngine): Transform (hierarchy, local and world pose) and RectTransform.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }

		public Vector3 position
		{
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		/// <summary>
		/// This stub keeps lossyScale private, while Unity exposes it as a public read-only
		/// property. Here it multiplies local scales up the parent chain component by component and
		/// ignores rotation.
		/// </summary>
		Vector3 lossyScale
		{
			get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localPos + localRot * Vector3.Scale(localScl, p);
			return parentTransform == null ? v : parentTransform.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRot) * (q - localPos);
			return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
		}

		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d);
		}

		/// <summary>Setting the parent keeps the world pose, as SetParent(p) does.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentTransform)) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			Attach(p);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.RefreshTree(owner);
		}

		/// <summary>Moves this transform under p (a root when null) as the last child, with no messages.</summary>
		internal void Attach(Transform p)
		{
			if (parentTransform != null) parentTransform.children.Remove(this);
			else Engine.roots.Remove(owner);
			parentTransform = p;
			if (p != null) p.children.Add(this);
			else Engine.roots.Add(owner);
		}

		public int childCount { get { return children.Count; } }
		/// <summary>
		/// In this stub an out-of-range index throws the list's ArgumentOutOfRangeException, where
		/// Unity throws a UnityException instead.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }

		/// <summary>A child by name, or by a path such as "a/b"; inactive children included.</summary>
		public Transform Find(string name) { return Walk(this, name.Split('/'), 0); }

		internal static Transform Walk(Transform t, string[] names, int i)
		{
			if (i == names.Length) return t;
			foreach (Transform c in t.children)
			{
				if (c.name != names[i]) continue;
				Transform found = Walk(c, names, i + 1);
				if (found != null) return found;
			}
			return null;
		}

		public void SetAsLastSibling()
		{
			if (parentTransform == null) { Engine.roots.Remove(owner); Engine.roots.Add(owner); return; }
			parentTransform.children.Remove(this);
			parentTransform.children.Add(this);
		}

		public int GetSiblingIndex()
		{
			return parentTransform == null ? Engine.roots.IndexOf(owner) : parentTransform.children.IndexOf(this);
		}

		/// <summary>Puts t in this transform's place (parent, children, local pose); used for RectTransform.</summary>
		internal Transform ReplaceWith(Transform t)
		{
			t.owner = owner;
			t.parentTransform = parentTransform;
			t.children = children;
			t.localPos = localPos;
			t.localRot = localRot;
			t.localScl = localScl;
			foreach (Transform c in children) c.parentTransform = t;
			if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(this)] = t;
			owner.components[0] = t;
			destroyed = true;
			return t;
		}

		internal void CopyPose(Transform from)
		{
			localPos = from.localPos;
			localRot = from.localRot;
			localScl = from.localScl;
		}
	}

	/// <summary>The pivot is the centre: rect runs from -size/2 to size/2.</summary>
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }

		/// <summary>Mirrors localPosition x and y.</summary>
		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Rect rect
		{
			get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); }
		}
	}
}
