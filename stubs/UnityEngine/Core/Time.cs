// Stand-in for Unity's Time: advanced only by Engine.RunFrame.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// Counts frame steps here, not real time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad => time - levelLoadTime;
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static int frameCount { get; private set; }
		public static bool inFixedTimeStep { get; internal set; }
		/// <summary>
		/// Returns deltaTime unsmoothed here; Unity smooths it over recent frames.
		/// </summary>
		public static float smoothDeltaTime => deltaTime;
		static float levelLoadTime;

		internal static void Advance(float unscaled)
		{
			frameCount++;
			unscaledDeltaTime = unscaled;
			unscaledTime += unscaled;
			realtimeSinceStartup += unscaled;
			deltaTime = unscaled * timeScale;
			time += deltaTime;
		}

		internal static void LevelLoaded() => levelLoadTime = time;

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = fixedTime = levelLoadTime = 0f;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
