// Engine stand-in plumbing (no Unity counterpart): the host's side of the engine, used by the
// Player, the tests and other stand-ins. It registers scenes and resources, runs frames on the
// deterministic clock, feeds input and application events, and sets what the platform would.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		internal static bool quitRequested;

		// Raised once each frame after the behaviours' Update, coroutines and Invokes.
		public static event Action FrameUpdate;

		public static bool QuitRequested
		{
			get { return quitRequested; }
		}

		// Application.persistentDataPath.
		public static string PersistentDataPath
		{
			get { return Application.persistentDataPath; }
			set { Application.persistentDataPath = value; }
		}

		// Application.platform (Android after Reset).
		public static RuntimePlatform Platform
		{
			get { return Application.platform; }
			set { Application.platform = value; }
		}

		// Application.internetReachability (NotReachable after Reset).
		public static NetworkReachability InternetReachability
		{
			get { return Application.internetReachability; }
			set { Application.internetReachability = value; }
		}

		// Exceptions thrown by engine-called code (lifecycle messages, SendMessage, Invoke,
		// coroutines, scene builders) since the last Reset; each is also written to standard error
		// and the frame goes on, as in Unity.
		public static IReadOnlyList<Exception> Exceptions
		{
			get { return Engine.exceptions; }
		}

		public static void Reset()
		{
			Engine.Reset();
			Resources.registry.Clear();
			Input.Reset();
			Time.Reset();
			Random.Reset();
			Application.platform = Application.DefaultPlatform;
			Application.internetReachability = Application.DefaultReachability;
			quitRequested = false;
		}

		// The build index is the order of registration (scene 0 first). build() creates the scene's
		// objects; their Awake/OnEnable run after build() returns, so it may wire fields first.
		public static void RegisterScene(string name, Action build)
		{
			Engine.sceneNames.Add(name);
			Engine.sceneBuilders.Add(build);
		}

		public static void RegisterResource(string path, Object asset)
		{
			Resources.registry[path] = asset;
		}

		// A GameObject outside the scene, like a prefab asset: it and the objects parented under it
		// get no lifecycle calls, are not found by Find/FindGameObjectWithTag and take no part in
		// triggers; Object.Instantiate clones it into the scene.
		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.isPrefab = true;
			return go;
		}

		// Loads scene 0 at once.
		public static void Start()
		{
			Engine.LoadNow(0, false);
		}

		public static void Step()
		{
			Engine.Step();
		}

		public static void Run(float seconds)
		{
			double end = Time.realTime + seconds - 1e-6;
			while (Time.realTime < end && !quitRequested)
				Engine.Step();
		}

		public static void Pause(bool paused)
		{
			Engine.SendPause(paused);
		}

		public static void Quit()
		{
			Engine.SendQuit();
			quitRequested = true;
		}

		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
				Input.held.Add(key);
			else
				Input.held.Remove(key);
		}

		public static void SetMouse(Vector3 position, bool button0)
		{
			Input.mousePosition = position;
			Input.mouseHeld = button0;
		}

		public static void SetAcceleration(Vector3 acceleration)
		{
			Input.acceleration = acceleration;
		}

		internal static void RaiseFrameUpdate()
		{
			Action handler = FrameUpdate;
			if (handler != null)
				handler();
		}
	}
}
