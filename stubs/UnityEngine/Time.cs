// Stand-in for the Unity engine's Time: a deterministic clock. Each frame advances real time by
// 1/60 s and game time by that times timeScale; inside FixedUpdate deltaTime is the fixed step.
namespace UnityEngine
{
	public static class Time
	{
		internal const float FrameLength = 1f / 60f;

		internal static double gameTime;
		internal static double realTime;
		internal static float frameDelta;
		internal static bool inFixedStep;
		private static float scale = 1f;

		public static float time
		{
			get { return (float)gameTime; }
		}

		public static float deltaTime
		{
			get { return inFixedStep ? fixedDeltaTime : frameDelta; }
		}

		public static float unscaledDeltaTime
		{
			get { return FrameLength; }
		}

		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)realTime; }
		}

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			gameTime = 0;
			realTime = 0;
			frameDelta = 0f;
			inFixedStep = false;
			scale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}
