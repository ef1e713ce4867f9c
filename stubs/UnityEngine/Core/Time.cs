// Stand-in for the Unity engine (UnityEngine): Time, on the frame clock that EngineHost.Step advances.
namespace UnityEngine
{
	public static class Time
	{
		internal static double now;

		public static float time { get { return (float)now; } }
		// There is no wall clock: real time is the frame clock too.
		public static float realtimeSinceStartup { get { return (float)now; } }
		public static float deltaTime { get; internal set; }
		public static int frameCount { get; internal set; }

		internal static void Reset(float frameTime)
		{
			now = 0;
			deltaTime = frameTime;
			frameCount = 0;
		}
	}
}
