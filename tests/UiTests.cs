/*
 * UI tests drive the game through console taps, keys and waits, and call GameState directly to
 * queue in-game notifications. They read the result from label texts, panel names, transform
 * positions and scales, the popup queue statics and the billing call log. Notifications and other
 * popups go through one queue and show one at a time. Gamepad input goes to the controller on top
 * of PanelGamepadController.inputStack.
 */
using UnityEngine;
using Xunit;

/// <summary>In-game notifications, the popup queue, localized texts, platform helpers, gamepad navigation, spinners.</summary>
public class UiTests
{
	/// <summary>
	/// GameObject.Find sees only active objects, so reading a hidden or missing label throws
	/// instead of returning text.
	/// </summary>
	static string Text(string name)
	{
		return GameObject.Find(name).GetComponent<SpriteText>().Text;
	}

	/// <summary>
	/// Transform.Find also finds inactive children, so the menu's objects can be checked even when
	/// another panel is current.
	/// </summary>
	static Transform MainMenu
	{
		get { return UIPanelManager.instance.transform.Find("MainMenuPanel"); }
	}

	[Fact]
	public void NotificationShowsLocalizedTextAndIsDismissedByButtonOrEscapeThenTheNextShows()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		// Two notifications are asked for at once. The first shows and the second waits in the
		// queue until the first is dismissed.
		GameState.Instance.DisplayInGameNotification(GameState.GameNotification.GearNote);
		GameState.Instance.DisplayInGameNotification(GameState.GameNotification.SupplyDropNote);
		Transform box = GameObject.FindGameObjectWithTag("InGameNotification").transform;

		Assert.True(InGameNotification.showing);
		Assert.Equal("Gear Up", Text("NotificationHeader"));
		Assert.Equal("You can equip two pieces of gear. Choose them in the store before you run.", Text("NotificationBody"));
		// A shown notification box sits at this local position in front of the menu. A dismissed
		// one is moved to z 1000, off the view.
		Assert.Equal(new Vector3(0f, 7f, -16f), box.localPosition);

		console.Execute("tap NotificationOkButton");
		Assert.True(InGameNotification.showing);
		Assert.Equal("Supply Drops", Text("NotificationHeader"));

		// Escape closes the box only: the menu under it does not hear the back button.
		console.Execute("key Escape");
		// Escape is consumed by the box, so the menu does not quit or change panel, and nothing is
		// left queued.
		Assert.False(InGameNotification.showing);
		Assert.False(PopupQueue.showingPopup);
		Assert.Equal(1000f, box.position.z);
		Assert.False(Host.QuitRequested);
		Assert.Equal("MainMenuPanel", TestGame.CurrentPanel);
		TestGame.NoExceptions();
	}

	[Fact]
	public void PopupsAskedForWhileOneShowsWaitTheirTurnInOrder()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		console.Execute("tap OnOptionsPressed");
		Transform mogaPopup = UIPanelManager.instance.CurrentPanel.GetComponent<OptionsPanel>().MogaPopupGameObject.transform;

		// The moga popup is asked for while the notification shows, so it queues and stays away
		// from its shown z of -14. The update note queues behind it.
		GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPErrorNote);
		console.Execute("tap ViewMogaControls");
		GameState.Instance.DisplayInGameNotification(GameState.GameNotification.UpdateNote);
		Assert.Equal("Store Unavailable", Text("NotificationHeader"));
		Assert.NotEqual(-14f, mogaPopup.localPosition.z);

		// Dismissing the notification opens the moga popup, so the queue still counts a popup as
		// showing.
		console.Execute("tap NotificationOkButton");
		Assert.False(InGameNotification.showing);
		Assert.Equal(-14f, mogaPopup.localPosition.z);
		Assert.True(PopupQueue.showingPopup);

		// Hiding the moga popup moves it to z 1000 and lets the update note show last. Dismissing
		// that leaves the queue empty and idle.
		console.Execute("tap HideMogaControls");
		Assert.Equal(1000f, mogaPopup.localPosition.z);
		Assert.True(InGameNotification.showing);
		Assert.Equal("A new version of the game is available. Get it from Google Play.", Text("NotificationBody"));

		console.Execute("tap NotificationOkButton");
		Assert.False(PopupQueue.showingPopup);
		Assert.Empty(PopupQueue.popupQueue);
		TestGame.NoExceptions();
	}

	[Fact]
	public void PopupsAskedForInARunStartedOverAnOpenPopupEachShowInTurn()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		console.Execute("tap OnPlayPressed");
		console.Execute("tap CloseRewardsButton");
		// The run starts with the service popup open, which empties the queue.
		console.Execute("tap OnServicePressed");
		// Three notifications asked for in the run each show only after the one before is
		// dismissed, in the order they were asked for.
		console.Execute("tap OnPlayPressed");
		GameState.Instance.DisplayInGameNotification(GameState.GameNotification.GearNote);
		GameState.Instance.DisplayInGameNotification(GameState.GameNotification.SupplyDropNote);
		GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPErrorNote);

		console.Execute("tap NotificationOkButton");
		Assert.Equal("Supply Drops", Text("NotificationHeader"));
		console.Execute("tap NotificationOkButton");
		Assert.Equal("Store Unavailable", Text("NotificationHeader"));
		TestGame.NoExceptions();
	}

	[Fact]
	public void LocalizedTextsShowTheTableAndAreSetAgainWhenTheLanguageChanges()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		Assert.Equal("BEST RUN", Text("Generic.LongestRun"));
		Assert.Equal("- Training Mode -", Text("TrainingLabel"));
		SpriteText hint = GameObject.Find("HintText").GetComponent<SpriteText>();
		Assert.Equal("Swipe up to jump over low obstacles.", hint.Text);
		// The hint's width must be at most 20 units and within 0.01 units per character of it.
		Assert.InRange(hint.GetWidth(hint.Text), 20f - hint.Text.Length * 0.01f, 20f);

		// A text changed by hand is set again from the table by the "OnLocalize" message.
		GameObject.Find("StoreNameText").GetComponent<SpriteText>().Text = "changed";
		// A changed language reaches the texts on the next frame through the OnLocalize message,
		// which resets each of them from the table. The text changed by hand is reset as well.
		Localization.instance.ChineseFontGroup = new[] { "- ", " -" };
		Localization.instance.currentLanguage = "Chinese";
		console.Execute("wait 0.1");

		Assert.Equal("Best Run", Text("Generic.LongestRun"));
		Assert.Equal("TRAINING MODE", Text("TrainingLabel"));
		Assert.Equal("A new version of the game is available. Get it from Google Play.", Text("StoreNameText"));
		TestGame.NoExceptions();
	}

	[Fact]
	public void PlatformHelpersChangeTheirObjectsOnlyOnThePlatformsTheyName()
	{
		TestGame.ToMainMenu();
		// On the default platform the Game Center button is removed, the share button stays, and
		// the links list keeps only the forum item. The service button sits at y 3.
		Transform menu = MainMenu;
		Assert.Null(menu.Find("GameCenterButton"));
		Assert.Null(GameObject.Find("GameCenterButton"));
		Assert.Null(GameObject.Find("RestoreButton"));
		Assert.True(menu.Find("ShareButton").gameObject.activeSelf);
		Assert.Equal(new Vector3(5f, 3f, 0f), menu.Find("ServiceButton").localPosition);
		UIScrollList links = menu.Find("LinksList").GetComponent<UIScrollList>();
		Assert.Equal(1, links.Count);
		Assert.Equal("ForumItem", links.GetItem(0).gameObject.name);
		Assert.Null(GameObject.Find("RateItem"));

		// The platform text with a localization key is set again each time it is enabled.
		GameObject storeName = menu.Find("StoreNameText").gameObject;
		Assert.Equal("A new version of the game is available. Get it from Google Play.", Text("StoreNameText"));
		// Turning the object off and on again makes its helper set the text from the table once
		// more.
		storeName.GetComponent<SpriteText>().Text = "changed";
		storeName.SetActive(false);
		storeName.SetActive(true);
		Assert.Equal("A new version of the game is available. Get it from Google Play.", Text("StoreNameText"));
		TestGame.NoExceptions();

		// On iOS the other way round; the carrier-billing flag removes its object everywhere.
		PlayerConsole console = TestGame.Start();
		// The platform is set after the start but before any frame runs, so the helpers already
		// see iOS when they start.
		Host.Platform = RuntimePlatform.IPhonePlayer;
		console.Execute("wait 3");
		menu = MainMenu;
		Assert.True(menu.Find("GameCenterButton").gameObject.activeSelf);
		Assert.Null(GameObject.Find("ShareButton"));
		Assert.Null(GameObject.Find("RestoreButton"));
		Assert.Equal(new Vector3(5f, 5f, 0f), menu.Find("ServiceButton").localPosition);
		Assert.Equal("App Store", Text("StoreNameText"));
		Assert.Equal(2, menu.Find("LinksList").GetComponent<UIScrollList>().Count);
		TestGame.NoExceptions();
	}

	[Fact]
	public void GamepadNavigatesTheTopPanelAndBuysInTheStore()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		GameState.Instance.Coins = 1000;
		console.Execute("pad connect");
		console.Execute("wait 0.5");
		Transform menu = MainMenu;
		// The selected button is drawn at 1.1 times its size and the others at 1. The waits give
		// the scaling time to finish.
		Assert.Equal(1.1f, menu.Find("PlayNowButton").localScale.x, 3);

		// Up: the next group (store, options, stats); right: the next button; back left.
		console.Execute("key UpArrow");
		console.Execute("wait 0.5");
		Assert.Equal(1f, menu.Find("PlayNowButton").localScale.x, 3);
		Assert.Equal(1.1f, menu.Find("StoreButton").localScale.x, 3);
		console.Execute("key RightArrow");
		console.Execute("wait 0.5");
		Assert.Equal(1.1f, menu.Find("OptionsButton").localScale.x, 3);
		console.Execute("key LeftArrow");
		console.Execute("wait 0.5");

		console.Execute("key JoystickButton0");
		console.Execute("wait 0.5");
		Assert.Equal("StorePanel", TestGame.CurrentPanel);

		// The store's controller now has the input: walk to the chopper and buy it with coins.
		StorePanelGamepadController store = UIPanelManager.instance.CurrentPanel.GetComponent<StorePanelGamepadController>();
		// Opening the store pushes its controller onto the input stack, and the top entry is the
		// one that takes the keys.
		Assert.Same(store, PanelGamepadController.inputStack[PanelGamepadController.inputStack.Count - 1]);
		// Up is pressed at most 40 times until the chopper's coin button is selected. 1000 coins
		// less one chopper at 500 leaves 500.
		for (int i = 0; i < 40 && !IsStoreItem(store, GameState.SaveKey.ResurrectCount); i++)
		{
			console.Execute("key UpArrow");
			console.Execute("wait 0.3");
		}
		Assert.True(IsStoreItem(store, GameState.SaveKey.ResurrectCount));
		int choppers = GameState.Instance.ResurrectCount;
		console.Execute("key JoystickButton0");
		console.Execute("wait 0.5");
		Assert.Equal(choppers + 1, GameState.Instance.ResurrectCount);
		Assert.Equal(500, GameState.Instance.Coins);

		// On to the more-coins button, then the coin store's controller asks for a pack.
		for (int i = 0; i < 60 && store.selectedButton.button.name != "StoreMoreCoinsButton"; i++)
		{
			console.Execute("key UpArrow");
			console.Execute("wait 0.3");
		}
		console.Execute("key JoystickButton0");
		console.Execute("wait 0.5");
		Assert.Equal("MoreCoinsPanel", TestGame.CurrentPanel);
		MoreCoinsPanelGamepadController coinStore = UIPanelManager.instance.CurrentPanel.GetComponent<MoreCoinsPanelGamepadController>();
		for (int i = 0; i < 20 && ((MoreCoinsPanelGamepadController.MoreCoinsPanelButton)coinStore.selectedButton).moreCoinsItem.Type != MoreCoinsItem.PurchaseType.CoinPack3; i++)
		{
			console.Execute("key UpArrow");
			console.Execute("wait 0.3");
		}
		console.Execute("key JoystickButton0");
		console.Execute("wait 0.5");
		// Choosing a pack only records a billing call. With no payment result the coins stay at
		// 500.
		Assert.Contains("Pay " + EnumPay.Coins10000 + " RecvAndroidMessage", CarrierBilling.Calls);
		Assert.Equal(500, GameState.Instance.Coins);
		TestGame.NoExceptions();
	}

	[Fact]
	public void GamepadSelectionStepsOnFromACoinStoreItemThatLeavesTheList()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		console.Execute("pad connect");
		console.Execute("tap OnStorePressed");
		console.Execute("tap OnMoreCoinsPressed");
		console.Execute("wait 0.5");
		MoreCoinsPanelGamepadController coinStore = UIPanelManager.instance.CurrentPanel.GetComponent<MoreCoinsPanelGamepadController>();

		// A on the first item, the coin cloner: once paid it leaves the list and the selection
		// moves to the grub cloner; up from there is the next item.
		CarrierBilling.PayNext(true);
		console.Execute("key JoystickButton0");
		console.Execute("wait 0.5");
		Assert.True(GameState.Instance.CoinCounterfeit);
		console.Execute("tap NotificationOkButton");
		Assert.Equal(MoreCoinsItem.PurchaseType.Cloner1, ((MoreCoinsPanelGamepadController.MoreCoinsPanelButton)coinStore.selectedButton).moreCoinsItem.Type);
		console.Execute("key UpArrow");
		console.Execute("wait 0.5");
		Assert.Equal(MoreCoinsItem.PurchaseType.CoinPack5, ((MoreCoinsPanelGamepadController.MoreCoinsPanelButton)coinStore.selectedButton).moreCoinsItem.Type);
		TestGame.NoExceptions();
	}

	/// <summary>
	/// True only for the selected store item with this save key when its button buys with coins,
	/// not the grub side of the same item.
	/// </summary>
	static bool IsStoreItem(StorePanelGamepadController store, GameState.SaveKey key)
	{
		StorePanelGamepadController.StorePanelButton button = store.selectedButton as StorePanelGamepadController.StorePanelButton;
		StoreItem item = button == null ? null : button.storeItem as StoreItem;
		return item != null && item.SaveKey == key && button.methodToInvoke == "buyItemWithCoins";
	}

	[Fact]
	public void GamepadInARunSwipesPausesResumesAndWarnsWhenDisconnected()
	{
		PlayerConsole console = TestGame.ToRun();
		console.Execute("pad connect");
		console.Execute("wait 5");

		// Y jumps.
		console.Execute("key JoystickButton3");
		Assert.Equal(Adventurer.MovementState.Jumping, Adventurer.Instance.movementState);
		console.Execute("wait 2");

		// Start pauses; A on the pause panel's first button resumes with the countdown.
		console.Execute("key JoystickButton9");
		Assert.Equal("PausePanel", TestGame.CurrentPanel);
		Assert.Equal(0f, Time.timeScale);
		console.Execute("wait 0.5");
		console.Execute("key JoystickButton0");
		console.Execute("wait 4");
		Assert.Equal("GameplayPanel", TestGame.CurrentPanel);
		Assert.Equal(1f, Time.timeScale);

		// The notification is out of view until the controller goes: no tap, no text shown.
		Assert.StartsWith("tap: NotificationOkButton is not on screen", console.Execute("tap NotificationOkButton"));
		Assert.StartsWith("show: no text on screen", console.Execute("show InGameNotification"));
		// Disconnecting shows the warning and pauses. Dismissing it hides the text, and the
		// countdown brings timeScale back to 1.
		console.Execute("pad disconnect");
		Assert.True(InGameNotification.showing);
		Assert.StartsWith("NotificationHeader: Controller Disconnected\n", console.Execute("show InGameNotification"));
		Assert.Equal(0f, Time.timeScale);
		console.Execute("tap NotificationOkButton");
		Assert.StartsWith("show: no text on screen", console.Execute("show InGameNotification"));
		console.Execute("wait 4");
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("GameplayPanel", TestGame.CurrentPanel);
		TestGame.NoExceptions();
	}

	/// <summary>
	/// Signed turn from one angle to another, brought into [-180, 180). From 350 to 40: (-310 %
	/// 360) is -310 in C#, plus 540 gives 230, % 360 is still 230, minus 180 gives 50.
	/// </summary>
	static float Turned(float from, float to)
	{
		return ((to - from) % 360f + 540f) % 360f - 180f;
	}

	[Fact]
	public void SpinnersTurnAtTheirSpeedInRealOrGameTime()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		// The compass turns 50 degrees a second while the menu holds timeScale at 0, so it runs on
		// real time.
		Transform compass = MainMenu.Find("CompassNeedle");
		console.Execute("wait 0.5");
		float before = compass.localEulerAngles.z;
		console.Execute("wait 1");
		// Left turns positive: 50 degrees a second, while the menu stands at timeScale 0.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(50f, Turned(before, compass.localEulerAngles.z), 1);

		console.Execute("tap OnPlayNowPressed");
		// The coin icon also turns 50 degrees a second during the run, but it stops while paused,
		// so it runs on game time.
		Transform coin = UIPanelManager.instance.CurrentPanel.transform.Find("CoinIcon");
		console.Execute("wait 0.5");
		before = coin.localEulerAngles.y;
		console.Execute("wait 1");
		Assert.Equal(50f, Turned(before, coin.localEulerAngles.y), 1);
		console.Execute("tap OnPausePressed");
		before = coin.localEulerAngles.y;
		console.Execute("wait 1");
		Assert.Equal(before, coin.localEulerAngles.y, 3);
		TestGame.NoExceptions();
	}
}
