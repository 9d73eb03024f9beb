// Stand-in for UnityEngine.Time (Unity engine): a fixed 1/60 s frame, deltaTime scaled by timeScale, unscaled time beside it.
namespace UnityEngine
{
	public static class Time
	{
		public const float frameLength = 1f / 60f;
		static float scale = 1f;
		static bool inFixed;
		static float m_deltaTime;

		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float fixedTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime { get; set; }
		public static float maximumDeltaTime { get; set; }

		static Time()
		{
			Reset();
		}

		internal static void Reset()
		{
			scale = 1f;
			time = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = fixedTime = 0f;
			m_deltaTime = 0f;
			frameCount = 0;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 1f / 3f;
		}

		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		public static float deltaTime
		{
			get { return inFixed ? fixedDeltaTime : m_deltaTime; }
		}

		internal static void BeginFrame()
		{
			frameCount++;
			unscaledDeltaTime = frameLength;
			m_deltaTime = frameLength * scale;
			Mathf.defaultDeltaTime = m_deltaTime;
			time += m_deltaTime;
			unscaledTime += frameLength;
			// realtimeSinceStartup and the other clocks advance by a fixed 1/60 s each frame,
			// unlike Unity, where they follow real elapsed time.
			realtimeSinceStartup += frameLength;
		}

		internal static void BeginFixed()
		{
			inFixed = true;
			fixedTime += fixedDeltaTime;
		}

		internal static void EndFixed()
		{
			inFixed = false;
		}
	}
}
