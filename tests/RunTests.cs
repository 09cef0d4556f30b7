/*
 * Drives the running game through the console's text commands (tap, swipe, tilt, key, pad, wait)
 * and single engine steps, then checks the hero's movement state, the world's rotation and the
 * counters kept in GameState. Most tests start from ToPlainMenu, and Play starts the run and waits
 * out the intro before any input. LayAhead puts obstacles straight onto the track instead of
 * waiting for the generator to pick them, and RunTurning advances the run, calling an optional
 * callback that CameraDipsWithin and RunPlaying use to sample or steer. Handlers added to
 * Adventurer's static events are removed again after use so later tests don't receive them.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The run: jump and slide, steering, turns, track stages, obstacles, head starts, the tutorial.</summary>
public class RunTests
{
	static Adventurer.MovementState State
	{
		// Read anew on each access, so asserts see the state at that moment, not at the start of
		// the test.
		get { return Adventurer.Instance.movementState; }
	}

	/// <summary>Main menu with the tutorial already done and no buy offer due at 1000 m.</summary>
	static PlayerConsole ToPlainMenu()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		GameState.Instance.IsTutorialActive = false;
		// Today's short-date string here is what the summary's "no buy offer" rests on; the
		// tutorial test sets it the same way while leaving the tutorial on.
		GameState.Instance.PopupBuyTime = System.DateTime.Today.ToShortDateString();
		return console;
	}

	/// <summary>Starts the run and waits past the intro (steering is on after 4 s).</summary>
	static void Play(PlayerConsole console)
	{
		console.Execute("tap OnPlayNowPressed");
		// 4.3 s leaves a 0.3 s margin past the 4 s intro, so the first swipe or tilt is not lost.
		console.Execute("wait 4.3");
	}

	[Fact]
	public void SwipesJumpSlideAndDoubleJumpWithRocketShoes()
	{
		PlayerConsole console = ToPlainMenu();
		// Gear slot 0 holding rocket shoes is what allows the second swipe below to count as a
		// double jump.
		GameState.Instance.SetGearAtIndex(0, StoreItem.Gear.RocketShoes);
		Play(console);

		// The reply carries the state; the trailing space keeps "Jumping" from matching a longer
		// state name.
		Assert.Contains("state=Jumping ", console.Execute("swipe up"));
		console.Execute("wait 1");
		Assert.Equal(Adventurer.MovementState.Running, State);
		Assert.Contains("state=Sliding ", console.Execute("swipe down"));
		console.Execute("wait 1.2");
		Assert.Equal(Adventurer.MovementState.Running, State);

		console.Execute("swipe up");
		console.Execute("wait 0.45");
		// This swipe comes 0.45 s into the jump, while still airborne, so it is the double jump.
		console.Execute("swipe up");
		Assert.Equal(1, GameState.Instance.DoubleJumpCount);
		Assert.Equal(Adventurer.MovementState.Jumping, State);
		console.Execute("wait 1.5");
		Assert.Equal(Adventurer.MovementState.Running, State);

		// No swipe at the first corner: a fall, the save-me countdown, game over.
		console.Execute("wait 12");
		Assert.Equal("GameOverPanel", TestGame.CurrentPanel);
		// Three up swipes in all, yet TotalJumps is 2: the air jump is counted in DoubleJumpCount
		// instead.
		Assert.Equal(2, GameState.Instance.TotalJumps);
		Assert.Equal(1, GameState.Instance.TotalSlides);
		TestGame.NoExceptions();
	}

	[Fact]
	public void TiltOrArrowKeysSteerWithinTheLane()
	{
		PlayerConsole console = ToPlainMenu();
		Play(console);

		// The phone's tilt, clamped: a hard tilt moves the hero no further than a light one past the clamp.
		console.Execute("tilt -0.2");
		TestGame.RunTurning(console, 1f);
		float left = Adventurer.AdventurerTransform.position.x;
		Assert.InRange(left, -2f, -1f);
		console.Execute("tilt -1");
		TestGame.RunTurning(console, 1f);
		// Same x to one decimal as the -0.2 tilt: -1 lies past the clamp and adds no further
		// reach.
		Assert.Equal(left, Adventurer.AdventurerTransform.position.x, 1);
		console.Execute("tilt 0.2");
		TestGame.RunTurning(console, 1f);
		Assert.InRange(Adventurer.AdventurerTransform.position.x, 1f, 2f);
		console.Execute("tilt 0");
		TestGame.RunTurning(console, 1f);
		// Tilt 0 brings the hero back to the lane centre, within 0.05.
		Assert.InRange(Adventurer.AdventurerTransform.position.x, -0.05f, 0.05f);

		// Off the phone the arrow keys steer, held a while.
		Host.Platform = (RuntimePlatform)2;
		console.Execute("key LeftArrow 0.5");
		Assert.InRange(Adventurer.AdventurerTransform.position.x, -2f, -0.5f);
		console.Execute("key RightArrow 1");
		Assert.InRange(Adventurer.AdventurerTransform.position.x, 0.5f, 2f);
		TestGame.NoExceptions();
	}

	[Fact]
	public void RightSwipeAtACornerTurnsTheWorldWrongSwipeFalls()
	{
		PlayerConsole console = ToPlainMenu();
		Play(console);
		PlatformPiece corner = null;
		// Captures the corner piece the hero enters, so the loop below can wait for it.
		Adventurer.PlatformEventHandler onTurn = piece => corner = piece;
		Adventurer.enterTurnTrigger += onTurn;
		try
		{
			// The first corner, the right way.
			while (corner == null)
				Host.Step();
			// Despite its name, right holds the correct direction for this corner: "left" for a
			// left corner, else "right".
			string right = corner.PieceType == PlatformPiece.PlatformType.CornerLeft ? "left" : "right";
			float heading = GameWorld.Instance.Origin.eulerAngles.y;
			console.Execute("swipe " + right);
			console.Execute("wait 1");
			Assert.Equal(Adventurer.MovementState.Running, State);
			// A left turn adds 90°, a right one 270°, taken mod 360: from 0°, left gives 90° and
			// right gives 270°.
			Assert.Equal((heading + (right == "left" ? 90f : 270f)) % 360f, GameWorld.Instance.Origin.eulerAngles.y, 1);

			// The next corner, the wrong way (an intersection has no wrong way).
			corner = null;
			// Intersections are passed with a right swipe and skipped, since they have no wrong
			// way.
			while (corner == null || corner.PieceType == PlatformPiece.PlatformType.Intersection)
			{
				if (corner != null)
				{
					console.Execute("swipe right");
					corner = null;
				}
				Host.Step();
			}
			heading = GameWorld.Instance.Origin.eulerAngles.y;
			bool fell = false;
			Adventurer.AdventurerEventHandler onFall = () => fell = true;
			Adventurer.beginFall += onFall;
			// Swipes opposite to the corner's side.
			console.Execute(corner.PieceType == PlatformPiece.PlatformType.CornerLeft ? "swipe right" : "swipe left");
			console.Execute("wait 1");
			Adventurer.beginFall -= onFall;
			Assert.True(fell);
			// A fall leaves the world unturned.
			Assert.Equal(heading, GameWorld.Instance.Origin.eulerAngles.y, 1);
		}
		finally
		{
			Adventurer.enterTurnTrigger -= onTurn;
		}
		console.Execute("wait 2");
		Assert.Equal("SaveMePanel", TestGame.CurrentPanel);
		TestGame.NoExceptions();
	}

	[Fact]
	public void TrackGoesThroughGullyInclinesAndBaseJumpToANewEnvironment()
	{
		PlayerConsole console = ToPlainMenu();
		Play(console);
		// Backgrounds and gully caches must be ready before the track can reach a gully.
		Assert.True(BackgroundLoader.IsLoadingComplete);
		Assert.NotNull(GameWorld.Instance.GullyStraightCaches[0]);

		var seen = new List<string>();
		float inclineTilt = 0f, baseJumpTilt = 0f;
		Adventurer.AdventurerEventHandler gully = () => seen.Add("gully");
		Adventurer.AdventurerEventHandler incline = () => seen.Add("incline");
		Adventurer.AdventurerEventHandler baseJump = () => seen.Add("basejump");
		Adventurer.enterGully += gully;
		Adventurer.enterInclineStart += incline;
		Adventurer.enterBaseJumpStart += baseJump;
		try
		{
			// At most 90 one-second runs; stops as soon as the environment is no longer Forest.
			for (int i = 0; i < 90 && GameWorld.Instance.EnvironmentBeingDisplayed == GameWorld.Environment.Forest; i++)
			{
				TestGame.RunTurning(console, 1f);
				// Tilt is sampled only in these two states; the last sample wins.
				if (State == Adventurer.MovementState.InclineSliding)
					inclineTilt = WorldTilt();
				else if (State == Adventurer.MovementState.BaseJumping)
					baseJumpTilt = WorldTilt();
			}
		}
		finally
		{
			Adventurer.enterGully -= gully;
			Adventurer.enterInclineStart -= incline;
			Adventurer.enterBaseJumpStart -= baseJump;
		}

		Assert.NotEqual(GameWorld.Environment.Forest, GameWorld.Instance.EnvironmentBeingDisplayed);
		Assert.Equal("gully", seen[0]);
		Assert.Equal("incline", seen[1]);
		// Gully and incline are the first two events and the base jump is the last.
		Assert.Equal("basejump", seen[seen.Count - 1]);
		// The world tilts to level the slope and turns a quarter over for the drop.
		Assert.Equal(38.72f, inclineTilt, 1);
		Assert.Equal(90f, baseJumpTilt, 1);
		console.Execute("wait 1");
		// One second after landing the world is level again.
		Assert.Equal(0f, WorldTilt(), 1);
		Assert.Equal(Adventurer.MovementState.Running, State);
		Assert.Equal("GameplayPanel", TestGame.CurrentPanel);
		TestGame.NoExceptions();
	}

	/// <summary>Degrees between the world's up and the true up.</summary>
	static float WorldTilt()
	{
		// The world's up vector in world space.
		Vector3 up = GameWorld.Instance.Origin.rotation * Vector3.up;
		// For a unit vector, its dot with Vector3.up is just up.y, so acos(up.y) is the angle; the
		// clamp keeps rounding past ±1 from making Acos return NaN. A 90° turn about x gives up.y
		// 0, hence 90°.
		return (float)System.Math.Acos(Mathf.Clamp(up.y, -1f, 1f)) * Mathf.Rad2Deg;
	}

	// ---- obstacles ----

	/// <summary>
	/// Takes an obstacle piece out of its pool and lays it on the track the given distance ahead
	/// of the hero, as the generator lays the pieces it picks.
	/// </summary>
	static PlatformPiece LayAhead(PrefabCache cache, float distance)
	{
		GameObject go = cache.Spawn();
		PlatformPiece piece = go.GetComponent<PlatformPiece>();
		// Ties the piece to the pool it was taken from.
		piece.ParentCache = cache;
		go.transform.parent = GameWorld.Instance.transform;
		// Matches the world's current turn so the piece lines up with the track.
		go.transform.rotation = GameWorld.Instance.Origin.rotation;
		// Offset along world z from the hero's position.
		go.transform.position = Adventurer.AdventurerTransform.position + new Vector3(0f, 0f, distance);
		// Colliders are switched on here rather than left as the spawn left them, so the obstacle
		// can be hit.
		foreach (BoxCollider box in piece.BoxColliders)
			box.enabled = true;
		return piece;
	}

	[Fact]
	public void HatchetBreaksATreeHerculesARockArchThenATreeCrashes()
	{
		PlayerConsole console = ToPlainMenu();
		GameState.Instance.HatchetCount = 1;
		GameState.Instance.HerculesCount = 1;
		Play(console);

		// Running into it with a hatchet skips the tree's slide box: no camera dip.
		PlatformPiece tree = LayAhead(GameWorld.Instance.ForcedSlideCaches[0], 8f);
		// No dip means the hero never entered the tree's slide box; the hatchet was spent instead.
		Assert.False(CameraDipsWithin(console, 1f));
		Assert.Equal(0, GameState.Instance.HatchetCount);
		Assert.True(tree.BrokenObject.activeSelf);
		Assert.False(tree.UnbrokenObject.activeSelf);
		Assert.Equal(Adventurer.MovementState.Running, State);

		// With Hercules owned the arch is passed without a slide and the charge is spent.
		LayAhead(GameWorld.Instance.SlideCaches[0], 8f);
		console.Execute("wait 1");
		Assert.Equal(0, GameState.Instance.HerculesCount);
		Assert.Equal(1, GameState.Instance.TotalHerculesUsed);
		Assert.Equal(Adventurer.MovementState.Running, State);

		// No hatchet remains, so the same tree now crashes the hero.
		LayAhead(GameWorld.Instance.ForcedSlideCaches[0], 8f);
		console.Execute("wait 1");
		Assert.Equal(Adventurer.MovementState.Crashing, State);
		TestGame.NoExceptions();
	}

	/// <summary>Whether the camera origin pitches down, as entering a slide box tweens it, within the given seconds.</summary>
	static bool CameraDipsWithin(PlayerConsole console, float seconds)
	{
		bool dipped = false;
		TestGame.RunTurning(console, seconds, () =>
		{
			float pitch = GameWorld.Instance.CameraOrigin.localEulerAngles.x;
			// localEulerAngles.x is in [0, 360), so a negative pitch reads as 181–359; the 359
			// bound ignores wobble within a degree of level. Pitch -5° reads 355 and counts.
			dipped |= pitch > 180f && pitch < 359f;
		});
		return dipped;
	}

	[Fact]
	public void SlidingUnderARockArchPassesItThroughItsSlideBox()
	{
		PlayerConsole console = ToPlainMenu();
		Play(console);
		LayAhead(GameWorld.Instance.SlideCaches[0], 8f);
		// Sliding before the arch is what takes the hero into its slide box and dips the camera.
		console.Execute("swipe down");
		Assert.True(CameraDipsWithin(console, 1f));
		console.Execute("wait 0.5");
		Assert.Equal(Adventurer.MovementState.Running, State);
		TestGame.NoExceptions();
	}

	[Fact]
	public void TripTwiceIsEatenUnlessHikingBootsAndAGapIsAFall()
	{
		PlayerConsole console = ToPlainMenu();
		Play(console);
		LayAhead(GameWorld.Instance.TripCaches[0], 8f);
		console.Execute("wait 0.5");
		Assert.Equal(Adventurer.MovementState.Tripping, State);
		console.Execute("wait 2");
		// One trip only stumbles: two seconds later the hero runs again.
		Assert.Equal(Adventurer.MovementState.Running, State);
		bool eaten = false;
		Adventurer.AdventurerEventHandler onEaten = () => eaten = true;
		Adventurer.beginEaten += onEaten;
		// A second trip ends with being eaten and a crash.
		LayAhead(GameWorld.Instance.TripCaches[0], 8f);
		console.Execute("wait 1");
		Adventurer.beginEaten -= onEaten;
		Assert.True(eaten);
		Assert.Equal(Adventurer.MovementState.Crashing, State);

		console = ToPlainMenu();
		GameState.Instance.SetGearAtIndex(0, StoreItem.Gear.HikingBoots);
		Play(console);
		LayAhead(GameWorld.Instance.TripCaches[0], 8f);
		console.Execute("wait 1");
		LayAhead(GameWorld.Instance.TripCaches[0], 8f);
		console.Execute("wait 1");
		// Hiking boots let two trips pass without being eaten.
		Assert.Equal(Adventurer.MovementState.Running, State);
		LayAhead(GameWorld.Instance.GapCaches[0], 8f);
		console.Execute("wait 0.5");
		// Boots do not help over a gap.
		Assert.Equal(Adventurer.MovementState.Falling, State);
		TestGame.NoExceptions();
	}

	[Fact]
	public void JumpingASwampPitCountsAGatorRunningIntoItDoesNot()
	{
		PlayerConsole console = ToPlainMenu();
		Play(console);
		// Pit caches are indexed by environment, so this takes the swamp's.
		PrefabCache pits = GameWorld.Instance.GapCaches[(int)GameWorld.Environment.Swamp];
		// At 6 ahead the up swipe clears the pit and counts one gator.
		LayAhead(pits, 6f);
		console.Execute("swipe up");
		console.Execute("wait 1");
		Assert.Equal(Adventurer.MovementState.Running, State);
		Assert.Equal(1, GameState.Instance.TotalGatorsJumped);
		LayAhead(pits, 8f);
		console.Execute("wait 0.5");
		// Running into the pit falls and leaves the gator count at 1.
		Assert.Equal(Adventurer.MovementState.Falling, State);
		Assert.Equal(1, GameState.Instance.TotalGatorsJumped);
		TestGame.NoExceptions();
	}

	// ---- head starts ----

	[Fact]
	public void HeadStartButtonGlidesForThirteenSecondsAndTheOtherTriggerSpendsNothing()
	{
		PlayerConsole console = ToPlainMenu();
		GameState.Instance.HeadStartCount = 1;
		// Connects a pad so the joystick triggers below are read.
		console.Execute("pad connect");
		Play(console);
		GameplayPanel panel = GameObject.Find("GameplayPanel").GetComponent<GameplayPanel>();
		// With only HeadStartCount set, SuperBoost is shown and MegaBoost hidden.
		Assert.True(panel.SuperBoost.activeSelf);
		Assert.False(panel.MegaBoost.activeSelf);

		// The super head start's trigger: none owned, nothing spent.
		console.Execute("key JoystickButton5");
		Assert.Equal(0, GameState.Instance.SuperHeadStartCount);
		Assert.Equal(Adventurer.MovementState.Running, State);

		// Its button: none owned, no tap; the owned one glides, then is gone.
		Assert.StartsWith("tap: OnMegaBoostPressed is not on screen", console.Execute("tap OnMegaBoostPressed"));
		console.Execute("tap OnSuperBoostPressed");
		Assert.Equal(Adventurer.MovementState.Paragliding, State);
		Assert.Equal(0, GameState.Instance.HeadStartCount);
		Assert.False(panel.SuperBoost.activeSelf);
		Assert.StartsWith("tap: OnSuperBoostPressed is not on screen", console.Execute("tap OnSuperBoostPressed"));
		Assert.Equal(0, GameState.Instance.HeadStartCount);
		Assert.Equal(0, GameState.Instance.SuperHeadStartCount);
		console.Execute("wait 13");
		Assert.Equal(Adventurer.MovementState.Paragliding, State);
		console.Execute("wait 0.5");
		// The glide ends between 13 and 13.5 s after the tap.
		Assert.NotEqual(Adventurer.MovementState.Paragliding, State);
		TestGame.NoExceptions();
	}

	[Fact]
	public void SuperHeadStartTriggerGlidesForThirtyThreeSeconds()
	{
		PlayerConsole console = ToPlainMenu();
		GameState.Instance.SuperHeadStartCount = 1;
		console.Execute("pad connect");
		Play(console);
		GameplayPanel panel = GameObject.Find("GameplayPanel").GetComponent<GameplayPanel>();
		Assert.True(panel.MegaBoost.activeSelf);
		Assert.False(panel.SuperBoost.activeSelf);

		// This trigger with no head start owned leaves the hero running.
		console.Execute("key JoystickButton4");
		Assert.Equal(0, GameState.Instance.HeadStartCount);
		Assert.Equal(Adventurer.MovementState.Running, State);

		console.Execute("key JoystickButton5");
		Assert.Equal(Adventurer.MovementState.Paragliding, State);
		Assert.Equal(0, GameState.Instance.SuperHeadStartCount);
		// Using the super head start also earns its objective.
		Assert.True(GameState.Instance.GetIsObjectiveEarned(GameState.SaveKey.SuperHeadStart));
		console.Execute("wait 33");
		Assert.Equal(Adventurer.MovementState.Paragliding, State);
		console.Execute("wait 0.5");
		Assert.NotEqual(Adventurer.MovementState.Paragliding, State);
		TestGame.NoExceptions();
	}

	// ---- tutorial ----

	/// <summary>
	/// Runs as a player who knows the way: the right swipe at each corner, up before an obstacle
	/// low across the lane, down before a high one.
	/// </summary>
	static void RunPlaying(PlayerConsole console, float seconds)
	{
		// Each box is acted on once, however many steps see it in range.
		var passed = new HashSet<BoxCollider>();
		TestGame.RunTurning(console, seconds, () =>
		{
			foreach (PlatformPiece piece in GameWorld.Instance.GetComponentsInChildren<PlatformPiece>())
			{
				if (!piece.gameObject.activeSelf)
					continue;
				foreach (BoxCollider box in piece.BoxColliders)
				{
					// Skips disabled or already handled boxes, boxes whose local x range does not
					// cover the lane centre, and tags other than the three hazards.
					if (!box.enabled || passed.Contains(box) || Mathf.Abs(box.center.x) > box.size.x / 2f
						|| (box.tag != "Deadly" && box.tag != "Gap" && box.tag != "Trip"))
						continue;
					// World z of the box's near face: its centre moved to world space, less half
					// its depth.
					float ahead = box.transform.localToWorldMatrix.MultiplyPoint3x4(box.center).z - box.size.z / 2f;
					// Acts only when that face lies 1.5–4 units out in world z.
					if (ahead > 1.5f && ahead < 4f)
					{
						passed.Add(box);
						// A low box (centre below 0.5) is jumped, a higher one slid under.
						console.Execute(box.center.y < 0.5f ? "swipe up" : "swipe down");
					}
				}
			}
		});
	}

	[Fact]
	public void TutorialShowsItsStagesInOrderAndEndsAfterStepThree()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		GameState.Instance.PopupBuyTime = System.DateTime.Today.ToShortDateString();
		Assert.True(GameState.Instance.IsTutorialActive);
		console.Execute("tap OnPlayNowPressed");
		GameplayPanel panel = GameObject.Find("GameplayPanel").GetComponent<GameplayPanel>();

		var shown = new List<int>();
		bool activeAtStepThree = false;
		// At most 90 seconds; stops once all five stages have appeared.
		for (int second = 0; second < 90 && shown.Count < 5; second++)
		{
			RunPlaying(console, 1f);
			for (int i = 0; i < panel.TutorialGameObjects.Length; i++)
			{
				if (panel.TutorialGameObjects[i].activeSelf && !shown.Contains(i))
				{
					// Records whether the tutorial is still on when step three (index 2) first
					// shows.
					if (i == 2)
						activeAtStepThree = GameState.Instance.IsTutorialActive;
					shown.Add(i);
				}
			}
		}

		// Stages must first appear in index order 0 to 4.
		Assert.Equal(new[] { 0, 1, 2, 3, 4 }, shown);
		Assert.True(activeAtStepThree);
		Assert.False(GameState.Instance.IsTutorialActive);
		Assert.Equal("GameplayPanel", TestGame.CurrentPanel);
		TestGame.NoExceptions();
	}
}
