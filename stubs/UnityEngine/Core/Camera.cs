// Stand-in for the Unity engine (UnityEngine): Camera (main, field of view, culling mask, viewport projection).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		internal static readonly List<Camera> cameras = new List<Camera>();

		public float fieldOfView = 60;
		public int cullingMask = -1;

		public Camera() { cameras.Add(this); }

		/// <summary>The first enabled camera on an active object (there are no tags).</summary>
		public static Camera main
		{
			get
			{
				cameras.RemoveAll(c => c.destroyed);
				foreach (Camera c in cameras)
					if (c.owner != null && c.enabledFlag && c.owner.activeInHierarchy) return c;
				return null;
			}
		}

		/// <summary>Perspective projection with a square view: (0.5, 0.5) is the centre, z the depth.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2) * p.z;
			return new Vector3(0.5f + 0.5f * p.x / h, 0.5f + 0.5f * p.y / h, p.z);
		}
	}
}
