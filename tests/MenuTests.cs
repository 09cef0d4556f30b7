/*
 * Drives the menu panels through a scripted player console and checks which panel becomes current,
 * what each panel shows and what GameState holds afterwards. Each test starts from the main menu,
 * or from a run for the pause test, then issues "tap", "key", "touch", "type" and "wait" commands.
 * Popups are checked by the local position they are moved to, and billing by the recorded call
 * log. Persistence tests make a data directory, write the save, then start again on that directory
 * so the next start reads it back. Every test ends with TestGame.NoExceptions.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

using SaveKey = GameState.SaveKey;

/// <summary>The menus: main menu, absence reward, level select, pause, options, stats, objectives, back.</summary>
public class MenuTests
{
	[Fact]
	public void MainMenuButtonsBringInTheirPanels()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		// Each row pairs a button handler with the panel it must make current; GetLength(0) is the
		// row count, five here.
		string[,] buttons =
		{
			{ "OnPlayPressed", "LevelSelectPanel" },
			{ "OnAchievementsPressed", "ObjectivesPanel" },
			{ "OnOptionsPressed", "OptionsPanel" },
			{ "OnStatsPressed", "StatsPanel" },
			{ "OnStorePressed", "StorePanel" },
		};
		for (int i = 0; i < buttons.GetLength(0); i++)
		{
			// The main menu is brought back before each tap, so every button is tried from the
			// main menu and not from the panel the previous tap opened.
			UIPanelManager.instance.BringIn("MainMenuPanel");
			console.Execute("tap " + buttons[i, 0]);
			Assert.Equal(buttons[i, 1], TestGame.CurrentPanel);
		}
		TestGame.NoExceptions();
	}

	[Fact]
	public void TenthStartChecksTheVersionAndShowsNoNoticeWhenUnreachable()
	{
		string dir = TestGame.NewDataDir();
		TestGame.ToMainMenu(dir);
		// Eight starts are saved, so the two starts that follow reach nine and then ten, as the
		// asserts below check.
		GameState.Instance.AppStarts = 8;
		GameState.Instance.WriteSaveDataToMemCard();

		// The ninth start does not check; the tenth does, fails and shows nothing.
		Assert.DoesNotContain("Error trying to get version num", StartAndWaitForVersionCheck(dir, 1));
		Assert.Equal(9, GameState.Instance.AppStarts);
		// This call waits up to six seconds of real time, long enough for the request to fail and
		// log, where the ninth start above was given one.
		Assert.Contains("Error trying to get version num", StartAndWaitForVersionCheck(dir, 6));
		Assert.Equal(10, GameState.Instance.AppStarts);
		// A failed check must leave neither a popup nor an in-game notification behind.
		Assert.False(PopupQueue.showingPopup);
		Assert.False(InGameNotification.showing);
		TestGame.NoExceptions();
	}

	// Starts on the save and runs frames (real time too, for the request) until the check logs.
	static string StartAndWaitForVersionCheck(string dir, int seconds)
	{
		// Console output is sent into a StringWriter so the version check's log lines can be
		// searched. The finally block puts the original writer back even if the start throws;
		// without it, later tests would keep writing into this buffer.
		TextWriter stdout = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			PlayerConsole console = TestGame.ToMainMenu(dir);
			// The deadline is on the wall clock. Each pass advances 0.1 s of game time and sleeps
			// 20 ms, and the loop ends early once any logged text contains "version".
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (DateTime.Now < end && !log.ToString().Contains("version"))
			{
				console.Execute("wait 0.1");
				Thread.Sleep(20);
			}
			// One more step after the log line appears lets the frame that logged it finish before
			// the log is returned.
			console.Execute("wait 0.1");
		}
		finally
		{
			Console.SetOut(stdout);
		}
		return log.ToString();
	}

	[Fact]
	public void AbsenceOfHundredHoursGrantsCoinsOnce()
	{
		string dir = TestGame.NewDataDir();
		TestGame.ToMainMenu(dir);
		// The exit time is saved as text 100 hours in the past, so the next start sees an absence
		// of that length.
		GameState.Instance.SetString(SaveKey.LastTimeExited, DateTime.Now.AddHours(-100).ToString());
		GameState.Instance.WriteSaveDataToMemCard();

		TestGame.ToMainMenu(dir);
		// On a fresh data directory the coins are the reward alone, 1500.
		Assert.Equal(1500, GameState.Instance.Coins);
		// Clearing the saved time after the grant is what stops the next start from granting
		// again.
		Assert.Equal(string.Empty, GameState.Instance.GetString(SaveKey.LastTimeExited));

		// No saved time on the next start: nothing more.
		TestGame.ToMainMenu(dir);
		Assert.Equal(1500, GameState.Instance.Coins);
		TestGame.NoExceptions();
	}

	[Fact]
	public void LevelSelectButtonsAndExitDialog()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		console.Execute("tap OnPlayPressed");
		// The panel component is taken while level select is still current, before any popup
		// appears over it.
		LevelSelectPanel levelSelect = UIPanelManager.instance.CurrentPanel.GetComponent<LevelSelectPanel>();
		// The daily rewards popup shows on entering; close it first.
		console.Execute("tap CloseRewardsButton");
		Assert.False(PopupQueue.showingPopup);

		console.Execute("tap OnGearPressed");
		Assert.Equal("StorePanel", TestGame.CurrentPanel);
		Assert.True(StorePanel.IsScrollingToGear);
		console.Execute("key Escape");
		Assert.Equal("LevelSelectPanel", TestGame.CurrentPanel);

		console.Execute("tap OnServicePressed");
		Assert.True(PopupQueue.showingPopup);
		// Popups are shown by moving them to local position (0, 0, -7) in front of the panel.
		Assert.Equal(new Vector3(0f, 0f, -7f), levelSelect.servicePopup.transform.localPosition);
		console.Execute("tap OnCancelServicePopupPressed");
		Assert.False(PopupQueue.showingPopup);
		console.Execute("tap OnGiftBagPressed");
		Assert.True(levelSelect.giftBagPopup.gameObject.activeSelf);
		Assert.Equal(new Vector3(0f, 0f, -7f), levelSelect.giftBagPopup.transform.localPosition);
		console.Execute("tap OnCancelGiftBagPopupPressed");
		Assert.False(PopupQueue.showingPopup);

		// On the default carrier both "More" and Escape go through billing calls, and only Escape
		// requests the quit.
		console.Execute("tap OnMorePressed");
		Assert.Contains("MoreGames", CarrierBilling.Calls);
		Assert.False(Host.QuitRequested);
		console.Execute("key Escape");
		Assert.Contains("ShowExitDialog RecvAndroidExitMessage", CarrierBilling.Calls);
		Assert.True(Host.QuitRequested);
		TestGame.NoExceptions();
	}

	[Fact]
	public void LevelSelectPlayStartsRunAndLinkEscapeShowsQuitPopup()
	{
		// The carrier, as GAME_CARRIER names it.
		Environment.SetEnvironmentVariable("GAME_CARRIER", "Link");
		PlayerConsole console = TestGame.ToMainMenu();
		Environment.SetEnvironmentVariable("GAME_CARRIER", null);
		console.Execute("tap OnPlayPressed");
		LevelSelectPanel levelSelect = UIPanelManager.instance.CurrentPanel.GetComponent<LevelSelectPanel>();

		console.Execute("key Escape");
		// With this carrier, Escape shows the game's own quit popup at (0, 0, -12) in place of the
		// billing exit dialog, and no quit is requested.
		Assert.Equal(new Vector3(0f, 0f, -12f), levelSelect.QuitPopup.transform.localPosition);
		Assert.DoesNotContain("ShowExitDialog RecvAndroidExitMessage", CarrierBilling.Calls);
		Assert.False(Host.QuitRequested);
		console.Execute("tap OnQuitCancelled");
		// Cancelling moves the popup out to (1000, 1000, -12) and keeps its depth.
		Assert.Equal(new Vector3(1000f, 1000f, -12f), levelSelect.QuitPopup.transform.localPosition);

		console.Execute("tap OnPlayPressed");
		Assert.Equal("GameplayPanel", TestGame.CurrentPanel);
		console.Execute("wait 2");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(GameState.Instance.CurrentDistance > 0);
		TestGame.NoExceptions();
	}

	[Fact]
	public void PauseShowsTheRunAndResumesAfterCountdown()
	{
		PlayerConsole console = TestGame.ToRun();
		console.Execute("wait 3");

		console.Execute("key Escape");
		Assert.Equal("PausePanel", TestGame.CurrentPanel);
		Assert.Equal(0f, Time.timeScale);
		Assert.Null(PlayingMusic());
		PausePanel pause = UIPanelManager.instance.CurrentPanel.GetComponent<PausePanel>();
		GameState state = GameState.Instance;
		Assert.Equal(state.CurrentScore.ToString("n0"), pause.CurrentScoreText.Text);
		Assert.Equal(state.CurrentDistance.ToString("n0") + " m", pause.CurrentDistanceText.Text);
		Assert.Equal(state.CurrentCoins.ToString("n0"), pause.CurrentCoinsText.Text);
		Assert.Equal(state.GetObjectiveTitle(state.GetNextObjective()), pause.NextObjective.TitleText.Text);
		Assert.NotEqual("", pause.NextObjective.TitleText.Text);
		long distance = state.CurrentDistance;
		console.Execute("wait 1");
		// Time scale is zero while paused, so a further second of frames leaves the distance
		// unchanged.
		Assert.Equal(distance, state.CurrentDistance);

		// Resume: 3-2-1, then the run goes on.
		console.Execute("key Escape");
		Assert.Equal("GameplayPanel", TestGame.CurrentPanel);
		GameplayPanel gameplay = UIPanelManager.instance.CurrentPanel.GetComponent<GameplayPanel>();
		// The countdown runs while the time scale is still zero. "3" shows at once and "2" after
		// 1.5 s, and the time scale is back to 1 by 3 s.
		Assert.Equal("3", gameplay.PauseCountdownText.Text);
		Assert.NotNull(PlayingMusic());
		console.Execute("wait 1.5");
		Assert.Equal("2", gameplay.PauseCountdownText.Text);
		Assert.Equal(0f, Time.timeScale);
		console.Execute("wait 1.5");
		Assert.Equal(1f, Time.timeScale);
		console.Execute("wait 1");
		Assert.True(state.CurrentDistance > distance);

		// The pause button pauses too; new game asks, then starts a new run.
		console.Execute("tap PauseButton");
		Assert.Equal("PausePanel", TestGame.CurrentPanel);
		console.Execute("tap OnNewGamePressed");
		// New game and main menu share the same QuitPopup, shown at (0, 1, -10); only QuitText
		// tells them apart.
		Assert.Equal(new Vector3(0f, 1f, -10f), pause.QuitPopup.transform.localPosition);
		Assert.Equal(Localization.instance.Get("PausePanel.NewGame.Description"), pause.QuitText.Text);
		console.Execute("tap OnQuitConfirmed");
		Assert.Equal("GameplayPanel", TestGame.CurrentPanel);
		// Confirming a new game resets the distance to zero at once, before any frame runs.
		Assert.Equal(0L, state.CurrentDistance);
		console.Execute("wait 2");
		Assert.True(state.CurrentDistance > 0);

		// Main menu asks, then brings in the level select.
		console.Execute("key Escape");
		console.Execute("tap OnMainMenuPressed");
		Assert.Equal(Localization.instance.Get("PausePanel.ConfirmQuit.Description"), pause.QuitText.Text);
		console.Execute("tap OnQuitConfirmed");
		Assert.Equal("LevelSelectPanel", TestGame.CurrentPanel);
		TestGame.NoExceptions();
	}

	/// <summary>
	/// Returns the first playing AudioSource on the "Music Player" object, or null when none is
	/// playing.
	/// </summary>
	static AudioSource PlayingMusic()
	{
		foreach (AudioSource source in GameObject.Find("Music Player").GetComponents<AudioSource>())
			if (source.isPlaying)
				return source;
		return null;
	}

	[Fact]
	public void OptionsSlidersTogglesAndPopupsSetTheSettings()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		console.Execute("tap OnOptionsPressed");
		console.Execute("wait 0.1");
		OptionsPanel options = UIPanelManager.instance.CurrentPanel.GetComponent<OptionsPanel>();
		GameState state = GameState.Instance;
		// The restore row is taken off the list on Android without Fortumo billing.
		Assert.Single(options.optionsList.sceneItems);
		Assert.Equal(1, options.optionsList.Count);

		// A slider goes where the finger is (the GUI camera maps one unit a pixel from the centre).
		console.Execute("touch 321.2 480");
		console.Execute("tap OnMusicMoved");
		console.Execute("tap OnSoundMoved");
		console.Execute("touch 322 480");
		console.Execute("tap OnSensitivityMoved");
		// Both volumes come from the same touch at x 321.2, and both read 0.5. Sensitivity comes
		// from a separate touch at 322 and reads 0.75. All three are compared to three decimal
		// places.
		Assert.Equal(0.5f, state.MusicVolume, 3);
		Assert.Equal(0.5f, state.SoundVolume, 3);
		Assert.Equal(0.75f, state.Sensitivity, 3);
		// The listener, the music manager and each music source must all follow the 0.5 setting.
		Assert.Equal(0.5f, AudioListener.volume, 3);
		Assert.Equal(0.5f, options.MusicMgr.volume, 3);
		foreach (AudioSource source in options.MusicSources)
			Assert.Equal(0.5f, source.volume, 3);

		// Each tap flips one setting, and the matching On or Off object shows the new value.
		console.Execute("tap OnTutorialPressed");
		console.Execute("tap OnZenModePressed");
		console.Execute("tap OnNotificationsPressed");
		Assert.False(state.IsTutorialActive);
		Assert.True(state.ZenModeActive);
		Assert.False(state.AreNotificationsEnabled);
		Assert.True(options.TutorialOffGameObject.activeSelf);
		Assert.True(options.ZenModeOnGameObject.activeSelf);
		Assert.True(options.NotificationsOffGameObject.activeSelf);

		console.Execute("tap ViewMogaControls");
		Assert.Equal(new Vector3(0f, 0f, -14f), options.MogaPopupGameObject.transform.localPosition);
		console.Execute("tap HideMogaControls");
		Assert.Equal(new Vector3(1000f, 1000f, 1000f), options.MogaPopupGameObject.transform.localPosition);
		Assert.False(PopupQueue.showingPopup);

		// Restore purchases with Fortumo billing: the stand-in refuses, nothing is granted.
		GameState.ANDROID_FORTUMO_BILLING = true;
		console.Execute("tap OnRestorePurchasesPressed");
		console.Execute("wait 0.1");
		Assert.False(state.CoinCounterfeit);
		Assert.False(state.PremiumCounterfeit);
		// After 0.1 s neither counterfeit flag is set, and the processing object sits at (1110,
		// 1110, -12).
		Assert.Equal(new Vector3(1110f, 1110f, -12f), options.ProcessingObject.transform.localPosition);

		// Saved on leaving.
		console.Execute("key Escape");
		Assert.Equal("LevelSelectPanel", TestGame.CurrentPanel);
		PreviewLabs.PlayerPrefs.Reset();
		Assert.Equal(0.5f, state.MusicVolume, 3);
		Assert.True(state.ZenModeActive);
		TestGame.NoExceptions();
	}

	// Quitting on the options panel keeps what it saves when it is disabled.
	[Fact]
	public void QuitOnTheOptionsPanelKeepsTheOption()
	{
		string dir = TestGame.NewDataDir();
		PlayerConsole console = TestGame.ToMainMenu(dir);
		console.Execute("tap OnOptionsPressed");
		console.Execute("wait 0.5");
		console.Execute("tap OnZenModePressed");
		console.Execute("quit");
		// Starting again on the same directory reads the save, so zen mode must come back on.
		TestGame.ToMainMenu(dir);
		Assert.True(GameState.Instance.ZenModeActive);
		TestGame.NoExceptions();
	}

	[Fact]
	public void RedeemCodeGrantsOnceAndRefusesBadCodes()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		console.Execute("tap OnOptionsPressed");
		OptionsPanel options = UIPanelManager.instance.CurrentPanel.GetComponent<OptionsPanel>();
		GameState state = GameState.Instance;
		Vector3 shown = new Vector3(0f, 0f, -12f);

		// Each refused code shows the not-correct message, which is closed before the next try.
		// The coins stay at zero.
		foreach (string bad in new[] { "QMSP", "ABCDEFG" })
		{
			console.Execute("type exText " + bad);
			console.Execute("tap ExChangePrize");
			Assert.Equal(shown, options.ExChamgeIsNotCorrect.transform.localPosition);
			console.Execute("tap CancelMessage");
		}
		Assert.Equal(0, state.Coins);

		// A good code grants coins and items together. The asserts give the totals afterwards:
		// 5000 coins, 2 resurrects, 5 hatchets, 3 head starts.
		console.Execute("type exText QMSPSTG");
		console.Execute("tap ExChangePrize");
		Assert.Equal(shown, options.SuccessFulMess.transform.localPosition);
		Assert.Equal(5000, state.Coins);
		Assert.Equal(2, state.ResurrectCount);
		Assert.Equal(5, state.HatchetCount);
		Assert.Equal(3, state.HeadStartCount);
		console.Execute("tap CancelMessage");

		// Once only: another listed code shows the already-redeemed message.
		console.Execute("type exText MPKANKT");
		console.Execute("tap ExChangePrize");
		Assert.Equal(shown, options.Message.transform.localPosition);
		Assert.Equal(5000, state.Coins);
		TestGame.NoExceptions();
	}

	[Fact]
	public void StatsShowTheSavedTotals()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		GameState state = GameState.Instance;
		// The totals are set in GameState before the panel comes in, and the panel reads them when
		// it is shown.
		state.TotalGames = 12;
		state.TotalDistance = 34567;
		state.TotalCoins = 8900;
		state.HighestScore = 123456;
		state.LongestRun = 2345;
		state.MostCoins = 678;
		state.Coins = 4321;
		console.Execute("tap OnStatsPressed");

		StatsPanel stats = UIPanelManager.instance.CurrentPanel.GetComponent<StatsPanel>();
		Assert.Equal("12", stats.TotalGamesText.Text);
		// "n0" adds the current culture's group separators and drops decimals. Distances also get
		// a " m" suffix, and the multiplier text shows the current level.
		Assert.Equal(34567.ToString("n0") + " m", stats.TotalDistanceText.Text);
		Assert.Equal(8900.ToString("n0"), stats.TotalCoinsText.Text);
		Assert.Equal(123456.ToString("n0"), stats.HighestScoreText.Text);
		Assert.Equal(2345.ToString("n0") + " m", stats.LongestRunText.Text);
		Assert.Equal(678.ToString("n0"), stats.MostCoinsText.Text);
		Assert.Equal(4321.ToString("n0"), stats.CurrentCoinsText.Text);
		Assert.Equal(state.CurrentLevel.ToString(), stats.MultiplierText.Text);
		TestGame.NoExceptions();
	}

	[Fact]
	public void ObjectivesListShowsEarnedIcons()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		GameState state = GameState.Instance;
		// The first objective is the SaveKey at FirstObjectiveIndex; it is marked earned before
		// the list is built.
		SaveKey earned = (SaveKey)GameState.FirstObjectiveIndex;
		state.SetIsObjectiveEarned(earned, true);
		console.Execute("tap OnAchievementsPressed");

		ObjectivesPanel objectives = UIPanelManager.instance.CurrentPanel.GetComponent<ObjectivesPanel>();
		Assert.Equal(23, objectives.ScrollList.Count);
		ObjectiveItem first = objectives.ScrollList.GetItem(0).gameObject.GetComponent<ObjectiveItem>();
		ObjectiveItem second = objectives.ScrollList.GetItem(1).gameObject.GetComponent<ObjectiveItem>();
		Assert.Equal(state.GetObjectiveTitle(earned), first.TitleText.Text);
		Assert.Equal(state.GetObjectiveDescription(earned), first.DescriptionText.Text);
		Assert.Equal(new[] { state.GetObjectiveIconIndex(earned) }, ShownIcons(first));
		// An unearned objective shows only icon 0, while the earned one shows its own icon index.
		Assert.Equal(new[] { 0 }, ShownIcons(second));

		// Leaving clears the list, coming back fills it once.
		console.Execute("key Escape");
		// The count is still 23 and not 46 after coming back, so refilling does not append to the
		// old rows.
		UIPanelManager.instance.BringIn("ObjectivesPanel");
		Assert.Equal(23, objectives.ScrollList.Count);
		TestGame.NoExceptions();
	}

	/// <summary>
	/// Icons are hidden by scaling them to zero. Any icon with a nonzero scale counts as shown, and
	/// its index is collected in order.
	/// </summary>
	static int[] ShownIcons(ObjectiveItem item)
	{
		System.Collections.Generic.List<int> shown = new System.Collections.Generic.List<int>();
		for (int i = 0; i < item.Icons.Length; i++)
			if (item.Icons[i].transform.localScale != Vector3.zero)
				shown.Add(i);
		return shown.ToArray();
	}

	[Fact]
	public void BackKeyGoesWhereEachPanelSays()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		// Each of these panels sends Escape to level select, not to the main menu it was opened
		// from, and none of them requests a quit.
		foreach (string button in new[] { "OnOptionsPressed", "OnStatsPressed", "OnAchievementsPressed", "OnStorePressed" })
		{
			UIPanelManager.instance.BringIn("MainMenuPanel");
			console.Execute("tap " + button);
			console.Execute("key Escape");
			Assert.Equal("LevelSelectPanel", TestGame.CurrentPanel);
			Assert.False(Host.QuitRequested);
		}

		// Not while a popup shows.
		UIPanelManager.instance.BringIn("MainMenuPanel");
		console.Execute("tap OnOptionsPressed");
		// While the Moga popup shows, Escape leaves the options panel current; it goes back only
		// once the popup is hidden.
		console.Execute("tap ViewMogaControls");
		console.Execute("key Escape");
		Assert.Equal("OptionsPanel", TestGame.CurrentPanel);
		console.Execute("tap HideMogaControls");
		console.Execute("key Escape");
		Assert.Equal("LevelSelectPanel", TestGame.CurrentPanel);

		// The main menu quits.
		UIPanelManager.instance.BringIn("MainMenuPanel");
		// The main menu is the only panel here whose Escape requests a quit.
		console.Execute("key Escape");
		Assert.True(Host.QuitRequested);
		TestGame.NoExceptions();
	}
}
