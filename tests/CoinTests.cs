/*
 * Plays whole runs from the main menu through the game's console and a simple bot, then checks
 * coins, power-ups, distance markers and the 1000 m purchase offers against game state and HUD
 * objects. ToPlainRun prepares the save state and starts a run. RunPlaying hands Play to
 * TestGame.RunTurning as the per-frame step, with PowerUpOnTheLeft for intersections. Play shares
 * the static targets, hazards and frame fields between calls: it rescans them every tenth call,
 * and sets the tilt and any swipe on every call. Each test subscribes its own handlers to static
 * game events such as Collectible.collected and PowerUp.Collected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Coins, power-ups, distance markers and the 1000 m offer, in runs played by a bot.</summary>
public class CoinTests
{
	/// <summary>
	/// Resets frame so that the bot's first Play call rescans (0 % 10 == 0). setUp runs after the
	/// menu is reached and the tutorial is switched off, so its save-state changes are in place
	/// before OnPlayNowPressed starts the run.
	/// </summary>
	static PlayerConsole ToPlainRun(Action setUp = null)
	{
		frame = 0;
		PlayerConsole console = TestGame.ToMainMenu();
		GameState.Instance.IsTutorialActive = false;
		if (setUp != null)
			setUp();
		console.Execute("tap OnPlayNowPressed");
		return console;
	}

	/// <summary>
	/// Looked up again on every read, under the UI panel manager, rather than cached.
	/// </summary>
	static GameplayPanel Hud
	{
		get { return UIPanelManager.instance.GetComponentInChildren<GameplayPanel>(); }
	}

	[Fact]
	public void CoinsFlyToTheMeterFillItAndGoToTheWalletAtGameOver()
	{
		// The coin counter halves the meter to 50 coins.
		PlayerConsole console = ToPlainRun(() => GameState.Instance.SetGearAtIndex(0, StoreItem.Gear.CoinCounter));
		GameObject first = null;
		// Keeps only the first coin collected; later coins leave first unchanged.
		Collectible.collected += coin => { if (first == null) first = coin; };
		RunPlaying(console, 20f, () => first != null);

		Assert.NotNull(first);
		Assert.Equal(GameWorld.Instance.collectibleSpawner.transform, first.transform.parent);
		// Just after pick-up the coin's child is on the Movement layer; 0.6 s later it is on the
		// Collectible layer and the coin is far to the right, at x > 500.
		Assert.Equal((int)GameLayer.Movement, first.transform.GetChild(0).gameObject.layer);
		console.Execute("wait 0.6");
		Assert.Equal((int)GameLayer.Collectible, first.transform.GetChild(0).gameObject.layer);
		Assert.True(first.transform.position.x > 500f);

		// The meter fills at 50 coins: its bonus is (100 + 500) x level on top of the coin's 5.
		long scoreBefore = 0;
		// scoreBefore holds the score from the last frame with fewer than 50 coins, so the
		// difference covers the frame in which the meter fills: 5 for the coin plus (100 + 500) x
		// 1 at level 1 gives 605, with room up to 640 for other points scored in that frame.
		RunPlaying(console, 40f, () =>
		{
			if (GameState.Instance.CurrentCoins < 50)
				scoreBefore = GameState.Instance.CurrentScore;
			return GameState.Instance.CurrentCoins >= 50;
		});
		Assert.InRange(GameState.Instance.CurrentScore - scoreBefore, 605, 640);
		Assert.True(Hud.MeterLevelGameObjects[1].activeSelf);
		Assert.False(Hud.MeterLevelGameObjects[0].activeSelf);
		// The HUD shows coins with the current culture's group separators, for example 1234 as
		// "1,234" in English.
		Assert.Equal(GameState.Instance.CurrentCoins.ToString("n0"), Hud.CoinText.Text);

		// No pick-up this run: a score past 1 000 000 earns both NoPowerUp objectives.
		GameState.Instance.CurrentScore = 1000001;
		// A short wait gives the game frames in which to see the new score.
		console.Execute("wait 0.1");
		Assert.True(GameState.Instance.GetIsObjectiveEarned(GameState.SaveKey.NoPowerUp0));
		Assert.True(GameState.Instance.GetIsObjectiveEarned(GameState.SaveKey.NoPowerUp1));

		// Untouched, the hero dies; the save-me countdown runs out; the coins go to the wallet.
		Host.SetAcceleration(Vector3.zero);
		// Thirty seconds cover the death and the save-me countdown. The three asserts below hold
		// only if the wallet, total and best were all zero before this run.
		console.Execute("wait 30");
		Assert.Equal(Adventurer.MovementState.Dead, Adventurer.Instance.movementState);
		long runCoins = GameState.Instance.CurrentCoins;
		Assert.Equal(runCoins, GameState.Instance.Coins);
		Assert.Equal(runCoins, GameState.Instance.TotalCoins);
		Assert.Equal(runCoins, GameState.Instance.MostCoins);
		TestGame.NoExceptions();
	}

	[Fact]
	public void PowerUpsDrawCoinsInAddAGrubAndRaiseTheSpeedCap()
	{
		PlayerConsole console = ToPlainRun(() =>
		{
			GameState.Instance.CoinMagnetLevel = 1;
			GameState.Instance.MegaCoinLevel = 1;
			GameState.Instance.BoostLevel = 1;
		});
		var seen = new List<PowerUp.Type>();
		float maxSpeedAfterBoost = 0f;
		PowerUp.Collected += type => seen.Add(type);
		// Records currentMaxSpeed at the moment the boost starts, for the check against 60 below.
		Adventurer.boostEnabled += paraglider => maxSpeedAfterBoost = GameWorld.Instance.currentMaxSpeed;
		// Stops once the magnet's trigger object is active.
		RunPlaying(console, 60f, () => Adventurer.Instance.MagnetTriggerGameObject.activeSelf);

		// The magnet is on: its trigger, riding on the hero, draws in a coin of a side lane while
		// the hero keeps to the middle.
		Assert.Contains(PowerUp.Type.CoinMagnet, seen);
		var lanes = new Dictionary<GameObject, float>();
		bool drawn = false;
		// A coin counts as drawn in when it was seen on a straight piece more than 0.7 from the
		// centre (local x) and the hero is within 0.05 of x = 0 as it is collected. For example, a
		// coin at lane -1 collected with the hero at x 0.02 qualifies.
		Collectible.collected += coin =>
		{
			float lane;
			if (lanes.TryGetValue(coin, out lane) && Mathf.Abs(lane) > 0.7f && Mathf.Abs(Adventurer.AdventurerTransform.position.x) < 0.05f)
				drawn = true;
			// Removing the entry means a later collection of the same object needs a fresh
			// sighting.
			lanes.Remove(coin);
		};
		// Each frame notes the local x of coins on straight pieces, once per coin, so the first
		// sighting wins. With steer false the tilt stays at zero and the hero holds the middle.
		RunPlaying(console, 10f, () =>
		{
			foreach (Collectible coin in GameWorld.Instance.GetComponentsInChildren<Collectible>())
			{
				PlatformPiece piece = coin.transform.parent.GetComponent<PlatformPiece>();
				if (piece != null && piece.PieceType == PlatformPiece.PlatformType.Straight && !lanes.ContainsKey(coin.gameObject))
					lanes[coin.gameObject] = coin.transform.localPosition.x;
			}
			return drawn;
		}, steer: false);
		Assert.True(drawn);
		Assert.True(Adventurer.Instance.MagnetTriggerGameObject.activeSelf);

		// Past 1000 m (the offer declined), the golden grub and a boost.
		RunPlaying(console, 60f, () => Time.timeScale == 0f);
		Assert.Equal(1000L, GameState.Instance.CurrentDistance);
		// Declining and then waiting 3 s lets the run resume before the bot plays on towards a
		// boost.
		console.Execute("tap BuyCoinNo");
		console.Execute("wait 3");
		RunPlaying(console, 60f, () => seen.Contains(PowerUp.Type.Boost));
		Assert.Contains(PowerUp.Type.GoldenGrub, seen);
		// One golden grub was picked up, and without the grub cloner it counts once.
		Assert.Equal(1, GameState.Instance.GrubCount);
		// Both the cap when the boost began and the cap afterwards must be 60.
		Assert.Equal(60f, maxSpeedAfterBoost);
		Assert.Equal(60f, GameWorld.Instance.currentMaxSpeed);

		// A run with pick-ups earns no NoPowerUp objective.
		GameState.Instance.CurrentScore = 1000001;
		console.Execute("wait 0.1");
		Assert.False(GameState.Instance.GetIsObjectiveEarned(GameState.SaveKey.NoPowerUp0));
		TestGame.NoExceptions();
	}

	[Fact]
	public void DistanceMarkersShowAndTheBestRunMarkerIsPassed()
	{
		// A best run of 120 m puts the best-run marker early on the track, before the first
		// distance marker.
		PlayerConsole console = ToPlainRun(() => GameState.Instance.LongestRun = 120);
		var markers = new List<float>();
		GameWorld.DistanceMarkerHit += value => markers.Add(value);
		ScoreMarker best = null;
		// Each frame keeps the last ScoreMarker found, if any, until the first distance marker is
		// hit.
		RunPlaying(console, 30f, () =>
		{
			foreach (ScoreMarker marker in UnityEngine.Object.FindObjectsOfType(typeof(ScoreMarker)))
				best = marker;
			return markers.Count > 0;
		});

		Assert.Equal(new List<float> { 250f }, markers);
		console.Execute("wait 0.6");
		Assert.Equal("250m", Hud.DistanceMarkerText.Text);
		// 0.6 s after the hit the HUD marker is at local y 3, and 3.6 s later it is at 10; both
		// checks round to two decimal places.
		Assert.Equal(3f, Hud.DistanceMarkerTransform.localPosition.y, 2);
		console.Execute("wait 3.6");
		Assert.Equal(10f, Hud.DistanceMarkerTransform.localPosition.y, 2);

		// The best-run marker stood on the track past 120 m and is now behind the hero.
		Assert.NotNull(best);
		Assert.Equal(Localization.instance.Get("Generic.LongestRun"), best.ScoreText.Text);
		// Behind means a smaller z than the hero's, because ahead is +z, as in Play and
		// LayPickUpAhead.
		Assert.True(best.transform.position.z < Adventurer.AdventurerTransform.position.z);
		TestGame.NoExceptions();
	}

	[Fact]
	public void PastThousandMetresTheCoinClonerIsOfferedAndAnUnpaidAnswerResumesTheRun()
	{
		PlayerConsole console = ToPlainRun();
		// Time.timeScale reaching 0 marks the offer pausing the game.
		RunPlaying(console, 90f, () => Time.timeScale == 0f);

		Assert.Equal(1000L, GameState.Instance.CurrentDistance);
		// These tests read local position (0, 0, -12) as an offer shown and (1000, 1000, -12) as
		// hidden.
		Assert.Equal(new Vector3(0f, 0f, -12f), Hud.IsBuyCoins.transform.localPosition);
		// The stored short date is what the once-a-day check in the last test compares against.
		Assert.Equal(DateTime.Today.ToShortDateString(), GameState.Instance.PopupBuyTime);
		console.Execute("wait 1");
		// A second later the distance is still 1000, because the run stays paused while the offer
		// is open.
		Assert.Equal(1000L, GameState.Instance.CurrentDistance);

		// Without "net on" and PayNext, the payment is still requested but the cloner is not
		// granted; a notification appears at (0, 7, -16).
		console.Execute("tap BuyCoinYes");
		Assert.Contains("Pay CounterfeiterCoins RecvAndroidMessagePlay", CarrierBilling.Calls);
		Assert.Equal(new Vector3(0f, 7f, -16f), GameObject.FindGameObjectWithTag("InGameNotification").transform.localPosition);
		Assert.Equal(new Vector3(1000f, 1000f, -12f), Hud.IsBuyCoins.transform.localPosition);
		// After 3 s the game runs at normal speed again and the distance grows.
		console.Execute("wait 3");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(GameState.Instance.CoinCounterfeit);
		Assert.True(GameState.Instance.CurrentDistance > 1000L);
		TestGame.NoExceptions();
	}

	[Fact]
	public void APaidCoinClonerIsOwnedAndCoinsCountDouble()
	{
		PlayerConsole console = ToPlainRun();
		RunPlaying(console, 90f, () => Time.timeScale == 0f);
		Assert.Equal(new Vector3(0f, 0f, -12f), Hud.IsBuyCoins.transform.localPosition);

		// With "net on" and PayNext(true), the tap sets CoinCounterfeit at once.
		console.Execute("net on");
		CarrierBilling.PayNext(true);
		console.Execute("tap BuyCoinYes");
		Assert.True(GameState.Instance.CoinCounterfeit);
		Assert.Equal(new Vector3(1000f, 1000f, -12f), Hud.IsBuyCoins.transform.localPosition);
		console.Execute("wait 3");
		Assert.Equal(1f, Time.timeScale);
		Assert.Contains(Umeng.Analytics.Events, e => e.Contains("Coin Cloner"));

		long coins = GameState.Instance.CurrentCoins;
		int collected = 0;
		Collectible.collected += coin => collected++;
		RunPlaying(console, 20f, () => collected >= 5);
		// With the cloner each coin adds 2, so 5 coins from 100 make 110.
		Assert.Equal(coins + 2 * collected, GameState.Instance.CurrentCoins);
		TestGame.NoExceptions();
	}

	[Fact]
	public void WithTheCoinClonerTheGrubClonerIsOfferedOnceADayAndDoublesGoldenGrubs()
	{
		// The offer made today already: past 1000 m the run goes on.
		PlayerConsole console = ToPlainRun(() =>
		{
			GameState.Instance.CoinCounterfeit = true;
			// Today's date here means the offer has already been made today.
			GameState.Instance.PopupBuyTime = DateTime.Today.ToShortDateString();
		});
		// Stops just past 1010 m or at a pause; the run must still be at full speed, with the grub
		// offer hidden.
		RunPlaying(console, 90f, () => GameState.Instance.CurrentDistance > 1010L || Time.timeScale == 0f);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(new Vector3(1000f, 1000f, -12f), Hud.IsBuyGrubs.transform.localPosition);

		// Not yet today: the grub cloner is offered, not the coin one.
		console = ToPlainRun(() =>
		{
			GameState.Instance.CoinCounterfeit = true;
			// PopupBuyTime is not set this time; mega coin level 3 is the level whose 75 coins are
			// checked below.
			GameState.Instance.MegaCoinLevel = 3;
		});
		RunPlaying(console, 90f, () => Time.timeScale == 0f);
		Assert.Equal(1000L, GameState.Instance.CurrentDistance);
		Assert.Equal(new Vector3(0f, 0f, -12f), Hud.IsBuyGrubs.transform.localPosition);
		Assert.Equal(new Vector3(1000f, 1000f, -12f), Hud.IsBuyCoins.transform.localPosition);

		console.Execute("net on");
		CarrierBilling.PayNext(true);
		// The tap requests the grub cloner from carrier billing and sets PremiumCounterfeit.
		console.Execute("tap BuyGrubYes");
		Assert.Contains("Pay CounterfeiterGrubs RecvAndroidMessagePlay", CarrierBilling.Calls);
		Assert.True(GameState.Instance.PremiumCounterfeit);
		Assert.Equal(new Vector3(1000f, 1000f, -12f), Hud.IsBuyGrubs.transform.localPosition);
		console.Execute("wait 3");
		Assert.Equal(1f, Time.timeScale);

		// A golden grub gives two grubs; a mega coin adds its level's 75 coins, not doubled.
		var seen = new List<PowerUp.Type>();
		int collected = 0;
		PowerUp.Collected += type => seen.Add(type);
		Collectible.collected += coin => collected++;
		int grubs = GameState.Instance.GrubCount;
		// Laid 8 ahead so that the hero reaches it within the 3 s run.
		LayPickUpAhead((GameObject)UnityEngine.Object.Instantiate(GameWorld.Instance.GoldenGrubPrefab), 8f);
		RunPlaying(console, 3f, () => seen.Contains(PowerUp.Type.GoldenGrub));
		// Two grubs for one golden grub, with the grub cloner owned.
		Assert.Equal(grubs + 2, GameState.Instance.GrubCount);

		long coins = GameState.Instance.CurrentCoins;
		collected = 0;
		GameObject mega = GameWorld.Instance.MegaCoinCache.Spawn();
		// The coin's ParentCache is set to the cache it was spawned from.
		mega.GetComponent<PowerUp>().ParentCache = GameWorld.Instance.MegaCoinCache;
		LayPickUpAhead(mega, 8f);
		RunPlaying(console, 3f, () => seen.Contains(PowerUp.Type.MegaCoin));
		// The 75 are not doubled, but coins collected on the way count 2 each: 3 such coins give
		// coins + 75 + 6.
		Assert.Equal(coins + 75 + 2 * collected, GameState.Instance.CurrentCoins);
		TestGame.NoExceptions();
	}

	/// <summary>Lays a pick-up on the track ahead of the hero, in its lane, as the generator lays them.</summary>
	static void LayPickUpAhead(GameObject pickUp, float distance)
	{
		// Position and rotation are set in world space after parenting. With distance 8 and the
		// hero at (0.5, 1, 100), the pick-up lands at (0.5, 1, 108).
		pickUp.transform.parent = GameWorld.Instance.transform;
		pickUp.transform.rotation = GameWorld.Instance.Origin.rotation;
		pickUp.transform.position = Adventurer.AdventurerTransform.position + new Vector3(0f, 0f, distance);
	}

	// ---- the bot ----

	static readonly List<Transform> targets = new List<Transform>();
	/// <summary>
	/// Boxes tagged Deadly, Gap or Trip, refreshed at each rescan.
	/// </summary>
	static readonly List<BoxCollider> hazards = new List<BoxCollider>();
	/// <summary>
	/// Counts Play calls, so a rescan happens on every multiple of 10; ToPlainRun resets it.
	/// </summary>
	static int frame;

	/// <summary>
	/// Plays for up to that long (or until the condition holds), as a player who knows the way:
	/// tilts towards the nearest coin or power-up ahead and away from side hazards, jumps low
	/// obstacles and gaps, slides under high ones, turns the right way (at an intersection towards
	/// a power-up).
	/// </summary>
	static void RunPlaying(PlayerConsole console, float seconds, Func<bool> until = null, bool steer = true)
	{
		// The finally zeroes the tilt even when the run or the condition throws, so later console
		// waits don't steer.
		try
		{
			// RunTurning gets Play as the per-frame step, the until condition, and
			// PowerUpOnTheLeft for choosing at intersections.
			TestGame.RunTurning(console, seconds, () => Play(console, steer), until, PowerUpOnTheLeft);
		}
		finally
		{
			Host.SetAcceleration(Vector3.zero);
		}
	}

	static void Play(PlayerConsole console, bool steer)
	{
		// Rescans on calls 0, 10, 20 and so on. Items destroyed or made inactive between scans are
		// skipped below.
		if (frame++ % 10 == 0)
		{
			targets.Clear();
			hazards.Clear();
			foreach (Collectible coin in GameWorld.Instance.GetComponentsInChildren<Collectible>())
				targets.Add(coin.transform);
			foreach (PowerUp powerUp in GameWorld.Instance.GetComponentsInChildren<PowerUp>())
				targets.Add(powerUp.transform);
			foreach (BoxCollider box in GameWorld.Instance.GetComponentsInChildren<BoxCollider>())
			{
				string tag = box.gameObject.tag;
				if (tag == "Deadly" || tag == "Gap" || tag == "Trip")
					hazards.Add(box);
			}
		}
		Vector3 hero = Adventurer.AdventurerTransform.position;
		float target = 0f;
		// Only items less than 30 ahead are considered, and the nearest one wins; ahead > -0.5
		// still counts an item just passed.
		float nearest = 30f;
		foreach (Transform item in targets)
		{
			if (item == null || !item.gameObject.activeSelf)
				continue;
			float ahead = item.position.z - hero.z;
			if (ahead > -0.5f && ahead < nearest)
			{
				nearest = ahead;
				target = item.position.x;
			}
		}
		string swipe = null;
		foreach (BoxCollider box in hazards)
		{
			if (box == null || !box.enabled || !box.gameObject.activeSelf)
				continue;
			// The box corners are taken to world space and sorted per axis, because a rotated or
			// mirrored box can swap them.
			Matrix4x4 m = box.transform.localToWorldMatrix;
			Vector3 a = m.MultiplyPoint3x4(box.center - box.size * 0.5f);
			Vector3 b = m.MultiplyPoint3x4(box.center + box.size * 0.5f);
			Vector3 min = new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z));
			Vector3 max = new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z));
			float ahead = (min.z + max.z) / 2f - hero.z;
			// Hazards wholly behind the hero, or whose centre is more than 20 ahead, are ignored.
			if (max.z < hero.z || ahead > 20f)
				continue;
			// A box that does not reach past both -0.3 and 0.3 is a side hazard. For min.x 0.5 and
			// max.x 1.5 the sum is 2 > 0, so the bot heads for x -1, overriding any coin target.
			if (min.x > -0.3f || max.x < 0.3f)
			{
				// A hazard on one side: keep to the other.
				target = min.x + max.x > 0f ? -1f : 1f;
				continue;
			}
			// Within 0.45 s of travel: at speed 20, that is under 9 ahead. A box topping out below
			// 1 is jumped and one starting above 0.3 is slid under; the last such box in the list
			// sets the swipe.
			if (ahead > 0f && ahead < GameWorld.Instance.currentSpeed * 0.45f)
				swipe = max.y < 1f ? "swipe up" : min.y > 0.3f ? "swipe down" : null;
		}
		if (!steer)
			target = 0f;
		// The tilt is target x times 0.16 over (Sensitivity + 0.5), so target 1 at sensitivity 0.5
		// gives 0.16.
		Host.SetAcceleration(new Vector3(target * 0.16f / (GameState.Instance.Sensitivity + 0.5f), 0f, 0f));
		Adventurer.MovementState state = Adventurer.Instance.movementState;
		// A swipe is sent only while running, except that a slide may also be sent while jumping.
		if (swipe != null && (state == Adventurer.MovementState.Running || (swipe == "swipe down" && state == Adventurer.MovementState.Jumping)))
			console.Execute(swipe);
	}

	/// <summary>
	/// True as soon as any power-up lies left of x = -3.
	/// </summary>
	static bool PowerUpOnTheLeft()
	{
		foreach (PowerUp powerUp in GameWorld.Instance.GetComponentsInChildren<PowerUp>())
			if (powerUp.transform.position.x < -3f)
				return true;
		return false;
	}
}

