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
		Panel<ObjectivesEarnedPanel>(managerObject);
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
		Panel<StorePanel>(managerObject);
		MoreCoinsPanel moreCoins = Panel<MoreCoinsPanel>(managerObject);
		options.StorePanel = moreCoins;

		GameObject notification = GameObject.FindGameObjectWithTag("InGameNotification");
		if (notification != null)
			notification.GetComponent<InGameNotification>().GameplayPanel = gameplay;

		BuildGiftBags(levelSelect);
		BuildMoreCoins(moreCoins);
		return managerObject;
	}

	static T Panel<T>(GameObject manager) where T : MonoBehaviour
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.parent = manager.transform;
		go.AddComponent<UIPanel>();
		return go.AddComponent<T>();
	}

	// ---- level select: the gift bags ----

	/// <summary>
	/// The three gift-bag popups the level select shows ("GiftBagGreen", "GiftBagOverflow",
	/// "GiftBagLocalTyrant") and its plain gift-bag popup; each bag holds a coins and a grubs item
	/// and a buy button.
	/// </summary>
	static void BuildGiftBags(LevelSelectPanel levelSelect)
	{
		levelSelect.giftBagPopup = GiftBagPopupObject(levelSelect.gameObject, "GiftBagPopup", 500, 5);
		levelSelect.greenGiftBag = GiftBagPopupObject(levelSelect.gameObject, "GiftBagGreen", 5000, 10);
		levelSelect.overflowGiftBag = GiftBagPopupObject(levelSelect.gameObject, "GiftBagOverflow", 20000, 30);
		levelSelect.localTyrantGiftBag = GiftBagPopupObject(levelSelect.gameObject, "GiftBagLocalTyrant", 50000, 80);
	}

	static GiftBagPopup GiftBagPopupObject(GameObject parent, string name, int coins, int grubs)
	{
		GameObject go = Child(parent, name, new Vector3(1000f, 1000f, 1000f));
		GiftBagPopup popup = go.AddComponent<GiftBagPopup>();
		GameObject bagObject = Child(go, "GiftBag", Vector3.zero);
		GiftBag bag = bagObject.AddComponent<GiftBag>();
		bag.IsWhichGiftBag = go;
		GameObject buy = Child(bagObject, "BuyButton", Vector3.zero);
		UIActionBtn button = buy.AddComponent<UIActionBtn>();
		Scenes.Wire(bag, "_buyButton", button);
		Scenes.Wire(bag, "_items", new System.Collections.Generic.List<GiftBagItem>
		{
			CurrencyGiftBagItemObject(bagObject, "Coins", CurrencyGiftBagItem.GiftBagItemType.Coins, coins),
			CurrencyGiftBagItemObject(bagObject, "Grubs", CurrencyGiftBagItem.GiftBagItemType.Grubs, grubs),
		});
		Scenes.Wire(popup, "_giftBags", new System.Collections.Generic.List<GiftBag> { bag });
		return popup;
	}

	static GiftBagItem CurrencyGiftBagItemObject(GameObject parent, string name, CurrencyGiftBagItem.GiftBagItemType type, int amount)
	{
		GameObject go = Child(parent, name, Vector3.zero);
		CurrencyGiftBagItem currency = go.AddComponent<CurrencyGiftBagItem>();
		currency.currency = type;
		currency.itemName = name;
		currency.icon = Item(name + "Icon");
		currency.icon.AddComponent<MeshRenderer>();
		GiftBagItem item = go.AddComponent<GiftBagItem>();
		Scenes.Wire(item, "currencyItem", currency);
		Scenes.Wire(item, "amount", amount);
		Scenes.Wire(item, "iconParent", Child(go, "Icon", Vector3.zero));
		return item;
	}

	// ---- more coins ----

	static void BuildMoreCoins(MoreCoinsPanel moreCoins)
	{
		moreCoins.ItemGameObjects = new GameObject[0];
	}
}
