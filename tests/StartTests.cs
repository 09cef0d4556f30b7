using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The start: the loading screen, the main menu, a first run, save data across starts.</summary>
public class StartTests
{
	[Fact]
	public void LoadingScreenCountsUpThenActivatesGameplaySceneAndLocalization()
	{
		TestGame.Start();
		Text label = GameObject.Find("ProgressText").GetComponent<Text>();
		Image bar = GameObject.Find("Progress").GetComponent<Image>();
		var shown = new List<int>();
		for (int frame = 0; frame < 180 && UIPanelManager.instance == null; frame++)
		{
			Host.Step();
			if (label.text.Length > 0)
			{
				int percent = int.Parse(label.text.TrimEnd('%'));
				if (shown.Count == 0 || shown[shown.Count - 1] != percent)
					shown.Add(percent);
			}
		}

		Assert.NotNull(UIPanelManager.instance);
		// One percent a frame (two in the frame where a `yield return null` and the end-of-frame
		// wait both resume), never back.
		for (int i = 1; i < shown.Count; i++)
			Assert.InRange(shown[i] - shown[i - 1], 1, 2);
		int last = shown[shown.Count - 1];
		Assert.InRange(last, 92, 97);
		Assert.Equal(last / 100f, bar.fillAmount, 3);
		Host.Step();
		Assert.NotNull(ObjectLocalizer.instance);
		Assert.Null(GameObject.Find("LoadingScreen"));
		TestGame.NoExceptions();
	}

	[Fact]
	public void StartShowsMainMenuWithMenuMusic()
	{
		PlayerConsole console = TestGame.Start();
		string status = console.Execute("wait 3");

		Assert.StartsWith("panel=MainMenuPanel ", status);
		AudioSource music = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		TestGame.NoExceptions();
	}

	[Fact]
	public void RunStartsAndMovesWithPooledTrack()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		string status = console.Execute("tap OnPlayNowPressed");
		Assert.StartsWith("panel=GameplayPanel ", status);

		console.Execute("wait 5");
		Assert.True(GameState.Instance.CurrentDistance > 0);
		Assert.True(GameState.Instance.CurrentScore > 0);
		// The world moves towards the hero: pieces taken from the pools lie ahead of it.
		float heroZ = Adventurer.AdventurerTransform.position.z;
		Assert.Contains(Pooled(), piece => piece.transform.position.z > heroZ + 20);

		// Past a turn, the pieces behind go back to their pools.
		List<PlatformPiece> early = Pooled();
		TestGame.RunTurning(console, 20);
		Assert.Equal("GameplayPanel", TestGame.CurrentPanel);
		Assert.Contains(early, piece => piece.ParentCache.PrefabQueue.Contains(piece.gameObject));
		TestGame.NoExceptions();
	}

	static List<PlatformPiece> Pooled()
	{
		var pieces = new List<PlatformPiece>();
		foreach (PlatformPiece piece in GameWorld.Instance.GetComponentsInChildren<PlatformPiece>())
			if (piece.ParentCache != null && piece.gameObject.activeSelf)
				pieces.Add(piece);
		return pieces;
	}

	[Fact]
	public void SaveDataIsReadBackOnTheNextStart()
	{
		string dir = TestGame.NewDataDir();
		TestGame.ToMainMenu(dir);
		GameState.Instance.Coins = 1234;
		GameState.Instance.WriteSaveDataToMemCard();

		TestGame.ToMainMenu(dir);
		Assert.Equal(1234, GameState.Instance.Coins);
		TestGame.NoExceptions();
	}
}
