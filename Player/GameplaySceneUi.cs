using UnityEngine;

/// <summary>
/// GameplayScene's interface helpers: the in-game notification's texts and button, localized
/// texts, the platform helpers (DisableIf, ModifyTextIf, MoveIf, RemoveScrollItemIf), spinners
/// (RotateTransform) and the gamepad controllers on the panels they drive. Buttons another builder
/// already made under a panel (same name) are reused.
/// </summary>
public static partial class GameplayScene
{
	static void BuildUi(GameObject manager)
	{
		MainMenuPanel mainMenu = manager.GetComponentInChildren<MainMenuPanel>();
		GameplayPanel gameplay = manager.GetComponentInChildren<GameplayPanel>();
		PausePanel pause = manager.GetComponentInChildren<PausePanel>();
		StorePanel store = manager.GetComponentInChildren<StorePanel>();
		MoreCoinsPanel moreCoins = manager.GetComponentInChildren<MoreCoinsPanel>();

		BuildNotification();
		BuildMainMenuUi(mainMenu);

		// A coin icon on the HUD turns in game time.
		Child(gameplay.gameObject, "CoinIcon", Vector3.zero).AddComponent<RotateTransform>().axis = RotateTransform.RotationAxis.Y;

		// The run's head-start buttons: off screen until the run's intro shows those owned there.
		Child(gameplay.gameObject, "SuperBoost", new Vector3(1000f, 1000f, 0f));
		Child(gameplay.gameObject, "MegaBoost", new Vector3(1000f, 1000f, 0f));
		gameplay.SuperBoost = UiButton(gameplay.gameObject, "SuperBoost", gameplay, "OnSuperBoostPressed").gameObject;
		gameplay.MegaBoost = UiButton(gameplay.gameObject, "MegaBoost", gameplay, "OnMegaBoostPressed").gameObject;

		// Gamepad: the HUD only blocks (A is a swipe in a run), its one group the pause button (the
		// nub's moves, which steer, step through a group); the pause panel resumes.
		Gamepad<PanelGamepadInputBlocker>(gameplay.gameObject).buttonGroups.Add(Group(gameplay.PauseButton.GetComponent<UIActionBtn>()));
		PanelGamepadController pausePad = Gamepad<PanelGamepadController>(pause.gameObject);
		pausePad.buttonGroups.Add(Group(
			UiButton(pause.gameObject, "ResumeButton", pause, "OnBackPressed"),
			UiButton(pause.gameObject, "NewGameButton", pause, "OnNewGamePressed"),
			UiButton(pause.gameObject, "MainMenuButton", pause, "OnMainMenuPressed")));

		StorePanelGamepadController storePad = Gamepad<StorePanelGamepadController>(store.gameObject);
		if (store.ScrollList == null)
			store.ScrollList = Child(store.gameObject, "ScrollList", Vector3.zero).AddComponent<UIScrollList>();
		storePad.storeScrollList = store.ScrollList;
		storePad.moreCoinsGameObject = UiButton(store.gameObject, "StoreMoreCoinsButton", store, "OnMoreCoinsPressed").gameObject;
		storePad.homeGameObject = UiButton(store.gameObject, "StoreHomeButton", store, "OnBackPressed").gameObject;

		// The objectives list: one group per objective item (found a frame after the panel opens), then back.
		ObjectivesPanel objectives = manager.GetComponentInChildren<ObjectivesPanel>();
		if (objectives.ScrollList == null)
			objectives.ScrollList = Child(objectives.gameObject, "ScrollList", Vector3.zero).AddComponent<UIScrollList>();
		ScrollPanelGamepadController objectivesPad = Gamepad<ScrollPanelGamepadController>(objectives.gameObject);
		objectivesPad.scrollButtons = new System.Collections.Generic.List<PanelGamepadController.ScrollPanelButton>();
		objectivesPad.autoPopulateScrollItems = true;
		objectivesPad.buttonGroups.Add(Group(UiButton(objectives.gameObject, "ObjectivesBackButton", objectives, "OnBackPressed")));

		if (moreCoins.ScrollList == null)
			moreCoins.ScrollList = Child(moreCoins.gameObject, "ScrollList", Vector3.zero).AddComponent<UIScrollList>();
		MoreCoinsPanelGamepadController moreCoinsPad = Gamepad<MoreCoinsPanelGamepadController>(moreCoins.gameObject);
		moreCoinsPad.storeScrollList = moreCoins.ScrollList;
		moreCoinsPad.moreCoinsPanel = moreCoins;
	}

	/// <summary>
	/// The notification box (tagged InGameNotification): header, body, the button set with its
	/// dismiss button, off screen until shown; a gamepad controller that claims while it is shown.
	/// </summary>
	static void BuildNotification()
	{
		GameObject go = GameObject.FindGameObjectWithTag("InGameNotification");
		InGameNotification note = go.GetComponent<InGameNotification>();
		go.transform.position = new Vector3(1000f, 1000f, 1000f);
		note.headerText = Child(go, "NotificationHeader", Vector3.zero).AddComponent<SpriteText>();
		note.bodyText = Child(go, "NotificationBody", Vector3.zero).AddComponent<SpriteText>();
		GameObject buttons = Child(go, "NormalButtonSet", Vector3.zero);
		note.normalButtonSet = buttons.transform;

		PanelGamepadController pad = Gamepad<PanelGamepadController>(go);
		pad.inputClaimType = PanelGamepadController.InputClaimType.ZPosition;
		pad.inputPriority = PanelGamepadController.InputPriority.High;
		pad.allowInput = false;
		pad.buttonGroups.Add(Group(UiButton(buttons, "NotificationOkButton", note, "DismissNotification")));
	}

	/// <summary>
	/// The main menu's localized labels, platform-dependent buttons, a compass turning in real time
	/// (menus run at timeScale 0) and its gamepad groups.
	/// </summary>
	static void BuildMainMenuUi(MainMenuPanel mainMenu)
	{
		GameObject panel = mainMenu.gameObject;

		// Keyed by the object's name.
		Localized(panel, "Generic.LongestRun", null, SpriteTextLocalization.CapStyles.Uppercase);
		SpriteTextLocalization training = Localized(panel, "TrainingLabel", "Generic.TrainingMode", SpriteTextLocalization.CapStyles.PascalCase);
		training.prependString = "- ";
		training.appendString = " -";
		SpriteTextLocalization hint = Localized(panel, "HintText", "Sherpa.Hint.0", SpriteTextLocalization.CapStyles.Default);
		hint.gameObject.AddComponent<ShrinkToFitSpriteText>().MaxWidth = 20f;

		// The store name follows the platform.
		GameObject storeName = Child(panel, "StoreNameText", Vector3.zero);
		ModifyTextIf modify = storeName.AddComponent<ModifyTextIf>();
		modify.spriteText = storeName.AddComponent<SpriteText>();
		modify.spriteText.Text = "App Store";
		modify.Android = true;
		modify.textIsLocKey = true;
		modify.newText = "Notification.UpdateNote.Description.Google";

		// Buttons that only some builds have.
		Child(panel, "GameCenterButton", Vector3.zero).AddComponent<DisableIf>().Android = true;
		Child(panel, "RestoreButton", Vector3.zero).AddComponent<DisableIf>().CarrierBilling = true;
		Child(panel, "ShareButton", Vector3.zero).AddComponent<DisableIf>().iOS = true;
		MoveIf move = Child(panel, "ServiceButton", new Vector3(5f, 5f, 0f)).AddComponent<MoveIf>();
		move.Android = true;
		move.moveBy = new Vector3(0f, -2f, 0f);

		// A list of links; the Android build drops the rating link.
		GameObject listObject = Child(panel, "LinksList", Vector3.zero);
		UIScrollList list = listObject.AddComponent<UIScrollList>();
		GameObject forum = Child(listObject, "ForumItem", Vector3.zero);
		GameObject rate = Child(listObject, "RateItem", Vector3.zero);
		RemoveScrollItemIf remove = rate.AddComponent<RemoveScrollItemIf>();
		remove.scrollList = list;
		remove.Android = true;
		list.sceneItems = new GameObject[] { forum, rate };

		RotateTransform compass = Child(panel, "CompassNeedle", Vector3.zero).AddComponent<RotateTransform>();
		compass.axis = RotateTransform.RotationAxis.Z;
		compass.useRealTime = true;

		PanelGamepadController pad = Gamepad<PanelGamepadController>(panel);
		pad.buttonGroups.Add(Group(UiButton(panel, "PlayNowButton", mainMenu, "OnPlayNowPressed")));
		pad.buttonGroups.Add(Group(
			UiButton(panel, "StoreButton", mainMenu, "OnStorePressed"),
			UiButton(panel, "OptionsButton", mainMenu, "OnOptionsPressed"),
			UiButton(panel, "StatsButton", mainMenu, "OnStatsPressed")));
	}

	static SpriteTextLocalization Localized(GameObject parent, string name, string key, SpriteTextLocalization.CapStyles capStyle)
	{
		GameObject go = Child(parent, name, Vector3.zero);
		go.AddComponent<SpriteText>();
		SpriteTextLocalization localization = go.AddComponent<SpriteTextLocalization>();
		localization.key = key;
		localization.capStyle = capStyle;
		return localization;
	}

	static T Gamepad<T>(GameObject panel) where T : PanelGamepadController
	{
		T pad = panel.GetComponent<T>();
		if (pad == null)
			pad = panel.AddComponent<T>();
		return pad;
	}

	static PanelGamepadController.PanelButtonGroup Group(params UIActionBtn[] buttons)
	{
		PanelGamepadController.PanelButtonGroup group = new PanelGamepadController.PanelButtonGroup();
		foreach (UIActionBtn button in buttons)
		{
			PanelGamepadController.PanelButton panelButton = new PanelGamepadController.PanelButton();
			panelButton.button = button;
			group.buttons.Add(panelButton);
		}
		return group;
	}

	/// <summary>The button of that name under the parent (made if missing), wired to script.method.</summary>
	static UIActionBtn UiButton(GameObject parent, string name, MonoBehaviour script, string method)
	{
		Transform existing = parent.transform.Find(name);
		GameObject go = existing != null ? existing.gameObject : Child(parent, name, Vector3.zero);
		UIActionBtn button = go.GetComponent<UIActionBtn>();
		if (button == null)
			button = go.AddComponent<UIActionBtn>();
		if (button.scriptWithMethodToInvoke == null)
		{
			button.scriptWithMethodToInvoke = script;
			button.methodToInvoke = method;
		}
		return button;
	}
}
