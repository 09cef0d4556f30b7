using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// "GameplayScene": the run (GameWorld with its track-piece prefabs and pools, the Adventurer,
/// input, coins, chopper, camera, music) and the menus (a UIPanelManager with the panels, built in
/// GameplaySceneMenus.cs). Only what the code dereferences is created; art is blank.
/// </summary>
public static partial class GameplayScene
{
	// Length of a plain straight piece and half-width of a turn piece.
	public const float StraightLength = 10f;
	public const float TurnHalf = 3f;
	public const int CharacterCount = 13;

	// Objects the menu builder and the background-loading scene reuse.
	static Camera mainCamera;
	static Camera guiCamera;
	static Chopper chopper;
	static Adventurer adventurer;
	static GameWorld gameWorld;
	static MusicManager musicManager;
	static AudioSource menuSource;
	static GameObject prefabRoot;
	// Track-piece and item prefabs by the name of the GameWorld field that holds them.
	static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

	public static void Build()
	{
		prefabs.Clear();
		prefabRoot = Host.CreatePrefab("Prefabs");
		List<GameObject> roots = new List<GameObject>();

		// Camera, GUI camera and the audio listener with the menu music and the music manager.
		GameObject cameraOrigin = new GameObject("CameraOrigin");
		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.tag = "MainCamera";
		mainCamera = cameraObject.AddComponent<Camera>();
		cameraObject.transform.parent = cameraOrigin.transform;
		cameraObject.transform.localPosition = new Vector3(0f, 3f, -6f);
		cameraObject.transform.localRotation = Quaternion.Euler(20f, 0f, 0f);
		roots.Add(cameraOrigin);

		// The GUI camera stands behind the interface, which the game lays out from z 0 to -21 (the
		// gift bags) and hides at z 1000, past the camera's far plane.
		GameObject guiCameraObject = new GameObject("GUICamera");
		guiCameraObject.transform.position = new Vector3(0f, 0f, -30f);
		guiCamera = guiCameraObject.AddComponent<Camera>();
		roots.Add(guiCameraObject);

		GameObject listener = new GameObject("AudioListener");
		listener.tag = "AudioListener";
		listener.AddComponent<AudioListener>();
		menuSource = listener.AddComponent<AudioSource>();
		menuSource.clip = Clip("MenuMusicLoop");
		menuSource.loop = true;
		musicManager = listener.AddComponent<MusicManager>();
		List<MusicManager.MusicTrack> tracks = new List<MusicManager.MusicTrack>();
		foreach (string set in musicManager.TagSets)
		{
			for (int i = 0; i < 2; i++)
			{
				MusicManager.MusicTrack track = new MusicManager.MusicTrack();
				track.tag = set;
				track.clip = Clip("Music-" + set + "-" + i);
				tracks.Add(track);
			}
		}
		musicManager.Tracks = tracks.ToArray();
		roots.Add(listener);

		GameObject musicPlayer = new GameObject("Music Player");
		musicPlayer.AddComponent<AudioSource>();
		musicPlayer.AddComponent<AudioSource>();
		musicManager.Sources = musicPlayer.GetComponents<AudioSource>();
		roots.Add(musicPlayer);

		// Hero, chopper, world, coins, input.
		BuildChopper(roots);
		BuildAdventurer(roots);
		BuildWorld(roots);

		GameObject inputObject = new GameObject("InputManager");
		inputObject.AddComponent<InputManager>();
		roots.Add(inputObject);

		GameObject moga = new GameObject("MogaControllerManager");
		moga.AddComponent<Moga_ControllerManager>();
		roots.Add(moga);

		// Objects the state and billing code finds by tag or name.
		GameObject notification = new GameObject("InGameNotification");
		notification.tag = "InGameNotification";
		notification.AddComponent<InGameNotification>();
		roots.Add(notification);

		roots.Add(Receiver<RecvAndroidMessage>());
		roots.Add(Receiver<RecvAndroidMessageGiftBag>());
		roots.Add(Receiver<RecvAndroidMessageGoOn>());
		roots.Add(Receiver<RecvAndroidMessagePlay>());
		roots.Add(Receiver<RecvAndroidExitMessage>());

		GameObject popups = new GameObject("PopupQueue");
		popups.AddComponent<PopupQueue>();
		roots.Add(popups);

		// The menus.
		roots.Add(BuildPanels());
		BuildOffers(roots[roots.Count - 1], roots);
		BuildUi(GameObject.Find("UIPanelManager"));

		Placeholders.Fill(roots.ToArray());
	}

	static GameObject Receiver<T>() where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.AddComponent<T>();
		return go;
	}

	public static AudioClip Clip(string name)
	{
		AudioClip clip = new AudioClip();
		clip.name = name;
		return clip;
	}

	static GameObject Child(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		return go;
	}

	static Animation AnimationWith(GameObject go, params string[] clips)
	{
		Animation animation = go.GetComponent<Animation>();
		if (animation == null)
			animation = go.AddComponent<Animation>();
		foreach (string clip in clips)
			animation.AddClip(clip, 1f);
		return animation;
	}

	// ---- hero ----

	static void BuildChopper(List<GameObject> roots)
	{
		GameObject go = new GameObject("Chopper");
		go.transform.position = new Vector3(0f, 30f, 0f);
		chopper = go.AddComponent<Chopper>();
		chopper.HangTransform = Child(go, "HangTransform", new Vector3(0f, -3f, 0f)).transform;
		roots.Add(go);
	}

	static readonly string[] HeroClips =
	{
		"run", "flip", "jump", "trip", "slideenter", "slide", "slideleft", "slideright",
		"tiltleft", "tiltright", "tiltforward", "tiltbackward", "basejumping", "miningcart",
		"tobstand", "kayak", "boatstraight", "swim", "fall", "ropehang", "sit",
	};

	static void BuildAdventurer(List<GameObject> roots)
	{
		GameObject go = new GameObject("Adventurer");
		go.tag = "Player";
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.useGravity = false;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = new Vector3(0f, 0.875f, 0f);
		box.size = new Vector3(0.5f, 1.75f, 0.5f);
		adventurer = go.AddComponent<Adventurer>();
		adventurer.chopper = chopper;

		// Props kept apart from the hero, whose first child must be its mesh.
		GameObject props = new GameObject("AdventurerProps");
		GameObject parachute = Child(props, "ParachuteMesh", Vector3.zero);
		AnimationWith(parachute, "open", "close");
		adventurer.ParachuteMesh = parachute;
		GameObject magnetTrigger = Child(props, "MagnetTrigger", Vector3.zero);
		BoxCollider magnetBox = magnetTrigger.AddComponent<BoxCollider>();
		magnetBox.center = new Vector3(0f, 1f, 4f);
		magnetBox.size = new Vector3(8f, 4f, 12f);
		magnetTrigger.AddComponent<Magnet>();
		adventurer.MagnetTriggerGameObject = magnetTrigger;
		roots.Add(props);
		roots.Add(go);

		for (int i = 0; i < CharacterCount; i++)
			Host.RegisterResource("AdventurerMesh-" + i, MakeAdventurerMesh(i));
	}

	/// <summary>
	/// A character: its first child is the animated body holding the rig path the particles are
	/// attached to; the gear props are blank children.
	/// </summary>
	static GameObject MakeAdventurerMesh(int character)
	{
		GameObject go = Host.CreatePrefab("AdventurerMesh-" + character);
		AdventurerMesh mesh = go.AddComponent<AdventurerMesh>();
		GameObject body = Child(go, "Grylls", Vector3.zero);
		body.AddComponent<SkinnedMeshRenderer>();
		AnimationWith(body, HeroClips);
		GameObject bone = body;
		foreach (string part in new[] { "MAIN_CTRL", "The_Rig:Rig_Tron_01:transform1", "The_Rig:Rig_Tron_01:M_Spine_01", "The_Rig:Rig_Tron_01:M_Spine_02" })
			bone = Child(bone, part, Vector3.zero);
		mesh.GryllsMesh = body;
		mesh.GryllsRenderer = body.GetComponent<SkinnedMeshRenderer>();
		mesh.ZennoroRenderer = mesh.GryllsRenderer;
		if (character != 6)
			mesh.JetpackParticleSystems = new ParticleSystem[0];
		Placeholders.Fill(go);
		return go;
	}

	// ---- world ----

	static void BuildWorld(List<GameObject> roots)
	{
		GameObject origin = new GameObject("Origin");
		roots.Add(origin);

		GameObject worldObject = new GameObject("GameWorld");
		worldObject.transform.parent = origin.transform;
		gameWorld = worldObject.AddComponent<GameWorld>();
		gameWorld.adventurer = adventurer;
		gameWorld.Origin = origin.transform;
		gameWorld.CameraOrigin = mainCamera.transform.parent;
		gameWorld.CameraTransform = mainCamera.transform;
		gameWorld.GUICamera = guiCamera;
		gameWorld.MusicMgr = musicManager;
		gameWorld.PlatformContainerTransform = Child(worldObject, "PlatformContainer", Vector3.zero).transform;

		GameObject coinTarget = new GameObject("CoinTarget");
		coinTarget.transform.position = new Vector3(-8f, 5f, 1f);
		gameWorld.CoinTargetTransform = coinTarget.transform;
		roots.Add(coinTarget);

		GameObject animals = new GameObject("Animals");
		for (int i = 0; i < 3; i++)
			AnimationWith(Child(animals, "Animal" + i, new Vector3(i - 1f, 0f, 0f)), "run");
		gameWorld.AnimalsTransform = animals.transform;
		roots.Add(animals);

		GameObject water = new GameObject("Water");
		gameWorld.WaterTransforms = new Transform[]
		{
			Child(water, "Water0", new Vector3(0f, -5f, 0f)).transform,
			Child(water, "Water1", new Vector3(0f, -5f, 100f)).transform,
		};
		roots.Add(water);

		gameWorld.EnvironmentColors = new Color[]
		{
			new Color(0.55f, 0.7f, 0.5f), new Color(0.9f, 0.75f, 0.5f), new Color(0.4f, 0.6f, 0.4f),
			new Color(0.75f, 0.8f, 0.9f), new Color(0.45f, 0.5f, 0.4f),
		};

		GameObject spawnerObject = new GameObject("CollectibleSpawner");
		CollectibleSpawner spawner = spawnerObject.AddComponent<CollectibleSpawner>();
		gameWorld.collectibleSpawner = spawner;
		roots.Add(spawnerObject);

		BuildPrefabs();
		spawner.CollectiblePrefab = Prefab("Coin");
		AssignWorldPrefabs(gameWorld);

		// Pools the inspector would have baked.
		GameObject baked = new GameObject("Cache-Baked");
		gameWorld.CaveCache = BakedCache(baked, Prefab("CavePrefab"), 1);
		gameWorld.ForestLoadingGapCache = BakedCache(baked, Prefab("ForestLoadingGap"), 2);
		gameWorld.DuneCaches = new PrefabCache[GameWorld.EnvironmentCount];
		for (int i = 0; i < GameWorld.EnvironmentCount; i++)
			gameWorld.DuneCaches[i] = BakedCache(baked, Prefab("DunePrefabs"), 12);
		gameWorld.MegaCoinCache = BakedCache(baked, Prefab("MegaCoinPrefab"), 2);
		gameWorld.CoinMagnetCache = BakedCache(baked, Prefab("CoinMagnetPrefab"), 2);
		gameWorld.BoostCache = BakedCache(baked, Prefab("BoostPrefab"), 2);
		roots.Add(baked);
	}

	static PrefabCache BakedCache(GameObject parent, GameObject prefab, int size)
	{
		GameObject go = Child(parent, "Cache-" + prefab.name, Vector3.zero);
		PrefabCache cache = go.AddComponent<PrefabCache>();
		cache.Initialize(prefab, size, true);
		return cache;
	}

	public static GameObject Prefab(string field)
	{
		GameObject prefab;
		prefabs.TryGetValue(field, out prefab);
		return prefab;
	}

	/// <summary>
	/// Every GameObject and GameObject[] field of GameWorld named after a prefab gets it; arrays
	/// hold it once per environment.
	/// </summary>
	static void AssignWorldPrefabs(GameWorld world)
	{
		foreach (System.Reflection.FieldInfo field in typeof(GameWorld).GetFields())
		{
			GameObject prefab = Prefab(field.Name);
			if (prefab == null)
				continue;
			if (field.FieldType == typeof(GameObject))
				field.SetValue(world, prefab);
			else if (field.FieldType == typeof(GameObject[]))
			{
				GameObject[] array = new GameObject[GameWorld.EnvironmentCount];
				for (int i = 0; i < array.Length; i++)
					array[i] = prefab;
				field.SetValue(world, array);
			}
		}
	}

	// ---- the background-loading scene ----

	/// <summary>
	/// "BackgroundLoadingScene": the loader, given the prefabs of the later stages and
	/// environments under the names GameWorld uses for them; the Swamp's gaps are its gator pits.
	/// </summary>
	public static void BuildBackgroundLoading()
	{
		GameObject go = new GameObject("BackgroundLoader");
		BackgroundLoader loader = go.AddComponent<BackgroundLoader>();
		foreach (System.Reflection.FieldInfo field in typeof(BackgroundLoader).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
		{
			if (!field.IsPublic && !System.Attribute.IsDefined(field, typeof(SerializeField)))
				continue;
			GameObject prefab = Prefab(field.Name);
			if (prefab == null)
				continue;
			if (field.FieldType == typeof(GameObject))
				field.SetValue(loader, prefab);
			else if (field.FieldType == typeof(GameObject[]))
			{
				GameObject[] array = new GameObject[GameWorld.EnvironmentCount];
				for (int i = 0; i < array.Length; i++)
					array[i] = prefab;
				field.SetValue(loader, array);
			}
		}
		loader.GapPrefabs[(int)GameWorld.Environment.Swamp] = Prefab("SwampGapPrefab");
	}
}
