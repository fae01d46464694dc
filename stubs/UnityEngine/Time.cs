// Stand-in for UnityEngine's Time: clocks advanced by Host for each frame it plays (scaled by timeScale).
namespace UnityEngine
{
	public static class Time
	{
		static float delta;
		internal static bool inFixed;
		public static float time { get; private set; }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : delta; } }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		internal static float fixedTime;
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			// realtimeSinceStartup grows by the played dt here, not by the wall clock as in Unity.
			realtimeSinceStartup += dt;
			delta = dt * timeScale;
			time += delta;
		}

		internal static void Reset()
		{
			time = delta = fixedTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			inFixed = false;
		}
	}
}
