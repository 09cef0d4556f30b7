using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The track-piece and item prefabs of GameplayScene. A piece's origin is its middle (a turn's
/// origin is the turn point); "Connection0" is its entry, the others its exits, so pieces join end
/// to end. Trigger boxes carry the tags the Adventurer reacts to; a turn's trigger is untagged
/// (or "Gully"). Stage-change pieces carry their tag and box on the root, with the connections
/// as the root's children, where the Adventurer looks for its pivots.
/// </summary>
public static partial class GameplayScene
{
	struct Box
	{
		public string Tag;
		public Vector3 Center;
		public Vector3 Size;

		public Box(string tag, Vector3 center, Vector3 size)
		{
			Tag = tag;
			Center = center;
			Size = size;
		}
	}

	static readonly float InclineSin = Mathf.Sin(38.72f * Mathf.Deg2Rad);
	static readonly float InclineCos = Mathf.Cos(38.72f * Mathf.Deg2Rad);

	static Vector3 Entry(float length) { return new Vector3(0f, 0f, -length / 2f); }
	static Vector3 Exit(float length) { return new Vector3(0f, 0f, length / 2f); }

	static Box Deadly(float y, float height) { return new Box("Deadly", new Vector3(0f, y + height / 2f, 0f), new Vector3(3f, height, 0.5f)); }
	/// <summary>Where a sliding hero passes under an obstacle: from the ground up to its underside, from 1 m before it.</summary>
	static Box Slide(float height) { return new Box("Slide", new Vector3(0f, height / 2f, -0.5f), new Vector3(4f, height, 1.5f)); }
	static Box Turn(string tag) { return new Box(tag, new Vector3(0f, 1f, -4f), new Vector3(4f, 4f, 10f)); }
	static Box Whole(string tag, float length) { return new Box(tag, new Vector3(0f, 1f, 0f), new Vector3(4f, 6f, length)); }

	static void BuildPrefabs()
	{
		float l = StraightLength;
		float h = TurnHalf;
		Vector3 left = new Vector3(-h, 0f, 0f);
		Vector3 right = new Vector3(h, 0f, 0f);
		Vector3 turnEntry = new Vector3(0f, 0f, -h);

		// Platforms (Forest, and every other environment alike).
		Piece("CavePrefab", PlatformPiece.PlatformType.Straight, new[] { new Vector3(0f, 0f, -5f), new Vector3(0f, 0f, 20f) });
		Piece("IntroTowerPrefab", PlatformPiece.PlatformType.Straight, new[] { Entry(l), Exit(l) });
		Piece("StraightPrefabs", PlatformPiece.PlatformType.Straight, new[] { Entry(l), Exit(l) });
		Piece("StraightFirePrefabs", PlatformPiece.PlatformType.StraightNoCoins, new[] { Entry(l), Exit(l) });
		Piece("CornerRightPrefabs", PlatformPiece.PlatformType.CornerRight, new[] { turnEntry, right }, Turn("Untagged"));
		Piece("CornerLeftPrefabs", PlatformPiece.PlatformType.CornerLeft, new[] { turnEntry, left }, Turn("Untagged"));
		Piece("IntersectionPrefabs", PlatformPiece.PlatformType.Intersection, new[] { turnEntry, left, right }, Turn("Untagged"));
		Piece("JumpPrefabs", PlatformPiece.PlatformType.Jump, new[] { Entry(l), Exit(l) }, Deadly(0f, 0.5f));
		Piece("RunningLogPrefabs", PlatformPiece.PlatformType.Jump, new[] { Entry(l), Exit(l) }, Deadly(0f, 0.5f));
		Box pit = new Box("Gap", new Vector3(0f, -1f, 0f), new Vector3(3f, 2.4f, 3f));
		AddBridge(Piece("GapPrefabs", PlatformPiece.PlatformType.Gap, new[] { Entry(l), Exit(l) }, pit));
		// The Swamp's pits hold gators: a box over the pit at jump height, above a running hero's head.
		AddBridge(Piece("SwampGapPrefab", PlatformPiece.PlatformType.Gap, new[] { Entry(l), Exit(l) }, pit,
			new Box("Gator", new Vector3(0f, 3f, 0f), new Vector3(3f, 2f, 3f))));
		Breakable(Piece("ForcedSlidePrefabs", PlatformPiece.PlatformType.Straight, new[] { Entry(l), Exit(l) }, Deadly(0.6f, 2f), Slide(0.6f))).IsTreeObstacle = true;
		Breakable(Piece("SlidePrefabs", PlatformPiece.PlatformType.Straight, new[] { Entry(l), Exit(l) }, Deadly(0.6f, 2f), Slide(0.6f))).IsRockArchObstacle = true;
		Piece("TripPrefabs", PlatformPiece.PlatformType.Straight, new[] { Entry(l), Exit(l) },
			new Box("Trip", new Vector3(0f, 0.15f, 0f), new Vector3(3f, 0.3f, 0.5f)));
		Piece("ForestPlatformWaterfallPrefab", PlatformPiece.PlatformType.Straight, new[] { Entry(l), Exit(l) },
			new Box("Deadly", new Vector3(-1.5f, 1f, 0f), new Vector3(1.5f, 2f, 2f)));
		Piece("TunnelTowerPrefabs", PlatformPiece.PlatformType.Straight, new[] { Entry(l), Exit(l) }, Whole("Tunnel", l)).IsTunnelTower = true;

		// Gully.
		Piece("GullyStraightPrefabs", PlatformPiece.PlatformType.Straight, new[] { Entry(l), Exit(l) });
		Piece("GullyStraight2Prefabs", PlatformPiece.PlatformType.Straight, new[] { Entry(l), Exit(l) });
		Piece("GullyRightPrefabs", PlatformPiece.PlatformType.CornerRight, new[] { turnEntry, right }, Turn("Gully"));
		Piece("GullyLeftPrefabs", PlatformPiece.PlatformType.CornerLeft, new[] { turnEntry, left }, Turn("Gully"));
		Piece("GullyIntersectionPrefabs", PlatformPiece.PlatformType.Intersection, new[] { turnEntry, left, right }, Turn("Gully"));
		Piece("GullyJumpAndSlidePrefabs", PlatformPiece.PlatformType.SlideAndJump, new[] { Entry(l), Exit(l) }, Deadly(0f, 0.5f));
		Piece("EdgeLeftPrefabs", PlatformPiece.PlatformType.LedgeLeft, new[] { Entry(l), Exit(l) },
			new Box("Gap", new Vector3(1.5f, -1f, 0f), new Vector3(1.5f, 2.4f, l)));
		Piece("EdgeRightPrefabs", PlatformPiece.PlatformType.LedgeRight, new[] { Entry(l), Exit(l) },
			new Box("Gap", new Vector3(-1.5f, -1f, 0f), new Vector3(1.5f, 2.4f, l)));
		Piece("JungleWaterfallPrefab", PlatformPiece.PlatformType.Straight, new[] { Entry(l), Exit(l) });
		Piece("PatagoniaPillarPrefab", PlatformPiece.PlatformType.Straight, new[] { Entry(l), Exit(l) });
		StageChange("StageChangePrefabs", "Enter", new[] { Entry(l), Exit(l) }, PlatformPiece.PlatformType.Straight);
		StageChange("GullyExitPrefabs", "Exit", new[] { Entry(l), Exit(l) }, PlatformPiece.PlatformType.Straight);
		StageChange("ForestLoadingGap", "Loading", new[] { Entry(l), Exit(l) }, PlatformPiece.PlatformType.Straight);

		// Inclines: the slope runs down at the incline angle; the world is tilted to level it.
		Vector3 slope = new Vector3(0f, -InclineSin, InclineCos) * (l / 2f);
		// The start's box reaches its exit, where the world tilts on leaving it; the end's box is
		// low and reaches its entry, where a sliding hero meets it and the world levels again.
		StageChange("InclineStartPrefabs", "Start", new[] { Entry(l), Exit(l) }, PlatformPiece.PlatformType.Straight,
			new Vector3(0f, 1f, 0f), new Vector3(4f, 6f, l)).IsInclineStart = true;
		StageChange("InclineEndPrefabs", "End", new[] { Entry(l), Exit(l) }, PlatformPiece.PlatformType.Straight,
			new Vector3(0f, 0.5f, 0f), new Vector3(4f, 3f, l));
		Piece("InclinePrefabs", PlatformPiece.PlatformType.Incline, new[] { -slope, slope });
		Piece("InclineLeftPrefabs", PlatformPiece.PlatformType.InclineLedgeLeft, new[] { -slope, slope });
		Piece("InclineRightPrefabs", PlatformPiece.PlatformType.InclineLedgeRight, new[] { -slope, slope });

		// Base jumps: the drop runs straight down; the world is turned to make it the way ahead.
		Vector3 down = new Vector3(0f, -l / 2f, 0f);
		StageChange("BaseJumpStartPrefabs", "BaseStart", new[] { Entry(l), Exit(l) }, PlatformPiece.PlatformType.Straight,
			new Vector3(0f, 1f, 0f), new Vector3(4f, 6f, l));
		StageChange("BaseJumpEndPrefabs", "BaseEnd", new[] { -down, new Vector3(0f, 0f, 0f) }, PlatformPiece.PlatformType.StraightNoCoins,
			new Vector3(0f, l / 4f, 0f), new Vector3(4f, l / 2f, 4f));
		Piece("BaseJumpStraightPrefabs", PlatformPiece.PlatformType.BaseJumpStraight, new[] { -down, down });
		Piece("BaseJumpWaterfallPrefabs", PlatformPiece.PlatformType.StraightNoCoins, new[] { -down, down });
		Piece("BaseJumpDoublePrefabs", PlatformPiece.PlatformType.StraightNoCoins, new[] { -down, down },
			new Box("Deadly", new Vector3(-1.5f, 0f, 0f), new Vector3(1.5f, 0.5f, 3f)));
		Piece("BaseJumpDouble2Prefabs", PlatformPiece.PlatformType.StraightNoCoins, new[] { -down, down },
			new Box("Deadly", new Vector3(1.5f, 0f, 0f), new Vector3(1.5f, 0.5f, 3f)));

		// Scenery kept by the pools.
		Scenery("TreesPrefabs");
		Scenery("GiantRockPrefabs");
		Scenery("DunePrefabs");

		// Coins, power-ups, the golden grub, the best-run marker.
		GameObject coin = Item("Coin");
		BoxCollider coinBox = coin.AddComponent<BoxCollider>();
		coinBox.size = new Vector3(1f, 1f, 1f);
		coin.tag = "Coin";
		Child(coin, "CoinMesh", Vector3.zero).layer = (int)GameLayer.Collectible;
		Collectible collectible = coin.AddComponent<Collectible>();
		collectible.HoverAnimation = AnimationWith(coin, "hover");
		collectible.HoverAnimationState = collectible.HoverAnimation["hover"];

		PowerUpPrefab("MegaCoinPrefab", PowerUp.Type.MegaCoin);
		PowerUpPrefab("CoinMagnetPrefab", PowerUp.Type.CoinMagnet);
		PowerUpPrefab("BoostPrefab", PowerUp.Type.Boost);
		PowerUpPrefab("GoldenGrubPrefab", PowerUp.Type.GoldenGrub);

		GameObject marker = Item("HighScoreMarkerPrefab");
		marker.AddComponent<ScoreMarker>();

		Placeholders.Fill(prefabRoot);
	}

	static GameObject Item(string field)
	{
		GameObject go = new GameObject(field);
		go.transform.parent = prefabRoot.transform;
		prefabs[field] = go;
		return go;
	}

	static void Scenery(string field)
	{
		GameObject go = Item(field);
		CachedItem item = go.AddComponent<CachedItem>();
		item.ItemTransform = go.transform;
	}

	static void PowerUpPrefab(string field, PowerUp.Type type)
	{
		GameObject go = Item(field);
		go.tag = "Power";
		BoxCollider box = go.AddComponent<BoxCollider>();
		// Tall enough to reach a running hero from the 2.55 height power-ups float at.
		box.size = new Vector3(1.5f, 3f, 1.5f);
		PowerUp powerUp = go.AddComponent<PowerUp>();
		powerUp.PowerUpType = type;
	}

	static PlatformPiece Piece(string field, PlatformPiece.PlatformType type, Vector3[] connections, params Box[] boxes)
	{
		GameObject go = Item(field);
		PlatformPiece piece = go.AddComponent<PlatformPiece>();
		piece.PieceType = type;
		piece.PlatformTransform = go.transform;
		piece.ConnectionTransforms = new Transform[connections.Length];
		for (int i = 0; i < connections.Length; i++)
			piece.ConnectionTransforms[i] = Child(go, "Connection" + i, connections[i]).transform;
		List<BoxCollider> colliders = new List<BoxCollider>();
		foreach (Box box in boxes)
		{
			GameObject trigger = Child(go, box.Tag == "Untagged" || box.Tag == "Gully" ? "TurnTrigger" : box.Tag + "Box", Vector3.zero);
			trigger.tag = box.Tag;
			BoxCollider collider = trigger.AddComponent<BoxCollider>();
			collider.center = box.Center;
			collider.size = box.Size;
			colliders.Add(collider);
		}
		piece.BoxColliders = colliders.ToArray();
		piece.CachedItems = new List<CachedItem>();
		piece.DistanceMarkers = new List<GameObject>();
		return piece;
	}

	/// <summary>A stage-change piece: its root carries the tag and the trigger box over the whole piece.</summary>
	static PlatformPiece StageChange(string field, string tag, Vector3[] connections, PlatformPiece.PlatformType type)
	{
		return StageChange(field, tag, connections, type, new Vector3(0f, 1f, 0f), new Vector3(4f, 6f, 4f));
	}

	static PlatformPiece StageChange(string field, string tag, Vector3[] connections, PlatformPiece.PlatformType type, Vector3 center, Vector3 size)
	{
		PlatformPiece piece = Piece(field, type, connections);
		piece.gameObject.tag = tag;
		BoxCollider collider = piece.gameObject.AddComponent<BoxCollider>();
		collider.center = center;
		collider.size = size;
		piece.BoxColliders = new BoxCollider[] { collider };
		if (tag == "Enter")
			Child(piece.gameObject, "EnterCollider", Vector3.zero);
		return piece;
	}

	/// <summary>A bridge over the gap, hidden unless a boost or gear shows it; its "break" clip frozen at 0 shows it intact.</summary>
	static void AddBridge(PlatformPiece piece)
	{
		GameObject bridge = Child(piece.gameObject, "Bridge", Vector3.zero);
		piece.BridgeGameObject = bridge;
		piece.BridgeAnimation = AnimationWith(bridge, "break");
	}

	/// <summary>An obstacle the hatchet or Hercules can break: whole, broken and exploding versions.</summary>
	static PlatformPiece Breakable(PlatformPiece piece)
	{
		piece.UnbrokenObject = Child(piece.gameObject, "Unbroken", Vector3.zero);
		piece.BrokenObject = Child(piece.gameObject, "Broken", Vector3.zero);
		piece.ExplodingObject = Child(piece.gameObject, "Exploding", Vector3.zero);
		AnimationWith(piece.ExplodingObject, "break");
		return piece;
	}
}
