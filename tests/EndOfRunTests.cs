using System;
using UnityEngine;
using Xunit;

/// <summary>The end of a run: chopper rescue, save-me, game over, objectives earned, the recap.</summary>
public class EndOfRunTests
{
	// A run with the tutorial done; the hero runs straight on at the first corner and dies.
	static PlayerConsole ToRunPastTutorial(string dataDir = null)
	{
		PlayerConsole console = TestGame.ToMainMenu(dataDir);
		GameState.Instance.IsTutorialActive = false;
		return console;
	}

	// Runs frames until the given panel is current (or the time is up).
	static void WaitForPanel(string panel, float maxSeconds = 20)
	{
		for (float t = 0; t < maxSeconds && TestGame.CurrentPanel != panel; t += 1 / 60f)
			Host.Step();
		Assert.Equal(panel, TestGame.CurrentPanel);
	}

	static T Panel<T>() where T : Component
	{
		return UIPanelManager.instance.transform.Find(typeof(T).Name).GetComponent<T>();
	}

	// The chopper called by the gamepad trigger, zen mode and the flare gear each rescue a death.
	[Theory]
	[InlineData("trigger")]
	[InlineData("zen mode")]
	[InlineData("flare")]
	public void ChopperRescuesTheDeathAndTheRunGoesOn(string rescue)
	{
		PlayerConsole console = ToRunPastTutorial();
		GameState.Instance.ResurrectCount = rescue == "trigger" ? 1 : 0;
		GameState.Instance.ZenModeActive = rescue == "zen mode";
		if (rescue == "flare")
			GameState.Instance.SetGearAtIndex(0, StoreItem.Gear.Flare);
		console.Execute("pad connect");
		console.Execute("tap OnPlayNowPressed");
		Chopper chopper = Adventurer.Instance.chopper;
		if (rescue == "trigger")
		{
			console.Execute("wait 5");
			Assert.Equal(Chopper.ChopperState.ReadyForCall, chopper.CurrentChopperState);
			console.Execute("key JoystickButton4");
			Assert.Equal(Chopper.ChopperState.FlyingOver, chopper.CurrentChopperState);
			Assert.Equal(0, GameState.Instance.ResurrectCount);
		}

		// The flare fires on a quarter of the deaths; the others are paid on from the save-me panel.
		for (float t = 0; t < 90 && chopper.CurrentChopperState != Chopper.ChopperState.Rescuing; t += 1 / 60f)
		{
			Host.Step();
			if (TestGame.CurrentPanel == "SaveMePanel")
			{
				Assert.Equal("flare", rescue);
				CarrierBilling.PayNext(true);
				console.Execute("tap SaveMeButton");
			}
		}
		Assert.Equal(Chopper.ChopperState.Rescuing, chopper.CurrentChopperState);
		Assert.Equal(chopper.transform, Adventurer.AdventurerTransform.parent);
		Assert.Equal(Adventurer.MovementState.Dead, Adventurer.Instance.movementState);
		if (rescue == "flare")
			Assert.Equal("FLARE ACTIVATED!", Panel<GameplayPanel>().ItemUsedText.Text);
		long distance = GameState.Instance.CurrentDistance;

		// Set down at the next safe piece (the origin), the hero runs on.
		for (float t = 0; t < 4 && chopper.CurrentChopperState == Chopper.ChopperState.Rescuing; t += 1 / 60f)
			Host.Step();
		Assert.Equal(Chopper.ChopperState.RefuelingAfterRescue, chopper.CurrentChopperState);
		Assert.Null(Adventurer.AdventurerTransform.parent);
		Assert.Equal(Vector3.zero, Adventurer.AdventurerTransform.position);
		console.Execute("wait 2");
		// On an incline the hero slides on, as before the death.
		Assert.Contains(Adventurer.Instance.movementState, new[] { Adventurer.MovementState.Running, Adventurer.MovementState.InclineSliding });
		Assert.True(GameState.Instance.CurrentDistance > distance);
		Assert.True(GameState.Instance.GetIsObjectiveEarned(GameState.SaveKey.Resurrect));
		Assert.Equal("GameplayPanel", TestGame.CurrentPanel);
		TestGame.NoExceptions();
	}

	// The tutorial ends (and the chopper's refuel with it) while a zen-mode rescue is under way:
	// the rescue finishes and the run goes on.
	[Fact]
	public void ZenRescueUnderWayWhenTheTutorialEndsFinishes()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		GameState.Instance.ZenModeActive = true;
		console.Execute("tap OnPlayNowPressed");
		GameObject lastSlide = Panel<GameplayPanel>().TutorialGameObjects[3];
		for (float t = 0; t < 60 && (GameState.Instance.IsTutorialActive || lastSlide.activeSelf); t += 1 / 60f)
			Host.Step();
		Assert.False(lastSlide.activeSelf);
		Assert.Equal(Adventurer.MovementState.Dead, Adventurer.Instance.movementState);
		console.Execute("wait 4");
		Assert.Equal(Adventurer.MovementState.Running, Adventurer.Instance.movementState);
		long distance = GameState.Instance.CurrentDistance;
		console.Execute("wait 1");
		Assert.True(GameState.Instance.CurrentDistance > distance);
		TestGame.NoExceptions();
	}

	[Fact]
	public void SaveMeUnpaidRestartsTheCountdownAndPaidResumesTheRun()
	{
		PlayerConsole console = ToRunPastTutorial();
		console.Execute("tap OnPlayNowPressed");
		WaitForPanel("SaveMePanel");
		Assert.Equal(0f, Time.timeScale);
		SaveMePanel saveMe = Panel<SaveMePanel>();

		console.Execute("wait 3");
		console.Execute("tap SaveMeButton");
		Assert.Contains("Pay Continue RecvAndroidMessageGoOn", CarrierBilling.Calls);
		Assert.True(InGameNotification.showing);
		Assert.Equal("5", saveMe.Countdown.Text);
		console.Execute("wait 4");
		Assert.Equal("SaveMePanel", TestGame.CurrentPanel);

		long distance = GameState.Instance.CurrentDistance;
		CarrierBilling.PayNext(true);
		console.Execute("tap SaveMeButton");
		Assert.Equal("GameplayPanel", TestGame.CurrentPanel);
		console.Execute("wait 1");
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(Adventurer.MovementState.Running, Adventurer.Instance.movementState);
		Assert.True(GameState.Instance.CurrentDistance > distance);
		TestGame.NoExceptions();
	}

	[Fact]
	public void SpiritOfAdventureRunsOnAsAGhostFor15SecondsThenTheRunEnds()
	{
		PlayerConsole console = ToRunPastTutorial();
		GameState.Instance.SpiritOfAdventureCount = 1;
		console.Execute("tap OnPlayNowPressed");
		WaitForPanel("SaveMePanel");

		console.Execute("tap UsePrpo");
		Assert.Equal(0, GameState.Instance.SpiritOfAdventureCount);
		Assert.Equal(1f, Time.timeScale);
		console.Execute("wait 1");
		Assert.Equal(Adventurer.MovementState.Running, Adventurer.Instance.movementState);
		long distance = GameState.Instance.CurrentDistance;

		console.Execute("wait 13");
		Assert.True(GameState.Instance.CurrentDistance > distance + 100);
		Assert.NotEqual(Adventurer.MovementState.Dead, Adventurer.Instance.movementState);
		console.Execute("wait 3");
		Assert.Equal(Adventurer.MovementState.Dead, Adventurer.Instance.movementState);
		Assert.Contains(TestGame.CurrentPanel, new[] { "GameOverPanel", "ObjectivesEarnedPanel" });
		TestGame.NoExceptions();
	}

	[Fact]
	public void GameOverBanksTheRunAndEarnsTheSingleRunScoreObjectives()
	{
		string dir = TestGame.NewDataDir();
		PlayerConsole console = ToRunPastTutorial(dir);
		GameState state = GameState.Instance;
		state.Coins = 500;
		state.TotalCoins = 1000;
		state.LongestRun = 10;
		console.Execute("tap OnPlayNowPressed");
		console.Execute("wait 5");
		console.Execute("swipe up");
		WaitForPanel("SaveMePanel");
		// Left alone, the countdown ends the run; its score is 100,000 by then.
		state.CurrentScore = 100000;
		console.Execute("wait 6");
		Assert.Equal("ObjectivesEarnedPanel", TestGame.CurrentPanel);

		long coins = state.CurrentCoins;
		long distance = state.CurrentDistance;
		Assert.True(distance > 10);
		Assert.Equal(500 + coins, state.Coins);
		Assert.Equal(1000 + coins, state.TotalCoins);
		// The session's coins earned count each gain once: the 500 given, then the run's coins.
		Assert.Equal(500 + coins, state.CoinsEarned);
		Assert.Equal(coins, state.MostCoins);
		Assert.Equal(distance, state.LongestRun);
		Assert.Equal(distance, state.TotalDistance);
		Assert.Equal(1, state.TotalJumps);
		Assert.Equal(1, state.TotalGames);
		Assert.Equal(new[] { GameState.SaveKey.SingleScore2, GameState.SaveKey.SingleScore1, GameState.SaveKey.SingleScore0, GameState.SaveKey.TotalCoins0 },
			state.ObjectivesLastEarned.ToArray());
		Assert.False(state.GetIsObjectiveEarned(GameState.SaveKey.HeadStart));
		Assert.Equal(1, state.CurrentLevel);

		console.Execute("tap OnNextPressed");
		Assert.Equal(100000, state.HighestScore);
		Assert.Equal(100000, state.TotalScore);

		// All of it is read back on the next start.
		ToRunPastTutorial(dir);
		state = GameState.Instance;
		Assert.Equal(500 + coins, state.Coins);
		Assert.Equal(distance, state.LongestRun);
		Assert.Equal(100000, state.HighestScore);
		Assert.Equal(1, state.TotalGames);
		Assert.Equal(1, state.CurrentLevel);
		Assert.True(state.GetIsObjectiveEarned(GameState.SaveKey.SingleScore2));
		Assert.False(state.GetIsObjectiveEarned(GameState.SaveKey.SingleScore3));
		Assert.False(state.GetIsObjectiveEarned(GameState.SaveKey.HeadStart));
		TestGame.NoExceptions();
	}

	[Fact]
	public void ObjectivesEarnedListsEachRunsObjectivesBeforeTheRecap()
	{
		PlayerConsole console = ToRunPastTutorial();
		ObjectivesEarnedPanel panel = Panel<ObjectivesEarnedPanel>();
		foreach (long score in new long[] { 10000, 50000 })
		{
			console.Execute(score == 10000 ? "tap OnPlayNowPressed" : "tap OnPlayPressed");
			WaitForPanel("SaveMePanel");
			GameState.Instance.CurrentScore = score;
			console.Execute("tap BackButton");
			Assert.Equal("ObjectivesEarnedPanel", TestGame.CurrentPanel);

			// Only this run's objective: the list of the run before is gone.
			Assert.Equal(1, panel.ScrollList.Count);
			ObjectiveItem item = panel.ScrollList.GetItem(0).gameObject.GetComponent<ObjectiveItem>();
			GameState.SaveKey key = score == 10000 ? GameState.SaveKey.SingleScore0 : GameState.SaveKey.SingleScore1;
			Assert.Equal(Localization.instance.Get("ObjectivesPanel." + key + ".Title"), item.TitleText.Text);
			Assert.Equal(Localization.instance.Get("ObjectivesPanel." + key + ".Description"), item.DescriptionText.Text);
			int icon = GameState.Instance.GetObjectiveIconIndex(key);
			for (int i = 0; i < item.Icons.Length; i++)
				Assert.Equal(i == icon ? Vector3.one : Vector3.zero, item.Icons[i].transform.localScale);

			console.Execute("tap OnNextPressed");
			Assert.Equal("GameOverPanel", TestGame.CurrentPanel);
			console.Execute("tap OnBackPressed");
			Assert.Equal("LevelSelectPanel", TestGame.CurrentPanel);
		}
		TestGame.NoExceptions();
	}

	[Fact]
	public void RecapMovesTheMeterRaisesTheLevelAndStopsAt75()
	{
		PlayerConsole console = ToRunPastTutorial();
		GameState state = GameState.Instance;
		GameOverPanel recap = Panel<GameOverPanel>();
		AudioSource menuMusic = recap.MenuMusicLoop.MenuSource;
		// 400 m into level 1 (goal 1 + 500 = 501 m): the run's distance reaches level 2 (goal 1008 m).
		state.DistanceInCurrentLevel = 400;
		console.Execute("tap OnPlayNowPressed");
		WaitForPanel("SaveMePanel");
		console.Execute("tap BackButton");
		Assert.Equal("GameOverPanel", TestGame.CurrentPanel);
		long distance = state.CurrentDistance;
		Assert.Equal(state.CurrentScore.ToString("n0"), recap.CurrentScoreText.Text);
		Assert.Equal(distance.ToString("n0") + " m", recap.CurrentDistanceText.Text);
		Assert.Equal(state.CurrentCoins.ToString("n0"), recap.CurrentCoinsText.Text);
		Assert.Equal(2, state.CurrentLevel);
		Assert.Equal(400 + distance - 501, state.DistanceInCurrentLevel);
		Assert.Equal("1", recap.LevelText.Text);

		console.Execute("wait 4");
		Assert.Equal("2", recap.LevelText.Text);
		Assert.Equal((1008 - state.DistanceInCurrentLevel) + " m", recap.NextLevelDistanceText.Text);
		float t = state.DistanceInCurrentLevel / 1008f;
		Assert.True(Vector3.Distance(iTween.PointOnPath(GameOverPanel.PathPoints, t), recap.GryllsGameObject.transform.position) < 0.01f);
		Assert.False(menuMusic.isPlaying);
		console.Execute("tap OnFreeCoinsPressed");
		Assert.Equal("MoreCoinsPanel", TestGame.CurrentPanel);
		Assert.True(menuMusic.isPlaying);

		// Level 74 with far more than its goal carried: the level stops at 75 and the meter is pinned.
		state.CurrentLevel = 74;
		state.DistanceInCurrentLevel = 10000000;
		console.Execute("tap OnBackPressed");
		console.Execute("tap OnPlayPressed");
		WaitForPanel("SaveMePanel");
		// The save-me preview counts the carried distance up to level 75 and no further.
		Assert.NotEqual(new Vector3(1000f, 1000f, 1000f), Panel<SaveMePanel>().MaxLevel.transform.localPosition);
		// At level 74 this run scores over 10,000, which the objectives panel shows first.
		console.Execute("tap BackButton");
		console.Execute("tap OnNextPressed");
		Assert.Equal("GameOverPanel", TestGame.CurrentPanel);
		Assert.Equal(75, state.CurrentLevel);
		Assert.Equal("75 " + Localization.instance.Get("Generic.Max"), recap.LevelText.Text);
		Assert.Equal("", recap.NextLevelDistanceText.Text);
		TestGame.NoExceptions();
	}
}
