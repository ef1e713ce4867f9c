// Stand-in for the Unity engine (UnityEngine): Light, ParticleSystem, Collider/SphereCollider, TextMesh, Renderer/MeshRenderer/MeshFilter.
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public float intensity = 1;
	}

	public class ParticleSystem : Component
	{
		float shapeRadius = 1;

		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }

		public ShapeModule shape { get { return new ShapeModule(this); } }

		/// <summary>A handle: setting radius on a copy changes the particle system, as in Unity.</summary>
		public struct ShapeModule
		{
			readonly ParticleSystem system;

			internal ShapeModule(ParticleSystem system) { this.system = system; }

			public float radius
			{
				get { return system.shapeRadius; }
				set { system.shapeRadius = value; }
			}
		}
	}

	public class Collider : Component
	{
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class Renderer : Component
	{
		Material shared;
		bool instanced;

		public Material sharedMaterial
		{
			get { return shared; }
			set { shared = value; instanced = false; }
		}

		/// <summary>As Unity: the first read makes this renderer its own copy of the shared material.</summary>
		public Material material
		{
			get
			{
				if (!instanced)
				{
					shared = shared != null ? new Material(shared) : new Material();
					instanced = true;
				}
				return shared;
			}
			set { shared = value; instanced = true; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
	}
}
