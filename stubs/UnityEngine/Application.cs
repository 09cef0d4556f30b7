// Stand-in for the Unity engine's Application: the platform (Android unless the host sets another),
// level loading through the host's registered scene builders, Quit (which the host sees as
// Host.QuitRequested), and settings kept as plain values.
namespace UnityEngine
{
	public static class Application
	{
		internal const RuntimePlatform DefaultPlatform = RuntimePlatform.Android;
		internal const NetworkReachability DefaultReachability = NetworkReachability.NotReachable;

		public static RuntimePlatform platform { get; internal set; } = DefaultPlatform;

		public static NetworkReachability internetReachability { get; internal set; } = DefaultReachability;

		public static string persistentDataPath { get; internal set; } =
			System.IO.Path.Combine(System.IO.Path.GetTempPath(), "persistent-data");

		public static bool runInBackground { get; set; }

		public static int targetFrameRate { get; set; } = -1;

		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

		public static void Quit()
		{
			Host.quitRequested = true;
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.QueueLoad(Engine.SceneIndex(levelName), false, op);
			return op;
		}

		public static void LoadLevelAdditive(string name)
		{
			Engine.QueueLoad(Engine.SceneIndex(name), true, null);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.QueueLoad(Engine.SceneIndex(levelName), true, op);
			return op;
		}
	}
}
