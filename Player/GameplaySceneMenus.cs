using UnityEngine;

/// <summary>
/// The menus of GameplayScene: a UIPanelManager whose children are the panels, each an object
/// named after its class carrying the kit's UIPanel and the game's panel script. MainMenuPanel
/// comes first, then GameplayPanel and SaveMePanel (their indices are GameWorld.PanelName's), then
/// every other panel the code brings in. The panels' own content (store items, gift bags, ...)
/// is built here too.
/// </summary>
public static partial class GameplayScene
{
	static GameObject BuildPanels()
	{
		GameObject managerObject = new GameObject("UIPanelManager");
		managerObject.AddComponent<UIPanelManager>();

		MainMenuPanel mainMenu = Panel<MainMenuPanel>(managerObject);

		GameplayPanel gameplay = Panel<GameplayPanel>(managerObject);
		gameplay.chopper = chopper;
		gameplay.MusicMgr = musicManager;
		gameplay.GUICamera = guiCamera;
		gameplay.WorldCameraGameObject = mainCamera.gameObject;

		Panel<SaveMePanel>(managerObject);
		PausePanel pause = Panel<PausePanel>(managerObject);
		pause.NextObjective = Child(pause.gameObject, "NextObjective", Vector3.zero).AddComponent<ObjectiveItem>();
		LevelSelectPanel levelSelect = Panel<LevelSelectPanel>(managerObject);
		OptionsPanel options = Panel<OptionsPanel>(managerObject);
		options.MusicMgr = musicManager;
		options.GUICamera = guiCamera;
		Panel<ObjectivesPanel>(managerObject);
		Panel<StatsPanel>(managerObject);
		BuildObjectivesEarned(Panel<ObjectivesEarnedPanel>(managerObject));
		GameOverPanel gameOver = Panel<GameOverPanel>(managerObject);
		gameOver.MusicMgr = musicManager;
		gameOver.gameObject.AddComponent<AudioSource>();
		gameOver.MenuMusicLoop = musicManager.gameObject.AddComponent<AudioMenuMusicLoop>();
		gameOver.MenuMusicLoop.MenuSource = menuSource;
		GameObject hill = Child(gameOver.gameObject, "GreenHill", Vector3.zero);
		gameOver.GreenHillGameObject = hill;
		gameOver.HillPath = Child(hill, "HillPath", Vector3.zero).AddComponent<iTweenPath>();
		gameOver.HillPath.pathName = "HillPath";
		for (int i = 0; i < 5; i++)
			gameOver.HillPath.nodes.Add(new Vector3(i * 2f, i * 0.5f, 0f));
		BuildStore(Panel<StorePanel>(managerObject));
		MoreCoinsPanel moreCoins = Panel<MoreCoinsPanel>(managerObject);
		options.StorePanel = moreCoins;
		BuildMenuPanels(managerObject);

		GameObject notification = GameObject.FindGameObjectWithTag("InGameNotification");
		if (notification != null)
			notification.GetComponent<InGameNotification>().GameplayPanel = gameplay;

		BuildCoins(gameplay);
		return managerObject;
	}

	static T Panel<T>(GameObject manager) where T : MonoBehaviour
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.parent = manager.transform;
		go.AddComponent<UIPanel>();
		return go.AddComponent<T>();
	}
}
