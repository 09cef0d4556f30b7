using UnityEngine;

/// <summary>
/// Menu panels' content: the objectives list's item prefab (the same ObjectiveItem as the
/// objectives-earned list, GameplaySceneEndOfRun.cs), the options list (a plain row and a
/// restore-purchases row that DisableIf takes away on Android unless Fortumo billing is on),
/// the HUD's pause button and the quit panel with the menu music source.
/// </summary>
public static partial class GameplayScene
{
	static void BuildMenuPanels(GameObject manager)
	{
		ObjectivesPanel objectives = manager.GetComponentInChildren<ObjectivesPanel>();
		objectives.ItemPrefab = ObjectiveItemPrefab("ObjectiveItem");

		OptionsPanel options = manager.GetComponentInChildren<OptionsPanel>();
		options.optionsList = Child(options.gameObject, "OptionsList", Vector3.zero).AddComponent<UIScrollList>();
		GameObject restore = Child(options.optionsList.gameObject, "RestorePurchasesRow", Vector3.zero);
		DisableIf disableIf = restore.AddComponent<DisableIf>();
		disableIf.Android = true;
		disableIf.ignoreIfCarrierBillingEnabled = true;
		options.optionsList.sceneItems = new GameObject[]
		{
			Child(options.optionsList.gameObject, "SoundRow", Vector3.zero),
			restore,
		};

		// The HUD's pause button: pauses and brings in PausePanel, as the back key does. GameplayPanel
		// puts it at the GUI camera's bottom-right corner less 6.375 in y, in the space of its anchor,
		// which sits a screen height up: the button shows at the top-right corner.
		GameplayPanel gameplay = manager.GetComponentInChildren<GameplayPanel>();
		GameObject anchor = Child(gameplay.gameObject, "PauseButtonAnchor", new Vector3(0f, Screen.height, 0f));
		gameplay.PauseButton = Child(anchor, "PauseButton", Vector3.zero);
		UIActionBtn pauseButton = gameplay.PauseButton.AddComponent<UIActionBtn>();
		pauseButton.scriptWithMethodToInvoke = gameplay;
		pauseButton.methodToInvoke = "OnBackPressed";

		QuitPanel quit = Panel<QuitPanel>(manager);
		quit.MenuSource = menuSource;
	}
}
