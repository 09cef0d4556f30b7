/*
 * Runs an endless-runner level by sliding a world of chained platform pieces toward a stationary
 * adventurer and building new pieces ahead of it. Static events from Adventurer, Collectible,
 * PowerUp and GameState drive the handlers: a turn, gully, incline, base-jump or loading-gap event
 * destroys pieces behind currentJointPiece and calls FillConnections. FillConnections recursively
 * spawns pooled pieces, picks obstacles through GetPlatformPrefabCache and adds coins, power-ups
 * and scenery. FixedUpdate advances speed, distance, score, the chasing animals, water and fog
 * every physics step, and shifts the world back near the origin. StartNewGame resets the shared
 * counters and flags and builds the opening pieces, and the generation methods carry stage,
 * environment and countdown state from one fill to the next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameWorld : MonoBehaviour
{
	/// <summary>
	/// Signature shared by the three parameterless static events below, which pass no data to their
	/// handlers.
	/// </summary>
	public delegate void GameWorldEventHandler();

	/// <summary>
	/// The indices that GameplayScene gives the panels named "GameplayPanel" and "SaveMePanel" (the
	/// revive prompt) under its UIPanelManager.
	/// </summary>
	public static class PanelName
	{
		public const int GameplayPanel = 1;
		public const int ReviveMePanel = 2;
	}

	public static event GameWorldEventHandler startTutorialStage;
	/// <summary>
	/// Raising through this helper keeps the null check in one place: with no subscribers the event
	/// field is null, and invoking it would throw NullReferenceException.
	/// </summary>
	public static void FireEventStartTutorialStage()
	{
		if (startTutorialStage != null)
		{
			startTutorialStage();
		}
	}
	
	public static event GameWorldEventHandler enterLeftTreasure;
	/// <summary>
	/// OnEnterTurnTrigger calls this when an intersection's treasure branch was built on its left,
	/// which is connection index 1 in FillConnections.
	/// </summary>
	public static void FireEventEnterLeftTreasure()
	{
		if (enterLeftTreasure != null)
		{
			enterLeftTreasure();
		}
	}

	public static event GameWorldEventHandler enterRightTreasure;
	/// <summary>
	/// The right-hand counterpart, used when FillConnections put the treasure branch on connection
	/// index 2.
	/// </summary>
	public static void FireEventEnterRightTreasure()
	{
		if (enterRightTreasure != null)
		{
			enterRightTreasure();
		}
	}

	public delegate void DistanceEventHandler(float distance);
	/// <summary>
	/// Handlers receive the exact MarkerDistances entry that was passed, such as 250, not the
	/// current distance, which is already slightly beyond it.
	/// </summary>
	public static event DistanceEventHandler DistanceMarkerHit;
	/// <summary>
	/// FixedUpdate calls this at most once per physics step, so when one step crosses two
	/// thresholds the second is reported on the following step.
	/// </summary>
	public static void FireEventDistanceMarkerHit(float distance)
	{
		if (DistanceMarkerHit != null)
		{
			DistanceMarkerHit(distance);
		}
	}
	
	/// <summary>
	/// World units per second. currentSpeed starts at MinSpeed, and MinSpeed and NormalMaxSpeed
	/// also fix the span of SpeedRatio: 15 maps to 0 and 35 maps to 1.
	/// </summary>
	private const float MinSpeed = 15f;
	private const float NormalMaxSpeed = 35f;
	/// <summary>
	/// OnBoostEnabled applies these caps; because SpeedRatio still divides by the normal span, a
	/// speed of 60 gives (60 - 15) / 20 = 2.25.
	/// </summary>
	private const float BoostMaxSpeed = 60f;
	private const float ParagliderMaxSpeed = 75f;
	
	/// <summary>
	/// FixedUpdate blends fog and camera background over this many seconds once
	/// isTransitioningEnvironment is set.
	/// </summary>
	private const float FogFadeTime = 2f;
	
	/// <summary>
	/// Must match the number of Environment members: wasEnvironmentVisited and every
	/// per-environment cache array use this length and are indexed with (int)Environment.
	/// </summary>
	public const int EnvironmentCount = 5;
	public enum Environment
	{
		Forest,
		Sahara,
		Jungle,
		Patagonia,
		Swamp,
	}
	
	/// <summary>
	/// When set, a stage change in FillConnections that would start a Gully starts Basejumping
	/// instead.
	/// </summary>
	public bool IsDebuggingBaseJump;
	public Environment InitialEnvironment = Environment.Forest;
	/// <summary>
	/// New pieces are built for environmentBeingGenerated, which moves ahead of
	/// environmentBeingDisplayed; the displayed value catches up in OnExitGully or when the
	/// base-jump end camera chain finishes.
	/// </summary>
	private Environment environmentBeingGenerated;
	private Environment environmentBeingDisplayed;
	
	/// <summary>
	/// FillConnections moves to the next stage by adding 1, so member order is play order. Reaching
	/// StageCount wraps to Platforms and starts a new environment, and River is stepped over to
	/// Inclines whenever it is reached.
	/// </summary>
	public enum Stage
	{
		Platforms,
		Gully,
		River,
		Inclines,
		Basejumping,
		StageCount,
	}
	private Stage stageBeingGenerated;
	/// <summary>
	/// stageBeingDisplayed is assigned only in StartNewGame in this class.
	/// previousStageBeingGenerated keeps the stage in force before the latest change and is read by
	/// track hiding and golden-grub placement.
	/// </summary>
	private Stage stageBeingDisplayed;
	private Stage previousStageBeingGenerated;
	
	// Adventurer
	public Adventurer adventurer;
	
	/// <summary>
	/// Pool that FillCollectibles takes coins from; DestroyPlatform, OnCollected and StartNewGame
	/// hand coins back to it.
	/// </summary>
	public CollectibleSpawner collectibleSpawner;
	
	// Animals
	private const float AnimalsChaseDistance = 2f;
	/// <summary>
	/// Together with AnimalsChaseDistance: the animals close 2 units over a chase, and hop a 0.5 s,
	/// 1-unit-high arc that starts 0.2 s after the adventurer jumps.
	/// </summary>
	private const float AnimalsJumpTime = 0.5f;
	private const float AnimalsJumpHeight = 1f;
	private const float AnimalsJumpDelay = 0.2f;
	
	// Collectibles
	private const float CollectibleSpacing = 2.25f;
	/// <summary>
	/// Lane x for coins: lane 1 puts them at -0.8 and lane 2 at +0.8, doubled to ±1.6 in River
	/// stages and on Divider pieces. Coins are spaced by CollectibleSpacing (2.25), or 3.375 in
	/// base jumps.
	/// </summary>
	private const float CollectibleSideOffset = .8f;
	/// <summary>
	/// Added to connection heights so coins float 0.5 above the surface, except in Basejumping and
	/// River stages; jump arcs are measured up from this height.
	/// </summary>
	private const float CollectibleBaseHeight = 0.5f;
	
	// Collectible Sections
	private int minSectionsCountdown;
	private int maxSectionsCountdown;
	/// <summary>
	/// Straight runs still to build in the current stage. FillConnections decrements it when a run
	/// ends (outside the tutorial and unless the joint is an intersection) and changes stage at 0;
	/// min and max bound the redraw for medium sections.
	/// </summary>
	private int sectionsCountdown;
	
	// Incline Sections
	private const float InclineAngle = -38.72f;
	
	/// <summary>
	/// Chooses how FillCollectibles shapes the coins on one piece: a flat line, a jump arc, a
	/// side-to-side sine wave, or a circling pattern on base-jump pieces.
	/// </summary>
	private enum CollectibleSpawnState
	{
		Normal,
		Jumping,
		Sliding,
		BaseJumping,
	}
	/// <summary>
	/// Straight is the default; BaseJumpStraight pieces use Spiral, which sets both x and z in the
	/// BaseJumping case of FillCollectibles.
	/// </summary>
	private enum CoinPatternType
	{
		Straight,
		HorizontalWave,
		VerticalWave,
		Spiral,
	}
	/// <summary>
	/// At most 20 coins per run outside base jumps and treasure branches. Between runs
	/// FillCollectibles waits a random 3 to 7 pieces, because the int RandomRange excludes its
	/// upper bound.
	/// </summary>
	private const int MaxCollectibleCount = 20;
	private const int MinCollectibleCountdown = 3;
	private const int MaxCollectibleCountdown = 8;
	
	/// <summary>
	/// StartNewGame sets the first golden grub distance to 1000 plus levelPercentage × 4000; at
	/// level 5 of a maximum of 10 that is 1000 + 0.5 × 4000 = 3000.
	/// </summary>
	private const float MinGrubSpawnDistance = 1000f;
	private const float MaxGrubSpawnDistance = 5000f;
	
	/// <summary>
	/// StoredRandomCount is the length of the two precomputed power-up lists, which are read
	/// round-robin. spawnTowerTunnel is clamped to SPAWN_TUNNEL_RATE, and a tunnel tower is allowed
	/// when the counter is a multiple of it.
	/// </summary>
	private const int StoredRandomCount = 20;
	private const int SPAWN_TUNNEL_RATE = 20;
	
	/// <summary>
	/// Planned length of the straight run being built; GetPlatformPrefabCache compares
	/// straightCount with it to find the first and last pieces and to keep obstacles away from run
	/// ends.
	/// </summary>
	private int straightConnectionsForSection;
	/// <summary>
	/// Ledge pieces still to follow in the current ledge run. While it is above 0 FillConnections
	/// does not decrement straightCount, so ledges lengthen the run instead of using it up.
	/// </summary>
	private int ledgeCountdown;
	
	// Distance Markers
	private int distanceMarkerTargetIndex;
	
	/// <summary>
	/// Assigned in Start, so it is null until this component's Start has run.
	/// </summary>
	public static GameWorld Instance
	{
		get { return instance; }
	}

	public Camera MainCamera
	{
		get { return mainCamera; }
	}
	
	public Environment EnvironmentBeingDisplayed
	{
		get { return environmentBeingDisplayed; }
	}
	
	public Stage StageBeingDisplayed
	{
		get { return stageBeingDisplayed; }
	}
	
	public Stage StageBeingGenerated
	{
		get { return stageBeingGenerated; }
	}
	
	/// <summary>
	/// Yaw steps picked by rotation index. TurnWorld and GetRotationIndexForStraightPiece produce
	/// 0, 1 (90°) and 3 (270°).
	/// </summary>
	static float[] RotationAmounts = new float[] { 0, 90, 180, 270 };
	/// <summary>
	/// Ascending distances for DistanceMarkerHit. FixedUpdate compares only against the next entry,
	/// so the order must stay ascending.
	/// </summary>
	static float[] MarkerDistances = new float[] { 250, 500, 750, 1000, 1500, 2000, 2500, 3000, 4000, 5000 };
	
	/// <summary>
	/// Coins placed in the current run; reset to 0 when a run starts and compared with
	/// MaxCollectibleCount.
	/// </summary>
	private int collectibleCount;
	/// <summary>
	/// Coin lane as read by FillCollectibles: 0 centre, 1 left, 2 right.
	/// </summary>
	private int collectibleSideIndex;
	/// <summary>
	/// Grows by 0.05 per coin placed and becomes each coin's hover animation time, so neighbouring
	/// coins bob out of step.
	/// </summary>
	private float hoverTimer;
	/// <summary>
	/// Rate in units per second per second at which FixedUpdate moves currentSpeed toward
	/// currentMaxSpeed; handlers set it so that a speed change finishes in a chosen time.
	/// </summary>
	private float acceleration;
	private float preBoostSpeed;
	/// <summary>
	/// Speed stored when the adventurer falls, for OnDeath and OnSpiritOfAdventureEnabled to
	/// restore; -100 marks that no speed is stored.
	/// </summary>
	public float preDeathSpeed;
	/// <summary>
	/// Sum of every step's movement, used for the saved distance, markers and golden grubs;
	/// re-basing the world does not change it.
	/// </summary>
	private float distanceTravelled;

	/// <summary>
	/// Once true, no longest-run marker is placed. It starts true when the longest run is under 50
	/// and becomes true after the first marker.
	/// </summary>
	private bool isHighScoreMarkerDisplayed;
	
	// World Scenery
	public Transform Origin;
	/// <summary>
	/// Origin is the rotating pivot: StartNewGame parents worldTransform under it, and turns,
	/// inclines and base jumps rotate it. CameraOrigin carries the camera's tweened offsets and
	/// CameraTransform is its child.
	/// </summary>
	public Transform CameraOrigin;
	public Transform CameraTransform;
	public Transform AnimalsTransform;
	
	// CoinTarget to which the collected coins are lerped towards
	public Transform CoinTargetTransform;
	/// <summary>
	/// Piece that the next fill grows from, found by GetEndPiece after a turn or transition; each
	/// regeneration destroys everything behind it.
	/// </summary>
	private PlatformPiece currentJointPiece;
	public Transform PlatformContainerTransform;
	
	// Environments
	public Color[] EnvironmentColors;
	
	// Water
	public Transform[] WaterTransforms;
	/// <summary>
	/// Y of the first water plane at Start, used as normal ground level. Water otherwise sits at -3
	/// in Swamp, -18 in gullies and -100 on inclines and base jumps.
	/// </summary>
	private float initialFloorHeight;
	
	// Animals
	private float animalsJumpTimer;
	/// <summary>
	/// Seconds since the current chase began; the chase ends when it reaches MinSpeed, that is
	/// after 15 seconds.
	/// </summary>
	private float animalsChaseTimer;
	
	// Material
	public Material FloorMaterial;
	/// <summary>
	/// FloorTextures is indexed by (int)Environment and set as FloorMaterial's _MainTex whenever an
	/// environment is chosen.
	/// </summary>
	public Texture[] FloorTextures;
	
	// Fog
	private Color fromColor;
	/// <summary>
	/// fromColor and toColor are the two ends of the fog blend; fogFadeTimer counts seconds since
	/// the blend began.
	/// </summary>
	private Color toColor;
	private float fogFadeTimer;
	private bool isTransitioningEnvironment;
	private bool areAnimalsJumping;
	private bool areAnimalsChasing;

	/// <summary>
	/// True during a slide or tunnel box; while true FixedUpdate stops moving the chasing animals.
	/// </summary>
	private bool isWithinSlideBox;
	/// <summary>
	/// True while a coin run is in progress; a run carries across consecutive pieces until
	/// FillCollectibles ends it.
	/// </summary>
	private bool isSpawningCollectibles;
	/// <summary>
	/// Sliding length already covered by coin waves, so the sine wave continues smoothly from one
	/// piece to the next.
	/// </summary>
	private float collectibleSlidingDistance;
	/// <summary>
	/// Pieces still to pass before the next coin run starts; FillCollectibles decrements it while
	/// no run is active.
	/// </summary>
	private int collectibleCountdown = 8;
	/// <summary>
	/// Distance from the last coin to where the next one goes, carried across pieces so spacing
	/// stays even at joins.
	/// </summary>
	private float collectibleRemainingSpace = CollectibleSpacing;
	private bool isBoostEnabled;
	private bool isBoostFading;
	/// <summary>
	/// Set by OnBoostEnabled and cleared by OnBoostDisabled; it turns forced slides into gaps,
	/// hides bridges and mining-cart tracks, and limits gully obstacles to ledges.
	/// </summary>
	private bool isParagliderActive;
	/// <summary>
	/// In a base jump or mining cart FixedUpdate moves the world 1.5 times faster.
	/// </summary>
	private bool isInBaseJump;
	private bool isInMiningCart;
	/// <summary>
	/// True while FillConnections builds an intersection's treasure branch: 15 straights, mega-coin
	/// power-ups, no obstacle countdown and no 20-coin cap.
	/// </summary>
	private bool isSpawningTreasure;
	private bool isTreasureSpawningOnLeft;
	/// <summary>
	/// Lets OnEnterGully run once per environment; cleared when FillConnections starts a new
	/// environment and at game start.
	/// </summary>
	private bool hasEnteredGully;
	/// <summary>
	/// Set once an incline start piece has been built; after that, new mining-cart tracks are
	/// hidden.
	/// </summary>
	private bool hasGeneratedFirstIncline;
	
	// Power Ups
	private bool wasGoldenGrubCollected;
	/// <summary>
	/// wasGoldenGrubCollected stops further grubs for the rest of the game; wasGoldenGrubSpawned
	/// blocks a second grub while one is in the world, and DestroyPlatform clears it when that grub
	/// leaves uncollected.
	/// </summary>
	private bool wasGoldenGrubSpawned;
	/// <summary>
	/// Total distance after which CheckSectionForGoldenGrubs may place a grub.
	/// </summary>
	private float goldenGrubDistance;
	
	// Platform Prefabs
	public GameObject CavePrefab;
	public GameObject[] IntroTowerPrefab;
	
	/// <summary>
	/// -1 when the tutorial is off, else the step being taught (0 to 3); the increment to 4 sets it
	/// back to -1.
	/// </summary>
	private int tutorialIndex;
	/// <summary>
	/// Tutorial straight runs left before the next tutorial step; starts at 5, then 1 for each
	/// later step.
	/// </summary>
	private int tutorialSectionsCountdown;
	/// <summary>
	/// In the tutorial the first two turns built are right corners and later ones are left corners.
	/// </summary>
	private int tutorialTurnIndex = 0;
	/// <summary>
	/// Counts OnExitGully calls; OnGameOver grants the all-environments objective once it reaches
	/// EnvironmentCount.
	/// </summary>
	private int completedEnvironmentCount = 0;
	
	// Power Up Prefabs
	public GameObject MegaCoinPrefab;
	public GameObject CoinMagnetPrefab;
	public GameObject BoostPrefab;
	public GameObject GoldenGrubPrefab;
	
	// Power Up Caches
	public PrefabCache MegaCoinCache;
	/// <summary>
	/// StartNewGame adds each of these pools to currentPowerUpCaches only when its level is above
	/// 0; MegaCoinCache is also the treasure-branch and squirrel-suit reward.
	/// </summary>
	public PrefabCache CoinMagnetCache;
	public PrefabCache BoostCache;
	
	/// <summary>
	/// Unlocked power-up pools for this game, chosen between by the precomputed indices; the two
	/// index fields are cursors into those precomputed lists.
	/// </summary>
	private List<PrefabCache> currentPowerUpCaches = new List<PrefabCache>();
	private int currentPowerUpCacheRandomIndex;
	private int currentPowerUpCountdownRandomIndex;
	
	// Platform Caches
	public PrefabCache[] IntroTowerCaches;
	/// <summary>
	/// Per-environment pools built from the prefab arrays by CreatePrefabCacheArray, with slot 0
	/// filled from element 0; other code indexes these arrays by (int)environmentBeingGenerated.
	/// </summary>
	public PrefabCache[] StraightCaches;
	public GameObject[] StraightPrefabs;
	public GameObject[] StraightFirePrefabs;
	public GameObject[] CornerRightPrefabs;
	public GameObject[] CornerLeftPrefabs;
	public GameObject[] IntersectionPrefabs;
	public GameObject[] JumpPrefabs;
	public GameObject[] SlidePrefabs;
	public GameObject[] ForcedSlidePrefabs;
	public GameObject[] GapPrefabs;
	public GameObject[] RunningLogPrefabs;
	
	// Gully Platforms
	public GameObject[] ForestPlatformWaterfallPrefab;
	
	public GameObject[] GullyStraightPrefabs;
	public GameObject[] GullyStraight2Prefabs;
	public GameObject[] GullyRightPrefabs;
	public GameObject[] GullyLeftPrefabs;
	public GameObject[] GullyIntersectionPrefabs;
	public GameObject[] GullyJumpAndSlidePrefabs;
	
	public GameObject[] EdgeLeftPrefabs;
	public GameObject[] EdgeRightPrefabs;
	
	public GameObject[] StageChangePrefabs;
	public GameObject[] StampedePrefabs;
	
	public GameObject[] InclineStartPrefabs;
	public GameObject[] InclineEndPrefabs;
	public GameObject[] InclinePrefabs;
	public GameObject[] InclineLeftPrefabs;
	public GameObject[] InclineRightPrefabs;
	public GameObject[] GullyExitPrefabs;
	
	public GameObject[] GiantRockPrefabs;
	public GameObject[] TripPrefabs;
	public GameObject[] DunePrefabs;
	public GameObject[] TreesPrefabs;
	
	// Basejump Platforms
	public GameObject[] BaseJumpStartPrefabs;
	public GameObject[] BaseJumpEndPrefabs;
	public GameObject[] BaseJumpStraightPrefabs;
	public GameObject[] BaseJumpWaterfallPrefabs;
	public GameObject[] BaseJumpDoublePrefabs;
	public GameObject[] BaseJumpDouble2Prefabs;
	
	// Gully Platform Caches
	public PrefabCache CaveCache;
	
	/// <summary>
	/// CaveCache supplies the opening piece in StartNewGame.
	/// </summary>
	public PrefabCache[] StraightFireCaches;
	
	public PrefabCache[] CornerRightCaches;
	public PrefabCache[] CornerLeftCaches;
	public PrefabCache[] IntersectionCaches;
	public PrefabCache[] JumpCaches;
	public PrefabCache[] SlideCaches;
	public PrefabCache[] ForcedSlideCaches;
	public PrefabCache[] GapCaches;
	public PrefabCache[] RunningLogCaches;
	/// <summary>
	/// JungleWaterfallCache and PatagoniaPillarCache replace plain gully straights in those
	/// environments' type-3 obstacle slots; ForestPlatformWaterfallCache is Forest's obstacle 5 in
	/// Platforms.
	/// </summary>
	public PrefabCache JungleWaterfallCache;
	public PrefabCache ForestPlatformWaterfallCache;
	
	// Gully Platform Caches
	public PrefabCache[] GullyStraightCaches;
	public PrefabCache[] GullyStraight2Caches;
	public PrefabCache[] GullyRightCaches;
	public PrefabCache[] GullyLeftCaches;
	public PrefabCache[] GullyIntersectionCaches;
	public PrefabCache[] GullyJumpAndSlideCaches;
	public PrefabCache[] EdgeLeftCaches;
	public PrefabCache[] EdgeRightCaches;
	public PrefabCache[] StageChangeCaches;
	public PrefabCache[] StampedeCaches;
	
	// Incline Platform Caches
	public PrefabCache[] InclineStartCaches;
	public PrefabCache[] InclineEndCaches;
	public PrefabCache[] InclineCaches;
	public PrefabCache[] InclineLeftCaches;
	public PrefabCache[] InclineRightCaches;
	public PrefabCache[] GullyExitCaches;
	
	public PrefabCache[] GiantRockCaches;
	public PrefabCache[] TripCaches;
	public PrefabCache[] DuneCaches;
	public PrefabCache[] TreesCaches;
	
	// Basejump Caches
	public PrefabCache[] BaseJumpStartCaches;
	public PrefabCache[] BaseJumpEndCaches;
	public PrefabCache[] BaseJumpStraightCaches;
	public PrefabCache[] BaseJumpWaterfallCaches;
	public PrefabCache[] BaseJumpDoubleCaches;
	public PrefabCache[] BaseJumpDouble2Caches;
	public PrefabCache PatagoniaPillarCache;
	
	// Tunnels
	public GameObject[] TunnelTowerPrefabs;
	/// <summary>
	/// checkToSpawnTunnelTower takes tunnel towers from these pools when the spawnTowerTunnel
	/// counter allows one.
	/// </summary>
	public PrefabCache[] TunnelTowerCaches;
	
	// Prefabs
	public GameObject HighScoreMarkerPrefab;
	
	/// <summary>
	/// Used as the stage-change piece while the background scene is still loading, so the run stays
	/// in Platforms.
	/// </summary>
	public PrefabCache ForestLoadingGapCache;
	
	// SFX
	public AudioClip SfxLongRun;
	public AudioClip SfxBridgeBreak;
	
	// VO
	public AudioClip[] VoBearEscape;
	
	// MusicManager
	public MusicManager MusicMgr;
	
	/// <summary>
	/// Turns the adventurer's screen position into a GUI-space starting point for collected coins.
	/// </summary>
	public Camera GUICamera;
	
	// TweenConfigs
	private TweenConfig introMoveTweenConfig;
	/// <summary>
	/// Each config is built once in InitializeTweenConfigs and reused by every Go tween; target
	/// values read at that time, such as the coin meter position, are not read again.
	/// </summary>
	private TweenConfig introRotateTweenConfig;
	private TweenConfig coinToMeterTweenConfig;
	private TweenConfig turnWorldCameraTweenConfig;
	private TweenConfig turnWorldAnimalsTweenConfig;
	private TweenConfig enterInclineCameraTweenConfig;
	private TweenConfig exitInclineCameraTweenConfig;
	private TweenConfig enterSlideBoxCameraOriginTweenConfig;
	private TweenConfig enterTunnelBoxCameraOriginTweenConfig;
	private TweenConfig exitTunnelBoxCameraOriginTweenConfig;
	private TweenConfig exitSlideBoxCameraOriginTweenConfig;
	private TweenConfig enterSlideBoxAnimalsTweenConfig;
	private TweenConfig enterBaseJumpCameraMoveTweenConfig;
	private TweenConfig enterBaseJumpEndCameraMoveInTweenConfig;
	private TweenConfig enterBaseJumpEndCameraMoveOutTweenConfig;
	private TweenConfig enterBaseJumpEndCameraRotateTweenConfig;
	private TweenConfig exitBaseJumpCameraMoveTweenConfig;
	
	// Private Cache References
	private List<Transform> platformTransforms = new List<Transform>(64);
	/// <summary>
	/// platformTransforms holds every platform root in the world and is shifted by FixedUpdate when
	/// re-basing; coinsMovingToMeter holds coins flying to the GUI meter so a new game can park any
	/// still in flight.
	/// </summary>
	private List<GameObject> coinsMovingToMeter = new List<GameObject>(32);
	/// <summary>
	/// This object's own transform, moved toward -z every step; spawned platforms are parented to
	/// it.
	/// </summary>
	private Transform worldTransform;
	private Transform preloadedCachesTransform;
	private Camera mainCamera;
		
	private GameState gameState;

	/// <summary>
	/// Counts straights picked by spawnRandomStraight after loading; every 6th one is a fire
	/// straight.
	/// </summary>
	private int spawnStraightCount = 0;
	
	private static GameWorld instance;
	
	/// <summary>
	/// Camera pose captured in Start and restored by StartNewGame, the intro tween and the boost
	/// handlers.
	/// </summary>
	private Quaternion initialCameraRotation;
	
	private Vector3 initialCameraPosition;
	private Vector3 initialCameraLocalPosition;
	
	// Ambient Objects
	private int minStraightConnections = 4;
	/// <summary>
	/// Range for straight runs: UpdateStraightConnectionsForSection draws RandomRange(min, max), so
	/// 6 and 11 give 6 to 10. FillConnections rewrites both values for each section type.
	/// </summary>
	private int maxStraightConnections = 11;
	
	private int minObstacleCountdown = 4;
	/// <summary>
	/// Bounds for the gap between obstacles, redrawn each time one is placed; after StartNewGame
	/// that is 4 or 5, since the maximum is exclusive.
	/// </summary>
	private int maxObstacleCountdown = 8;
	
	/// <summary>
	/// Straights left before the next obstacle slot; set to 2 on each stage change and raised
	/// during tutorial steps.
	/// </summary>
	private int obstacleCountdown = 8;
	private int minObstacleTripCountdown = 2;
	/// <summary>
	/// In Platforms a trip is forced once this reaches 0, then the countdown is redrawn as 2 or 3.
	/// </summary>
	private int maxObstacleTripCountdown = 4;
	
	private int obstacleTripCountdown = 5;
	
	/// <summary>
	/// Obstacle picked for the piece being built, or -1. GetPlatformPrefabCache resets it on every
	/// call and FillConnections, FillAmbient and FillCollectibles read it afterwards; 999 marks the
	/// Forest waterfall so its coins go in the right lane.
	/// </summary>
	private int obstacleIndex = -1;
	
	/// <summary>
	/// Eligible straights before the next power-up: 25 at game start, then a precomputed 35 to 44.
	/// </summary>
	private int powerUpCountdown = 25;
	
	// Movement variables
	private float NormalAcceleration = 0.1f;
	
	/// <summary>
	/// NormalAcceleration (0.1) is the rate acceleration returns to once a temporary speed cap has
	/// been reached from above.
	/// </summary>
	public float currentSpeed = MinSpeed;
	public float currentMaxSpeed = NormalMaxSpeed;
	
	/// <summary>
	/// True from game start and after each gully entry until the first incline is entered; while
	/// true, a piece tagged Start ends chain walks.
	/// </summary>
	private bool isFirstIncline = true;
	
	/// <summary>
	/// One flag per Environment; FillConnections picks only unvisited environments and clears every
	/// flag when Forest is drawn after all are set.
	/// </summary>
	private bool[] wasEnvironmentVisited = new bool[EnvironmentCount];

	/// <summary>
	/// Probability that a due coin run actually spawns; 1 unless StartNewGame lowers it to 0.75.
	/// </summary>
	private float chanceToSpawnCollectibles = 1f;
	
	// Boost Fire
	public List<AudioSource> StampedeSources = new List<AudioSource>();

	/// <summary>
	/// Holds StoredRandomCount precomputed values each: power-up pool indices and power-up
	/// countdowns. StampedeSources above are enabled in StartNewGame and disabled at game over.
	/// </summary>
	private List<int> randomPowerUpCacheValues = new List<int>(StoredRandomCount);
	private List<int> randomPowerUpCountdownValues = new List<int>(StoredRandomCount);

	/// <summary>
	/// A friend's best distance for in-world markers; tempWasDisplayedLeft and
	/// tempWasDisplayedRight record which branch got a marker during the current fill, and
	/// FillDistanceMarkers copies either into wasDisplayed.
	/// </summary>
	public class FriendScore
	{
		public string playerId;
		public string alias;
		public long score;
		public bool wasDisplayed;
	
		public bool tempWasDisplayedLeft;
		public bool tempWasDisplayedRight;
	}

	
	/// <summary>
	/// Starts at 1 and counts mid-run straight slots after loading; clamped at 20, and reset to 0
	/// when a tunnel tower is placed.
	/// </summary>
	private int spawnTowerTunnel = 1;
	
	private List<GameWorld.FriendScore> friendScores = new List<GameWorld.FriendScore>();
	/// <summary>
	/// The list can be replaced from outside; OnDisable clears it, so friend scores must be
	/// supplied again after a disable.
	/// </summary>
	public List<GameWorld.FriendScore> FriendScores
	{
        get { return friendScores; }
        set { friendScores = value; }
    }
	
	/// <summary>
	/// Subscribes every handler to static events. OnDisable removes the same set; a static event
	/// would otherwise keep this object reachable and keep calling it after it is disabled.
	/// </summary>
	private void OnEnable()
	{
		Adventurer.beginTurn += TurnWorld;
		Adventurer.beginJump += OnJump;
		Adventurer.beginFall += OnFall;
		Adventurer.beginCrash += OnCrash;
		Adventurer.platformBroken += OnPlatformBroken;
		Adventurer.enterSlideBox += OnEnterSlideBox;
		Adventurer.enterTunnelBox += OnEnterTunnelBox;
		Adventurer.enterTurnTrigger += OnEnterTurnTrigger;
		Adventurer.enterInclineStart += OnEnterInclineStart;
		Adventurer.exitInclineStart += OnExitInclineStart;
		Adventurer.enterInclineEnd += OnEnterInclineEnd;
		Adventurer.enterBaseJumpStart += OnEnterBaseJumpStart;
		Adventurer.exitBaseJumpStart += OnExitBaseJumpStart;
		Adventurer.enterBaseJumpEnd += OnEnterBaseJumpEnd;
		Adventurer.exitBaseJumpEnd += OnExitBaseJumpEnd;
		Adventurer.enterLoadingGap += OnEnterLoadingGap;
		Adventurer.enterGully += OnEnterGully;
		Adventurer.exitGully += OnExitGully;
		Adventurer.beginTrip += OnTrip;
		Adventurer.beginEaten += OnEaten;
		Adventurer.boostEnabled += OnBoostEnabled;
		Adventurer.boostFading += OnBoostFading;
		Adventurer.boostDisabled += OnBoostDisabled;
		Adventurer.death += OnDeath;
		Adventurer.spiritOfAdventureEnabled += OnSpiritOfAdventureEnabled;
		
		Collectible.collected += OnCollected;
		
		PowerUp.Collected += OnPowerUpCollected;
		
		GameState.StartNewGame += StartNewGame;
		GameState.GameOver += OnGameOver;
		
		// Session statistics open here and close in OnDisable.
		SessionStats.Instance.OnSessionStart();
	}
	
	private void OnDisable()
	{
		Adventurer.beginTurn -= TurnWorld;
		Adventurer.beginJump -= OnJump;
		Adventurer.beginFall -= OnFall;
		Adventurer.beginCrash -= OnCrash;
		Adventurer.platformBroken -= OnPlatformBroken;
		Adventurer.enterSlideBox -= OnEnterSlideBox;
		Adventurer.enterTunnelBox -= OnEnterTunnelBox;
		Adventurer.enterTurnTrigger -= OnEnterTurnTrigger;
		Adventurer.enterInclineStart -= OnEnterInclineStart;
		Adventurer.exitInclineStart -= OnExitInclineStart;
		Adventurer.enterInclineEnd -= OnEnterInclineEnd;
		Adventurer.enterBaseJumpStart -= OnEnterBaseJumpStart;
		Adventurer.exitBaseJumpStart -= OnExitBaseJumpStart;
		Adventurer.enterBaseJumpEnd -= OnEnterBaseJumpEnd;
		Adventurer.exitBaseJumpEnd -= OnExitBaseJumpEnd;
		Adventurer.enterLoadingGap -= OnEnterLoadingGap;
		Adventurer.enterGully -= OnEnterGully;
		Adventurer.exitGully -= OnExitGully;
		Adventurer.beginTrip -= OnTrip;
		Adventurer.beginEaten -= OnEaten;
		Adventurer.boostEnabled -= OnBoostEnabled;
		Adventurer.boostFading -= OnBoostFading;
		Adventurer.boostDisabled -= OnBoostDisabled;
		Adventurer.death -= OnDeath;
		Adventurer.spiritOfAdventureEnabled -= OnSpiritOfAdventureEnabled;
		
		Collectible.collected -= OnCollected;

		PowerUp.Collected -= OnPowerUpCollected;
		
		GameState.StartNewGame -= StartNewGame;
		GameState.GameOver -= OnGameOver;
		
		SessionStats.Instance.OnSessionEnd();
		
		friendScores.Clear();
	}
	
	private void Awake()
	{
		// Awake runs before Start and before any handler, so mainCamera and worldTransform are
		// ready for them. A screen 1136 pixels high gets a field of view of 71.
		mainCamera = Camera.main;
		if(mainCamera.pixelHeight == 1136)
		{
			mainCamera.fieldOfView = 71;
		}
		
		worldTransform = transform;
		
		// MusicMgr is found by the AudioListener tag, replacing any value set in the inspector.
		MusicMgr = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<MusicManager>();
	}
	
	// Use this for initialization
	private void Start()
	{
		// Get references
		gameState = GameState.Instance;
		
		// Instance and the camera's starting pose are recorded before the caches and tweens are
		// built; StartNewGame and the intro tween restore the pose from these fields.
		instance = this;
		// The first water plane's starting height becomes the normal floor level restored after
		// gullies, inclines and base jumps.
		initialFloorHeight = WaterTransforms[0].position.y;
		initialCameraRotation = CameraTransform.rotation;
		initialCameraPosition = CameraTransform.position;
		initialCameraLocalPosition = CameraTransform.localPosition;
		
		// Caches come first; InitializeTweenConfigs then reads CameraTransform.position and
		// CoinTargetTransform.position as they stand now.
		InitializePrefabCaches();
		
		InitializeTweenConfigs();
	}
	
	/// <summary>
	/// On pause the exit time is saved and written out; on resume GameState checks notifications
	/// and a garbage collection is forced.
	/// </summary>
	private void OnApplicationPause(bool isPaused)
	{
		if(isPaused)
		{
			GameState.Instance.SetString(GameState.SaveKey.LastTimeExited, System.DateTime.Now.ToString());
			GameState.Instance.WriteSaveDataToMemCard();
		}
		else
		{
			GameState.Instance.CheckForNotification();
			
			// attempt to GC now that we've been away for a while
			System.GC.Collect();
		}
	}
	
	/// <summary>
	/// Coroutine: marks the rib as not buyable before the download starts, waits for the request to
	/// finish, and logs the error text when it fails.
	/// </summary>
	private IEnumerator GetPermissions()
	{
		GameState.Instance.IsRibBuyable = false;
		
		string url = "https://www.downloads.example/permissions.txt";
		
        WWW www = new WWW(url);
 
 		// Wait for download to complete
        yield return www;

		if (string.IsNullOrEmpty(www.error))
		{
		}
		else
		{
            Debug.Log("Download error: " + www.error);
    	}
	}
	
	/// <summary>
	/// Builds one slot per environment but creates only slot 0, from prefabArray[0], as a child of
	/// the preloaded-caches object; the other slots stay null here. Unity's bool test on the
	/// GameObject skips creation when element 0 is null, and InitialObjects copies the pool's
	/// starting queue.
	/// </summary>
	private PrefabCache[] CreatePrefabCacheArray(GameObject[] prefabArray, int cacheInitialSize)
	{
		PrefabCache[] objectCaches = new PrefabCache[EnvironmentCount];
		
		if(prefabArray[0])
		{
			GameObject cacheObject = new GameObject();
			cacheObject.transform.parent = preloadedCachesTransform;
			cacheObject.name = "Cache-" + prefabArray[0].name;
			objectCaches[0] = cacheObject.AddComponent<PrefabCache>();
			objectCaches[0].Initialize(prefabArray[0], cacheInitialSize, false);
			objectCaches[0].InitialObjects = new List<GameObject>(objectCaches[0].PrefabQueue); 
		}
		
		return objectCaches;
	}
	
	private void InitializePrefabCaches()
	{
		// All preloaded pools hang under one object named Cache-Preloaded2, grouping them in the
		// scene.
		GameObject preloadedCachesObject = new GameObject();
		preloadedCachesObject.name = "Cache-Preloaded2";
		preloadedCachesTransform = preloadedCachesObject.transform;
		
		IntroTowerCaches = CreatePrefabCacheArray(IntroTowerPrefab, 1);
		
		// The second argument is the initial pool size: 50 for the straight pools, and between 1
		// and 32 for the rest.
		StraightCaches = CreatePrefabCacheArray(StraightPrefabs, 50);
		StraightFireCaches = CreatePrefabCacheArray(StraightFirePrefabs, 50);
		CornerRightCaches = CreatePrefabCacheArray(CornerRightPrefabs, 4);
		CornerLeftCaches = CreatePrefabCacheArray(CornerLeftPrefabs, 4);
		
		IntersectionCaches = CreatePrefabCacheArray(IntersectionPrefabs, 4);
		JumpCaches = CreatePrefabCacheArray(JumpPrefabs, 4);
		SlideCaches = CreatePrefabCacheArray(SlidePrefabs, 4);
		ForcedSlideCaches = CreatePrefabCacheArray(ForcedSlidePrefabs, 4);
		GapCaches = CreatePrefabCacheArray(GapPrefabs, 8);
		RunningLogCaches = CreatePrefabCacheArray(RunningLogPrefabs, 4);
		
		TripCaches = CreatePrefabCacheArray(TripPrefabs, 4);
		
		StageChangeCaches = CreatePrefabCacheArray(StageChangePrefabs, 4);
		
		InclineStartCaches = CreatePrefabCacheArray(InclineStartPrefabs, 4);
		InclineEndCaches = CreatePrefabCacheArray(InclineEndPrefabs, 4);	
		InclineCaches = CreatePrefabCacheArray(InclinePrefabs, 4);	
		InclineLeftCaches = CreatePrefabCacheArray(InclineLeftPrefabs, 4);	
		InclineRightCaches = CreatePrefabCacheArray(InclineRightPrefabs, 4);

		TunnelTowerCaches = CreatePrefabCacheArray(TunnelTowerPrefabs, 8);

		BaseJumpStartCaches = CreatePrefabCacheArray(BaseJumpStartPrefabs, 8);
		BaseJumpEndCaches = CreatePrefabCacheArray(BaseJumpEndPrefabs, 8);
		BaseJumpStraightCaches = CreatePrefabCacheArray(BaseJumpStraightPrefabs, 8);
		BaseJumpWaterfallCaches = CreatePrefabCacheArray(BaseJumpWaterfallPrefabs, 8);
		BaseJumpDoubleCaches = CreatePrefabCacheArray(BaseJumpDoublePrefabs, 8);
		BaseJumpDouble2Caches = CreatePrefabCacheArray(BaseJumpDouble2Prefabs, 8);
		
		// Big/Med Visual Obstacles
		TreesCaches = CreatePrefabCacheArray(TreesPrefabs, 24);
		
		// Small Visual Obstacles
		GiantRockCaches = CreatePrefabCacheArray(GiantRockPrefabs, 32);
		GiantRockCaches[0].InitialObjects = new List<GameObject>(GiantRockCaches[0].PrefabQueue);
		
		// Gully Platforms
		ForestPlatformWaterfallCache = CreatePrefabCacheArray(ForestPlatformWaterfallPrefab, 1)[0];
		
		// Starts additive loading of BackgroundLoadingScene; until BackgroundLoader reports
		// completion, gullies are postponed and fire straights and tunnel counting stay off.
		Application.backgroundLoadingPriority = ThreadPriority.Normal;
		Application.LoadLevelAdditiveAsync("BackgroundLoadingScene");
    }
    
    /// <summary>
    /// Coroutine form of the same load that waits for the asynchronous operation to finish.
    /// </summary>
    public IEnumerator StartBackgroundLoad()
    {
 		Application.backgroundLoadingPriority = ThreadPriority.Normal;
    	AsyncOperation async = Application.LoadLevelAdditiveAsync("BackgroundLoadingScene");
	    yield return async;
    }
	
	private void InitializeTweenConfigs()
	{
		// The intro move is used with Go.from, so the camera starts at this target with z = -15
		// and eases back to where it stands.
		Vector3 targetPosition = CameraTransform.position;
		targetPosition.z = -15f; 
		introMoveTweenConfig = new TweenConfig()
			.localPosition(targetPosition)
			.setEaseType(EaseType.CircOut);
		
		// When the intro rotation ends, the camera origin and camera are snapped exactly to the
		// starting pose, removing any leftover easing error.
		introRotateTweenConfig = new TweenConfig()
			.rotation(new Vector3(0f, 0f, 0f))
			.setEaseType(EaseType.SineOut)
			.onComplete(delegate(AbstractTween thisTween)
			{
				CameraOrigin.rotation = Quaternion.identity;
				CameraTransform.rotation = initialCameraRotation;
				CameraTransform.position = initialCameraPosition;
			});
		
		coinToMeterTweenConfig = new TweenConfig()
			.position(CoinTargetTransform.position)
			.setEaseType(EaseType.CircOut)
			.onComplete(delegate(AbstractTween thisTween)
			{
				// When a coin reaches the meter it is parked at (d, d, -d) with d between 1000 and
				// 2000, far out of view, and its child returns to the Collectible layer.
				Transform collectibleTransform = (Transform)((Tween)thisTween).target;
				float distance = UnityEngine.Random.Range(1000f, 2000f);
				collectibleTransform.position = new Vector3(distance, distance, -distance);

				collectibleTransform.GetChild(0).gameObject.layer = (int)GameLayer.Collectible;
				// Object is free to be used as-is (call to Attract is cached)
				coinsMovingToMeter.Remove(collectibleTransform.gameObject);
			});
		
		// Used after TurnWorld sets CameraOrigin to the turn angle: the origin eases back to zero
		// rotation, and onComplete snaps it to identity.
		turnWorldCameraTweenConfig = new TweenConfig()
			.eulerAngles(Vector3.zero, false)
			.setEaseType(EaseType.CircOut)
			.onComplete(delegate(AbstractTween thisTween)
			{
				CameraOrigin.rotation = Quaternion.identity;
			});
		turnWorldAnimalsTweenConfig = new TweenConfig()
			.eulerAngles(Vector3.zero)
			.setEaseType(EaseType.CircOut);
		
		// Incline entry starts the camera origin pitched at -40 and eases it to -20 over 0.25 s;
		// the exit config eases it back to zero and snaps to identity.
		enterInclineCameraTweenConfig = new TweenConfig()
			.eulerAngles(new Vector3(-20f, 0f, 0f))
			.setEaseType(EaseType.Linear);
		
		exitInclineCameraTweenConfig = new TweenConfig()
			.eulerAngles(Vector3.zero)
			.setEaseType(EaseType.Linear)
			.onComplete(delegate(AbstractTween thisTween)
			{
				CameraOrigin.rotation = Quaternion.identity;
			});
		
		// The slide config targets (0, -1.75, 0) with a -12° pitch and the tunnel config (-1.75,
		// 0, 0) with -20°; both exit configs target zero position and rotation.
		enterSlideBoxCameraOriginTweenConfig = new TweenConfig()
			.position(new Vector3(0, -1.75f, 0), false, true)
			.eulerAngles(new Vector3(-12f, 0f, 0f), false)
			.setEaseType(EaseType.CircOut);
		
		enterTunnelBoxCameraOriginTweenConfig = new TweenConfig()
			.position(new Vector3(-1.75f, 0f, 0f), false, false)
			.eulerAngles(new Vector3(-20f, 0f, 0f), false)
			.setEaseType(EaseType.Linear);
		
		exitTunnelBoxCameraOriginTweenConfig = new TweenConfig()
			.position(Vector3.zero, false, false)
			.eulerAngles(Vector3.zero, false)
			.setEaseType(EaseType.Linear);
			
		exitSlideBoxCameraOriginTweenConfig = new TweenConfig()
			.position(Vector3.zero, false, true)
			.eulerAngles(Vector3.zero, false)
			.setEaseType(EaseType.Linear);
		
		enterSlideBoxAnimalsTweenConfig = new TweenConfig()
			.position(new Vector3(0f, 0f, -20f), false, false)
			.setEaseType(EaseType.Linear);
		
		// Base-jump configs: the entry lowers and pitches the camera; the end sequence moves it to
		// local z -8, back to 0, pitches it to -20, then returns it to zero, and
		// OnEnterBaseJumpEnd chains those last four.
		enterBaseJumpCameraMoveTweenConfig = new TweenConfig()
			.localPosition(new Vector3(0f, -1f, 0f), false, true, false)
			.eulerAngles(new Vector3(-20f, 0f, 0f), false)
			.setEaseType(EaseType.Linear);
		
		enterBaseJumpEndCameraMoveInTweenConfig = new TweenConfig()
			.localPosition(new Vector3(0, 0, -8), false, false, true)
			.setEaseType(EaseType.CircOut);
		
		enterBaseJumpEndCameraMoveOutTweenConfig = new TweenConfig()
			.localPosition(new Vector3(0, 0, 0), false, false, true)
			.setEaseType(EaseType.CircOut);
		
		enterBaseJumpEndCameraRotateTweenConfig = new TweenConfig()
			.eulerAngles(new Vector3(-20f, 0f, 0f), false)
			.setEaseType(EaseType.Linear);
		
		exitBaseJumpCameraMoveTweenConfig = new TweenConfig()
			.localPosition(Vector3.zero, false, true, false)
			.eulerAngles(Vector3.zero, false)
			.setEaseType(EaseType.Linear);
	}
	
	public void StartNewGame()
	{
		// Pending Invoke calls and all tweens are stopped first, so tutorial prompts, slide exits
		// and tween callbacks from the last run cannot act on the reset state.
		CancelInvoke();
		
		// Stop all tweens
		iTween.Stop();
		Go.killAllTweens();

		// Turn camera back on that could be turned off
		mainCamera.gameObject.SetActiveRecursively(true);
		
		gameState.CurrentDistance = 0;
		
		// Game might be resuming from a pause
		Time.timeScale = 1f;
		
		// DestroyPlatform does not touch platformTransforms, so the list can be walked completely
		// and then cleared.
		foreach(Transform childPlatformTransform in platformTransforms)
		{
			DestroyPlatform(childPlatformTransform.gameObject);
		}
		platformTransforms.Clear();
		
		// Coins still flying to the meter are parked before the spawner is cleaned up.
		RemoveAllCoinsMovingToMeter();
		
		collectibleSpawner.ForceCleanup();
		
		// SpeedRatio is static, so it survives between games and must be cleared here.
		SpeedRatio = 0f;
		
		environmentBeingGenerated = InitialEnvironment;
		environmentBeingDisplayed = InitialEnvironment;
		
		stageBeingGenerated = Stage.Platforms;
		stageBeingDisplayed = stageBeingGenerated;
		previousStageBeingGenerated = stageBeingDisplayed;
		
		// The first stage allows 3 straight runs; later medium sections draw 3 or 4.
		minSectionsCountdown = 3;
		maxSectionsCountdown = 5;
		sectionsCountdown = 3;
		
		// Opening runs have 6 to 10 straights and obstacles 4 or 5 apart, with the first obstacle
		// slot after 8 straights.
		minStraightConnections = 6;
		maxStraightConnections = 11;
		
		minObstacleCountdown = 4;
		maxObstacleCountdown = 6;
		
		obstacleCountdown = 8;
		
		obstacleIndex = -1;
		
		powerUpCountdown = 25;
		
		ledgeCountdown = 0;
		
		// acceleration returns to 0.1, so speed climbs from 15 to 35 in (35 - 15) / 0.1 = 200
		// seconds unless a boost intervenes.
		acceleration = NormalAcceleration;
		
		distanceMarkerTargetIndex = 0;
		
		collectibleCount = 0;
		collectibleCountdown = 8;
		collectibleRemainingSpace = CollectibleSpacing;
		hoverTimer = 0f;
		
		distanceTravelled = 0f;
		
		// With a longest run under 50, no longest-run marker is placed this game.
		isHighScoreMarkerDisplayed = false;
		if(gameState.LongestRun < 50)
		{
			isHighScoreMarkerDisplayed = true;
		}
		
		// When GameState's Android billing flag is set, a due coin run is skipped 25% of the time.
		if(GameState.ANDROID_FORTUMO_BILLING)
		{
			chanceToSpawnCollectibles = .75f;
		}
		
		currentSpeed = MinSpeed;
		preBoostSpeed = currentSpeed;
		// -100 means no fall speed is stored.
		preDeathSpeed = -100f;
		currentMaxSpeed = NormalMaxSpeed;
		isTransitioningEnvironment = false;
		areAnimalsJumping = false;
		// The animals start chasing at once; FixedUpdate ends the chase after 15 seconds.
		areAnimalsChasing = true;
		animalsChaseTimer = 0f;
		isSpawningCollectibles = false;
		isWithinSlideBox = false;
		collectibleSlidingDistance = 0f;
		isBoostEnabled = false;
		isBoostFading = false;
		isFirstIncline = true;
		isParagliderActive = false;
		isInBaseJump = false;
		isInMiningCart = false;
		isSpawningTreasure = false;
		wasGoldenGrubCollected = false;
		wasGoldenGrubSpawned = false;
		hasEnteredGully = false;
		hasGeneratedFirstIncline = false;
		
		// levelPercentage is the level as a fraction of MaxLevel, so the grub appears later at
		// higher levels, up to 5000 at the maximum level.
		float levelPercentage = gameState.CurrentLevel / (float)GameState.MaxLevel;
		goldenGrubDistance = MinGrubSpawnDistance + (levelPercentage * (4000));
		// The tutorial starts at step 0 when active, else -1; its first prompt comes from the
		// Invoke at the end of this method.
		tutorialIndex = gameState.IsTutorialActive ? 0 : -1;
		tutorialSectionsCountdown = 5;
		
		// Environments
		tutorialTurnIndex = 0;
		// Forest is marked visited even when InitialEnvironment differs, so FillConnections can
		// only pick Forest again when every flag is reset.
		wasEnvironmentVisited[(int)Environment.Forest] = true;
		for(int i = 1; i < EnvironmentCount; i++)
		{
			wasEnvironmentVisited[i] = false;
		}
		completedEnvironmentCount = 0;
		
		// Collectibles
		CollectibleSpawner.CurrentColorCount = 1;
		
		// Power Ups
		currentPowerUpCaches.Clear();
		// Only power-ups with a level above 0 take part, and the order of the Add calls fixes
		// which pool each precomputed index refers to.
		if(gameState.MegaCoinLevel > 0)
			currentPowerUpCaches.Add(MegaCoinCache);
		if(gameState.CoinMagnetLevel > 0)
			currentPowerUpCaches.Add(CoinMagnetCache);
		if(gameState.BoostLevel > 0)
			currentPowerUpCaches.Add(BoostCache);
		// Twenty pool indices in [0, Count) and twenty countdowns from 35 to 44 are drawn now and
		// replayed in a loop by FillConnections. With no unlocked pools every index is 0 and is
		// not read, because placement needs Count > 0 or a treasure branch.
		currentPowerUpCacheRandomIndex = 0; currentPowerUpCountdownRandomIndex = 0;
		randomPowerUpCacheValues.Clear(); randomPowerUpCountdownValues.Clear();
		for(int i = 0; i < StoredRandomCount; i++)
		{
			randomPowerUpCacheValues.Add(RandomRange(0, currentPowerUpCaches.Count));
			randomPowerUpCountdownValues.Add(RandomRange(35, 45));
		}
		
		Origin.rotation = Quaternion.identity;
		
		// Reset World
		worldTransform.parent = Origin;
		// The world is reset under an unrotated Origin, at the origin with unit scale.
		worldTransform.position = Vector3.zero;
		worldTransform.rotation = Quaternion.identity;
		worldTransform.localScale = new Vector3(1f, 1f, 1f);
		
		PlatformContainerTransform.localPosition = Vector3.zero;
		
		// Reset Camera
		CameraOrigin.position = Vector3.zero;
		// The camera is unparented while its stored world pose is applied, then reparented.
		// CameraOrigin is turned 180° and tweened back over 4 s while the camera moves in from z
		// -15, giving the intro swing.
		CameraOrigin.rotation = Quaternion.identity;
		CameraTransform.parent = null;
		CameraTransform.rotation = initialCameraRotation;
		CameraTransform.position = initialCameraPosition;
		CameraTransform.parent = CameraOrigin;
		CameraOrigin.rotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
		Go.from(CameraTransform, 4f, introMoveTweenConfig);
		Go.to(CameraOrigin, 4f, introRotateTweenConfig);
		
		
		// Initialize world with intro platform tower
		GameObject childPlatformGameObject = CaveCache.Spawn();
		// The cave is the opening piece; it records CaveCache as its pool so DestroyPlatform can
		// return it.
		PlatformPiece childPlatformPiece = childPlatformGameObject.GetComponent<PlatformPiece>();
		childPlatformPiece.ParentCache = CaveCache;
		
		childPlatformPiece.PlatformTransform.parent = worldTransform;
		childPlatformPiece.PlatformTransform.localPosition = Vector3.zero;
		childPlatformPiece.PlatformTransform.localRotation = Quaternion.identity;
		
		// Every spawned piece must be added to platformTransforms, or re-basing and cleanup would
		// miss it.
		platformTransforms.Add(childPlatformPiece.PlatformTransform);
		
		// The first fill builds an 11-straight run from the cave, normally ending in a turn;
		// GetEndPiece then finds that end and the second fill builds its branches with 6 straights
		// each.
		straightConnectionsForSection = maxStraightConnections;
		
		currentJointPiece = childPlatformPiece;
		FillConnections(childPlatformPiece, straightConnectionsForSection);

		straightConnectionsForSection = 6;
		currentJointPiece = GetEndPiece(childPlatformPiece);
		FillConnections(currentJointPiece, straightConnectionsForSection);
		
		// Markers and grubs are placed only once the branches they search exist.
		FillDistanceMarkers();
		FillGoldenGrubs();
		
		// Fog, background and floor texture are set directly at game start; later changes blend
		// through the fog fade in FixedUpdate.
		RenderSettings.fogColor = EnvironmentColors[(int)environmentBeingGenerated];
		mainCamera.backgroundColor = EnvironmentColors[(int)environmentBeingGenerated];
		FloorMaterial.SetTexture("_MainTex", FloorTextures[(int)environmentBeingGenerated]);
		
		for(int i = 0; i < WaterTransforms.Length; i++)
		{
			Vector3 position = WaterTransforms[i].position;
			// Swamp water sits at -3; other environments use the floor level recorded in Start.
			if(environmentBeingGenerated == Environment.Swamp)
			{
				position.y = -3f;
			}
			else
			{
				position.y = initialFloorHeight;
			}
			WaterTransforms[i].position = position;
		}
		
		// The animals are reactivated, since a finished chase or a boost deactivates them, then
		// placed 10 units back with their three child animations restarted.
		AnimalsTransform.gameObject.SetActiveRecursively(true);
		AnimalsTransform.position = new Vector3(0f, 0f, -10f);
		AnimalsTransform.rotation = Quaternion.identity;
		AnimalsTransform.GetChild(0).GetComponent<Animation>().Play();
		AnimalsTransform.GetChild(1).GetComponent<Animation>().Play();
		AnimalsTransform.GetChild(2).GetComponent<Animation>().Play();
		
		adventurer.Reset();
		
		// enable stampede sources
		foreach(AudioSource source in StampedeSources)
		{
			source.enabled = true;
		}

		// The first tutorial prompt fires 3.5 s into the run, before the 4 s camera intro ends.
		if (gameState.IsTutorialActive)
		{
			Invoke("ShowTutorial", 3.5f);
		}
	}
	
	private void OnGameOver()
	{
		foreach(AudioSource source in StampedeSources	)
		{
			source.enabled = false;
		}
		
		// The final distance is truncated to whole units for GameState.
		GameState.Instance.CurrentDistance = (long)distanceTravelled;
	
		// completedEnvironmentCount counts gully exits, so five exits in one game earn the
		// objective.
		if(completedEnvironmentCount >= EnvironmentCount)
		{
			GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.AllEnvironments, true);
		}
	}
	
	/// <summary>
	/// Called by name through Invoke, so renaming it breaks those calls without a compile error.
	/// </summary>
	private void ShowTutorial()
	{
		FireEventStartTutorialStage();
	}
	
	private void FixedUpdate()
	{
		// Crashing or dead stops world movement, distance and score, while the animals' hop below
		// still runs. Inside FixedUpdate, Unity's Time.deltaTime returns the fixed timestep.
		if(adventurer.movementState != Adventurer.MovementState.Crashing && 
				adventurer.movementState != Adventurer.MovementState.Dead)
		{
	// Move the World
			if(currentSpeed > currentMaxSpeed)
			{
				// Above the cap, speed falls by acceleration per second; on reaching the cap, cap
				// and acceleration return to normal, so a lowered cap lasts only until it is
				// reached. Example: fading from 60 to a stored 30 at 15 per second takes 2 s, then
				// the cap is 35 and speed climbs from 30 at 0.1 per second.
				currentSpeed -= (acceleration * Time.deltaTime);
				if(currentSpeed < currentMaxSpeed)
				{
					currentSpeed = currentMaxSpeed;
					
					// Reset acceleration
					acceleration = NormalAcceleration;
					
					// Reset max speed
					currentMaxSpeed = NormalMaxSpeed;
				}
			}
			else
			{
				// Below the cap, speed rises and is clamped at the cap, where it stays until a
				// handler changes the cap.
				currentSpeed += (acceleration * Time.deltaTime);
				if(currentSpeed > currentMaxSpeed)
				{
					currentSpeed = currentMaxSpeed;
				}
			}
			
			// 0 at MinSpeed and 1 at NormalMaxSpeed; at 25 it is (25 - 15) / 20 = 0.5, and boosts
			// push it above 1.
			SpeedRatio = (currentSpeed - MinSpeed) / (NormalMaxSpeed - MinSpeed);
			
			float speedScale = 1f;
			if(isInBaseJump || isInMiningCart)
				speedScale = 1.5f;
			
			Vector3 worldPosition = worldTransform.position;
			// The world slides toward -z under the stationary adventurer; at speed 30 with a 0.02
			// s step, dz = 0.6, or 0.9 in a base jump or cart.
			float dz = speedScale * currentSpeed * Time.deltaTime;
			distanceTravelled += dz;
			worldPosition.z -= dz;
			worldTransform.position = worldPosition;
			
			gameState.CurrentDistance = (long)distanceTravelled;
			
			Vector3 cameraLocalPosition = CameraOrigin.localPosition;
			// The camera origin follows the adventurer's sideways position, by three quarters of
			// it during a base jump.
			cameraLocalPosition.x = Adventurer.AdventurerTransform.localPosition.x;
			if(isInBaseJump)
			{
				cameraLocalPosition.x *= 0.75f;
			}
			CameraOrigin.localPosition = cameraLocalPosition;
			
	// Move the Animals
			
			// (Animals start out behind the player's projected position in the chase sequence)
			
			if(areAnimalsChasing && !isWithinSlideBox && adventurer.movementState != Adventurer.MovementState.Falling)
			{
				// The animals run in the adventurer's lane at z = -(ratio × 2): after 7.5 s the
				// ratio is 0.5 and z is -1. At 15 s they reach -2, stop chasing and are
				// deactivated.
				Vector3 animalsPosition = AnimalsTransform.localPosition;
			
				// Synchronize the animals x position with the player's projected position
				animalsPosition.x = Adventurer.AdventurerTransform.localPosition.x;
				
				// Timers are in seconds
				animalsChaseTimer += Time.deltaTime;
				
				float timeNeededForAnimalsToCatchUp = MinSpeed; // avg player speed
				
				// Percentage closer to catching the player
				float animalsChaseRatio = animalsChaseTimer / timeNeededForAnimalsToCatchUp;
				
				if(animalsChaseRatio >= 1f)
				{
					animalsChaseRatio = 1f;
					areAnimalsChasing = false;
					AnimalsTransform.gameObject.SetActiveRecursively(false);
				}
				
				animalsPosition.z = -animalsChaseRatio * AnimalsChaseDistance;
				
				AnimalsTransform.localPosition = animalsPosition;
			}

			// Check for distance markers
			if(distanceMarkerTargetIndex != -1 && distanceTravelled > MarkerDistances[distanceMarkerTargetIndex])
			{
				// Only the next threshold is checked, at most one per step; after the tenth (5000)
				// the index becomes -1 and checking stops.
				FireEventDistanceMarkerHit(MarkerDistances[distanceMarkerTargetIndex]);
				
				++distanceMarkerTargetIndex;
				if(distanceMarkerTargetIndex == MarkerDistances.Length)
				{
					// Stop checking
					distanceMarkerTargetIndex = -1;
				}
			}
			
			// Handle worldTransform floating point precision issues that occur after a while
			if(worldPosition.z < -300)
			{
				// Any axis beyond ±300 triggers the shift: each platform is moved by the full
				// world offset and the world is zeroed, which moves its children back by the same
				// offset. Nothing changes on screen while coordinates return near 0, so anything
				// placed under worldTransform must also be in platformTransforms to stay put.
				foreach(Transform childTransform in platformTransforms)
				{
					childTransform.position += worldTransform.position;
				}
				worldTransform.position = Vector3.zero;
			}
			else if(worldPosition.z > 300)
			{
				foreach(Transform childTransform in platformTransforms)
				{
					childTransform.position += worldTransform.position;
				}
				worldTransform.position = Vector3.zero;
			}
			else if(worldPosition.y < -300)
			{
				foreach(Transform childTransform in platformTransforms)
				{
					childTransform.position += worldTransform.position;
				}
				worldTransform.position = Vector3.zero;
			}
			else if(worldPosition.y > 300)
			{
				foreach(Transform childTransform in platformTransforms)
				{
					childTransform.position += worldTransform.position;
				}
				worldTransform.position = Vector3.zero;
			}			
			else if(worldPosition.x < -300)
			{
				foreach(Transform childTransform in platformTransforms)
				{
					childTransform.position += worldTransform.position;
				}
				worldTransform.position = Vector3.zero;
			}
			else if(worldPosition.x > 300)
			{
				foreach(Transform childTransform in platformTransforms)
				{
					childTransform.position += worldTransform.position;
				}
				worldTransform.position = Vector3.zero;
			}
					
			// Water scrolls every step, including during a fall.
			UpdateWater();
				
			if(isTransitioningEnvironment)
			{
				// Fog and Background
				
				fogFadeTimer += Time.deltaTime;
				// Blend fraction over FogFadeTime (2 s): after 1 s the fog is halfway between
				// fromColor and toColor, and at 1 or more the fade ends exactly at toColor.
				float percentElapsed = fogFadeTimer / FogFadeTime;

				if(percentElapsed >= 1f)
				{
					isTransitioningEnvironment = false;
					percentElapsed = 1f;
				}
				
				Color interpColor = Color.Lerp(fromColor, toColor, percentElapsed);
				RenderSettings.fogColor = interpColor;
				mainCamera.backgroundColor = interpColor;
			}
			
		// Score
			if(adventurer.movementState != Adventurer.MovementState.Falling)
			{
				// No score while falling; the enclosing check already excludes crashing and dead.
				gameState.CurrentScore += getScoreIncrease(dz);
			}
		}
		
		// The animals' hop keeps advancing even while the adventurer is crashing or dead.
		if(areAnimalsJumping)
		{
			UpdateAnimalsJump();
		}
	}
	
	private void UpdateWater()
	{
		// Water animation
		for(int i = 0; i < WaterTransforms.Length; i++)
		{
			// Water moves at currentSpeed without the 1.5 base-jump or cart factor.
			Vector3 waterPosition = WaterTransforms[i].localPosition;
			waterPosition.z -= currentSpeed * Time.deltaTime;
			// A plane passing z -80 is moved 200 forward, so one at -81 goes to 119.
			if(waterPosition.z < -80)
			{
				// Wrap
				waterPosition.z += 200f;
			}
			WaterTransforms[i].localPosition = waterPosition;
		}
	}
	
	private void UpdateAnimalsJump()
	{
		// Height fraction follows y = -4p² + 4p with p = timer / 0.5: it peaks at 1 at 0.25 s and
		// returns to 0 at 0.5 s, where the hop ends and y is held at 0.
		animalsJumpTimer += Time.deltaTime;
		float percentElapsed = animalsJumpTimer / AnimalsJumpTime;
		
		float newY = -4f * percentElapsed * percentElapsed + (4f * percentElapsed);
		if(newY <= 0f)
		{
			newY = 0f;
			areAnimalsJumping = false;
		}
		
		Vector3 animalsPosition = AnimalsTransform.position;
		animalsPosition.y = newY * AnimalsJumpHeight;
		AnimalsTransform.position = animalsPosition;
	}
		
	private void OnJump()
	{
		// The animals' hop starts 0.2 s after the adventurer's, through BeginJump.
		Invoke("BeginJump", AnimalsJumpDelay);
	}
	
	private void OnFall()
	{
		// The fall speed is kept for a revive, and speed is brought to 0 in 0.5 s: acceleration =
		// speed / 0.5, e.g. 30 / 0.5 = 60 per second.
		preDeathSpeed = currentSpeed;
		currentMaxSpeed = 0f;
		acceleration = currentSpeed / (0.5f);
		
		// The animals slide 10 units further back over 5.5 s.
		Vector3 animalsPosition = AnimalsTransform.position;
		animalsPosition.z -= 10f;
		
		TweenConfig tweenConfig = new TweenConfig()
			.position(animalsPosition)
			.setEaseType(EaseType.Linear);
		Go.to(AnimalsTransform, 5.5f, tweenConfig);
	}
	
	private void OnCrash()
	{
		// Camera-origin tweens and a pending slide-box exit are cancelled so the camera stays
		// where it is during the crash.
		Go.killAllTweensWithTarget(CameraOrigin);
		CancelInvoke("OnExitSlideBox");
	}
	
	private void OnTrip()
	{
		// A trip restarts the chase from its beginning with the animals facing forward and active.
		areAnimalsChasing = true;
		animalsChaseTimer = 0f;
		AnimalsTransform.rotation = Quaternion.identity;
		AnimalsTransform.gameObject.SetActiveRecursively(true);
	}
	
	private void OnEaten()
	{
		// The animals' animations stop and they are moved in 0.1 s to the adventurer's x at z 1.5.
		Vector3 animalsPosition = new Vector3(Adventurer.AdventurerTransform.position.x, 0f, 1.5f);
		
		AnimalsTransform.GetChild(0).GetComponent<Animation>().Stop();
		AnimalsTransform.GetChild(1).GetComponent<Animation>().Stop();
		AnimalsTransform.GetChild(2).GetComponent<Animation>().Stop();
		
		TweenConfig tweenConfig = new TweenConfig()
			.position(animalsPosition)
			.setEaseType(EaseType.Linear);
		Go.to(AnimalsTransform, 0.1f, tweenConfig);
	}
	
	private void OnPlatformBroken(PlatformPiece brokenPlatform)
	{
		// The intact model is swapped for the broken one and the explosion plays at double speed;
		// UpdateExplosion hides the explosion after 90% of the clip's length.
		brokenPlatform.UnbrokenObject.SetActiveRecursively(false);
		brokenPlatform.BrokenObject.SetActiveRecursively(true);
		
		brokenPlatform.ExplodingObject.SetActiveRecursively(true);
		
		Animation explodingAnimation = brokenPlatform.ExplodingObject.GetComponent<Animation>();
		explodingAnimation["break"].normalizedSpeed = 2;
		explodingAnimation.Play ("break");
		
		StartCoroutine(UpdateExplosion (brokenPlatform, explodingAnimation["break"].length * 0.9f));
	}
	
	private IEnumerator UpdateExplosion (PlatformPiece brokenPlatform, float hideTime)
	{
		// hideTime comes from the clip length, not from the sped-up playback time.
		yield return new WaitForSeconds(hideTime);
		
		brokenPlatform.ExplodingObject.SetActiveRecursively(false);
	}
	
	private void OnEnterSlideBox()
	{
		// Ignored once crashing or dead. Sets isWithinSlideBox, lowers the camera over 0.3 s,
		// moves the animals over 0.15 s, and schedules OnExitSlideBox 0.5 s later, which OnCrash
		// can cancel.
		if(adventurer.movementState !=  Adventurer.MovementState.Crashing && 
				adventurer.movementState != Adventurer.MovementState.Dead)
		{
			isWithinSlideBox = true;
			CameraTransform.localRotation = Quaternion.Euler(20f, 0f, 0f);
			Go.to(CameraOrigin, .3f, enterSlideBoxCameraOriginTweenConfig);
			
			Go.to(AnimalsTransform, .15f, enterSlideBoxAnimalsTweenConfig);
			
			Invoke("OnExitSlideBox", 0.5f);
		}
	}
	
	private void OnEnterTunnelBox()
	{
		// Like the slide box, but with a steeper camera pitch, the tunnel offset, the adventurer's
		// darker material and an exit 0.8 s later.
		if(adventurer.movementState != Adventurer.MovementState.Crashing && 
			adventurer.movementState != Adventurer.MovementState.Dead)
		{
			isWithinSlideBox = true;
			CameraTransform.localRotation = Quaternion.Euler(30f, 0f, 0f);
			Go.to(CameraOrigin, .24f, enterTunnelBoxCameraOriginTweenConfig);
			
			adventurer.CurrentAdventurerMesh.ZennoroRenderer.material = adventurer.darkerMaterial;
			
			Invoke("OnExitTunnelBox", .8f);
		}
	}
	
	private void OnExitSlideBox()
	{
		// Both exits clear isWithinSlideBox so the animal chase resumes, reset the camera pitch to
		// 20° and ease the origin back to zero over 0.37 s.
		isWithinSlideBox = false;
		
		CameraTransform.localRotation = Quaternion.Euler(20f, 0f, 0f);
		Go.to(CameraOrigin, .37f, exitSlideBoxCameraOriginTweenConfig);
	}

	private void OnExitTunnelBox()
	{
		isWithinSlideBox = false;
		
		CameraTransform.localRotation = Quaternion.Euler(20f, 0f, 0f);
		Go.to(CameraOrigin, .37f, exitTunnelBoxCameraOriginTweenConfig);
	}
	
	private void OnEnterTurnTrigger(PlatformPiece platform)
	{
		// Turn triggers without a piece are ignored. For an intersection with the treasure map and
		// no boost, the side comes from isTreasureSpawningOnLeft, as set by the most recent
		// FillConnections that placed a treasure branch.
		if(platform == null)
			return;
		
		// Animate fire on treasure
		if(platform.PieceType == PlatformPiece.PlatformType.Intersection &&
				!isBoostEnabled && gameState.IsGearEquipped(StoreItem.Gear.TreasureMap))
		{
			if(isTreasureSpawningOnLeft)
			{
				FireEventEnterLeftTreasure();
			}
			else
			{
				FireEventEnterRightTreasure();
			}
		}
	}
	
	private void OnEnterInclineStart()
	{
		// Runs only for the first incline after game start or after each gully entry: leaves the
		// mining cart, ends the chase, drops the water to -100 and rebuilds ahead before clearing
		// isFirstIncline.
		if(isFirstIncline)
		{
			isInMiningCart = false;
			
			areAnimalsChasing = false;
			AnimalsTransform.position = new Vector3(0f, 0f, -10f);
			
			for(int i = 0; i < WaterTransforms.Length; i++)
			{
				Vector3 position = WaterTransforms[i].position;
				position.y = -100f;
				WaterTransforms[i].position = position;
			}
			
			// Gully is manipulated to work in the incline scenario so clean it up
			GeneratePlatformsAtEnvironmentChange();

			isFirstIncline = false;
		}
	}
	
	private void OnExitInclineStart(Transform pivotTransform)
	{
		// Re-bases the world on the pivot so the tilt turns around it, then tilts Origin by
		// InclineAngle (-38.72°) about world x; the camera origin starts at -40 and eases to -20
		// in 0.25 s.
		worldTransform.position -= pivotTransform.position;
		
		Origin.Rotate(InclineAngle, 0f, 0f, Space.World);
		
		CameraOrigin.rotation = Quaternion.Euler(-40f, 0f, 0f);
		Go.to(CameraOrigin, 0.25f, enterInclineCameraTweenConfig);
	}
	
	private void OnEnterInclineEnd(Transform pivotTransform)
	{
		// Undoes the incline: re-bases on the pivot, tilts Origin back by +38.72° and eases the
		// camera from 20° back to 0.
		worldTransform.position -= pivotTransform.position;
		
		Origin.Rotate(-InclineAngle, 0f, 0f, Space.World);
		
		CameraOrigin.rotation = Quaternion.Euler(20f, 0f, 0f);
		Go.to(CameraOrigin, 0.25f, exitInclineCameraTweenConfig);
	}
	
	private void OnEnterBaseJumpStart()
	{
		// Stops the chase, drops the water out of sight and rebuilds ahead, as for an incline.
		areAnimalsChasing = false;
		AnimalsTransform.position = new Vector3(0f, 0f, -10f);
		
		for(int i = 0; i < WaterTransforms.Length; i++)
		{
			Vector3 position = WaterTransforms[i].position;
			position.y = -100f;
			WaterTransforms[i].position = position;
		}
		
		// Any transform manipulating platform needs to be cleaned up
		GeneratePlatformsAtEnvironmentChange();
	}
	
	private void OnExitBaseJumpStart(Transform pivotTransform)
	{
		// From here FixedUpdate moves the world 1.5 times faster and follows only 0.75 of the
		// adventurer's x. Origin turns -90° about world x around the pivot, and the camera eases
		// from -60° to -20°.
		isInBaseJump = true;
		
		worldTransform.position -= pivotTransform.position;
		
		Origin.Rotate(-90f, 0f, 0f, Space.World);
		
		CameraOrigin.rotation = Quaternion.Euler(-60f, 0f, 0f);
		Go.to(CameraOrigin, 0.25f, enterBaseJumpCameraMoveTweenConfig);
	}
	
	private void OnEnterBaseJumpEnd(Transform pivotTransform)
	{
		// The chain runs four 0.25 s tweens: at 0.75 s the world is re-based, turned back 90°,
		// rebuilt ahead and its water restored; at 1 s the base jump ends, the new environment is
		// displayed with a fog blend and parachuting ends.
		enterBaseJumpEndCameraRotateTweenConfig.onComplete(delegate(AbstractTween thisTween)
		{
			worldTransform.position -= pivotTransform.position;
			
			Origin.Rotate(90f, 0f, 0f, Space.World);
			
			// Any transform manipulating platform needs to be cleaned up
			GeneratePlatformsAtEnvironmentChange();
			
			for(int i = 0; i < WaterTransforms.Length; i++)
			{
				Vector3 position = WaterTransforms[i].position;
				// Water returns to -3 in Swamp or to the normal floor level otherwise.
				if(environmentBeingGenerated == Environment.Swamp)
				{
					position.y = -3f;
				}
				else
				{
					position.y = initialFloorHeight;
				}
				WaterTransforms[i].position = position;
			}
		});
		
		exitBaseJumpCameraMoveTweenConfig.onComplete(delegate(AbstractTween thisTween)
		{
			isInBaseJump = false;
			
			isTransitioningEnvironment = true;
			environmentBeingDisplayed = environmentBeingGenerated;
			
			adventurer.EndParachuting();
		});
		
		Tween enterBaseJumpCameraMoveIn = new Tween(CameraOrigin, 0.25f, enterBaseJumpEndCameraMoveInTweenConfig);
		Tween enterBaseJumpCameraMoveOut = new Tween(CameraOrigin, 0.25f, enterBaseJumpEndCameraMoveOutTweenConfig);
		Tween enterBaseJumpCameraRotate = new Tween(CameraOrigin, 0.25f, enterBaseJumpEndCameraRotateTweenConfig);
		Tween exitBaseJumpCameraMove = new Tween(CameraOrigin, 0.25f, exitBaseJumpCameraMoveTweenConfig);
		
		TweenChain tweenChain = new TweenChain();
		tweenChain
			.append(enterBaseJumpCameraMoveIn)
			.append(enterBaseJumpCameraMoveOut)	
			.append(enterBaseJumpCameraRotate)
			.append(exitBaseJumpCameraMove);
		
		tweenChain.play();
	}
	
	private void OnExitBaseJumpEnd(Transform pivotTransform)
	{
	}
	
	private void OnEnterLoadingGap()
	{
		// A loading gap only rebuilds the chain ahead.
		GeneratePlatformsAtEnvironmentChange();
	}
	
	private void OnEnterGully()
	{
		// Runs once per environment, because hasEnteredGully is cleared only at game start and
		// when FillConnections starts a new environment.
		if(hasEnteredGully)
			return;
		
		hasEnteredGully = true;
		
		// Re-arms the first-incline handling and track hiding for this gully, rebuilds ahead and
		// drops the water to -18.
		isFirstIncline = true;
		hasGeneratedFirstIncline = false;
		GeneratePlatformsAtEnvironmentChange();
		
		for(int i = 0; i < WaterTransforms.Length; i++)
		{
			Vector3 position = WaterTransforms[i].position;
			position.y = -18f;
			WaterTransforms[i].position = position;
		}
		
		// The mining cart is used only in Forest gullies, with the cart gear and no paraglider; it
		// makes the world move 1.5 times faster until the first incline.
		if(environmentBeingGenerated == Environment.Forest &&
				!isParagliderActive && gameState.IsGearEquipped(StoreItem.Gear.MiningCart))
		{
			isInMiningCart = true;
		}
	}
	
	private void OnExitGully()
	{
		// Leaving a gully displays the generated environment, starts the fog blend and counts one
		// completed environment.
		isTransitioningEnvironment = true;
		environmentBeingDisplayed = environmentBeingGenerated;
		
		completedEnvironmentCount++;
		
		GeneratePlatformsAtEnvironmentChange();
		
		for(int i = 0; i < WaterTransforms.Length; i++)
		{
			Vector3 position = WaterTransforms[i].position;
			if(environmentBeingGenerated == Environment.Swamp)
			{
				position.y = -3f;
			}
			else
			{
				position.y = initialFloorHeight;
			}
			
			WaterTransforms[i].position = position;
		}
		
		// A threshold of 0.2 gives the voice line a 20% chance.
		float percentChance = UnityEngine.Random.Range(0f, 1f);
		if(percentChance < 0.2f)
		{
			AudioMgr.Instance.PlayVO(VoBearEscape);
		}
	}
	
	private void OnCollected(GameObject collectibleGameObject)
	{
		// The adventurer's screen position is converted into GUI-camera world space at z 1 as the
		// coin's starting point. The coin goes back to the spawner before it flies, and sits on
		// the Movement layer for the 0.5 s flight.
		Transform collectibleTransform = collectibleGameObject.transform;
		Vector3 screenPos = mainCamera.WorldToScreenPoint(Adventurer.AdventurerTransform.position);
		Vector3 guiPosition = GUICamera.ScreenToWorldPoint(screenPos);
		guiPosition.z = 1;
		
		collectibleSpawner.Recycle(collectibleGameObject);
		collectibleTransform.position = guiPosition;
		
		coinsMovingToMeter.Add(collectibleGameObject);
		collectibleTransform.GetChild(0).gameObject.layer = (int)GameLayer.Movement;
		
		Go.to(collectibleTransform, 0.5f, coinToMeterTweenConfig);
	}
	
	private void OnPowerUpCollected(PowerUp.Type type)
	{
		// Collecting a golden grub recycles every other golden grub in the world and stops more
		// from being placed.
		if(type == PowerUp.Type.GoldenGrub)
		{
			wasGoldenGrubCollected = true;
			foreach(Transform platformPieceTransform in platformTransforms)
			{
				PlatformPiece platformPiece = platformPieceTransform.GetComponent<PlatformPiece>();
				if(platformPiece.AttachedPowerUp != null &&
						platformPiece.AttachedPowerUp.PowerUpType == PowerUp.Type.GoldenGrub)
				{
					platformPiece.AttachedPowerUp.Recycle();
				}
			}
		}
	}
	
	private void OnCoinCollectionComplete(object parameters)
	{
		// Same parking as the coin tween's onComplete: a far point (d, d, -d) with d from 1000 to
		// 2000, layer restored and the coin dropped from the in-flight list.
		GameObject collectibleObject = (GameObject)parameters;
		Transform collectibleTransform = collectibleObject.transform;
		float distance = UnityEngine.Random.Range(1000f, 2000f);
		collectibleTransform.position = new Vector3(distance, distance, -distance);
		collectibleTransform.GetChild(0).gameObject.layer = (int)GameLayer.Collectible;
		coinsMovingToMeter.Remove(collectibleObject);
	}
	
	/// <summary>
	/// Parks every coin still flying to the meter, as its tween callback would, then empties the
	/// list; StartNewGame calls this after stopping all tweens.
	/// </summary>
	private void RemoveAllCoinsMovingToMeter()
	{
		foreach(GameObject coinGameObject in coinsMovingToMeter)
		{
			Transform collectibleTransform = coinGameObject.transform;
			float distance =  UnityEngine.Random.Range(1000f, 2000f);
			collectibleTransform.position = new Vector3(distance, distance, -distance);
			collectibleTransform.GetChild(0).gameObject.layer = (int)GameLayer.Collectible;
		}
		
		coinsMovingToMeter.Clear();
	}
	
	private void OnBoostEnabled(bool isParaglider)
	{
		// acceleration is the gap to the new cap, so the cap is reached in one second: from 25 to
		// 60 the rate is 35 per second.
		isBoostEnabled = true;
		isParagliderActive = isParaglider;
		preBoostSpeed = currentSpeed;
		currentMaxSpeed = isParaglider ? ParagliderMaxSpeed : BoostMaxSpeed;
		acceleration = currentMaxSpeed - currentSpeed;
		
		// ensure no chaser is around
		areAnimalsChasing = false;
		AnimalsTransform.position = new Vector3(0f, 0f, -10f);
		AnimalsTransform.gameObject.SetActiveRecursively(false);
		
		// Bridges are shown only when not paragliding; placed power-ups other than golden grubs
		// are recycled either way.
		ShowBridges(isParagliderActive);
		
		// boost - start camera forward
		if(isParaglider)
		{
			// Paragliding moves the camera 2 up and 4 back from its starting local position;
			// OnBoostFading restores it.
			Vector3 cameraLocalPosition = initialCameraLocalPosition;
			cameraLocalPosition.y += 2f;
			cameraLocalPosition.z -= 4f;
			CameraTransform.localPosition = cameraLocalPosition;
		}
	}
	
	public void ShowBridges(bool isParagliderActive)
	{
		// The parameter shadows the field. When it is false, every bridge is activated and held
		// intact by ShowBridge; non-grub power-ups are recycled in both cases.
		foreach(Transform platformPieceTransform in platformTransforms)
		{
			PlatformPiece platformPiece = platformPieceTransform.GetComponent<PlatformPiece>();
			if(!isParagliderActive && platformPiece.BridgeGameObject != null)
			{
				platformPiece.BridgeGameObject.SetActiveRecursively(true);
				ShowBridge(platformPiece);
			}
			
			if(platformPiece.AttachedPowerUp != null &&
					platformPiece.AttachedPowerUp.PowerUpType != PowerUp.Type.GoldenGrub)
			{
				platformPiece.AttachedPowerUp.Recycle();
			}
		}
	}



	private void OnBoostFading()
	{
		isBoostFading = true;
		// Sets the cap the speed eases down to: 23.5 when paragliding (bridges shown again), 35 in
		// the Rib state, else the speed before boosting. acceleration is half the gap, so the drop
		// takes 2 s, e.g. from 60 to 30 at 15 per second.
		if(isParagliderActive)
		{
			currentMaxSpeed = 23.5f;
			foreach(Transform platformPieceTransform in platformTransforms)
			{
				PlatformPiece platformPiece = platformPieceTransform.GetComponent<PlatformPiece>();
				if(platformPiece.BridgeGameObject != null)
				{
					platformPiece.BridgeGameObject.SetActiveRecursively(true);
					ShowBridge(platformPiece);
				}
			}
		}
		else if(adventurer.movementState == Adventurer.MovementState.Rib)
		{
			currentMaxSpeed = NormalMaxSpeed;
		}
		else
		{
			currentMaxSpeed = preBoostSpeed;
		}
		acceleration = (currentSpeed - currentMaxSpeed) * 0.5f;
		
		// boost - no more camera forward
		CameraTransform.localPosition = initialCameraLocalPosition;
	}
	
	private void OnBoostDisabled()
	{
		// When the boost ends, each bridge, except toboggan bridges while the toboggan gear is
		// equipped, plays its break animation at double speed with collider 0 enabled again and a
		// break sound.
		isBoostEnabled = false;
		isBoostFading = false;
		
		foreach(Transform platformPieceTransform in platformTransforms)
		{
			PlatformPiece platformPiece = platformPieceTransform.GetComponent<PlatformPiece>();
			
			if(platformPiece.BridgeGameObject != null)
			{
				if(platformPiece.HasTobboganBridge &&
						gameState.IsGearEquipped(StoreItem.Gear.Toboggan))
				{
					continue;
				}
				platformPiece.BoxColliders[0].enabled = true;
				Animation animation = platformPiece.BridgeAnimation;
				animation["break"].time = 0f;
				animation["break"].speed = 2f;
				animation.Play("break");
				AudioMgr.Instance.PlayAtVolume(SfxBridgeBreak, 1.0f);
			}
		}
		
		isParagliderActive = false;
	}
	
	private void BeginJump()
	{
		// Starts the hop that UpdateAnimalsJump advances in FixedUpdate.
		areAnimalsJumping = true;
		animalsJumpTimer = 0f;
	}

	// We don't care which direction the user wants to go, only the direction of where they should go, with autorun
	private void TurnWorld(InputManager.SwipeDirection direction, bool isGully)
	{
		// Called on a turn event and from OrientWorldToNextSafePiece. With autorun a random exit
		// is drawn (0 next, 1 left, 2 right) until a non-null one comes up, except that a treasure
		// intersection forces the treasure side. Without autorun the swipe picks left or right; a
		// missing piece means a crash in a gully or a fall elsewhere.
		PlatformPiece nextPiece = null;
		
		int rotationIndex = 0;

		if(adventurer.IsAutorunEnabled)
		{
			// If, for some reason the player ends up on a platform where one of the connections in null, stay in a 
			// while loop until we get a non-null platform
			do
			{
				int randomTreasureValue = RandomRange(0, 3);
				
				if(currentJointPiece.PieceType == PlatformPiece.PlatformType.Intersection &&
						!isBoostEnabled && gameState.IsGearEquipped(StoreItem.Gear.TreasureMap))
				{
					randomTreasureValue = isTreasureSpawningOnLeft ? 1 : 2;
				}
								
				switch(randomTreasureValue)
				{
				case 0:
					nextPiece = currentJointPiece.NextPiece;
					break;
				case 1:
					nextPiece = currentJointPiece.LeftPiece;
					rotationIndex = 1;
					break;
				case 2:
					nextPiece = currentJointPiece.RightPiece;
					rotationIndex = 3;
					break;
				}
			}
			while(nextPiece == null);
		}
		else
		{
			if(direction == InputManager.SwipeDirection.Left)
			{
				nextPiece = currentJointPiece.LeftPiece;
				rotationIndex = 1;
			}
			else if(direction == InputManager.SwipeDirection.Right)
			{
				nextPiece = currentJointPiece.RightPiece;
				rotationIndex = 3;
			}
		}
		
		if(nextPiece == null)
		{
			if(isGully)
				adventurer.BeginCrash();
			else
				adventurer.BeginFall();
			
			return;
		}
		
		// Pieces behind the joint go first; at an intersection the branch not taken is also
		// destroyed, which is the right branch unless right was chosen.
		DestroyPlatformsBeforePiece(currentJointPiece);
		
		if(currentJointPiece.PieceType == PlatformPiece.PlatformType.Intersection)
		{
			PlatformPiece destroyFromThisPiece = currentJointPiece.RightPiece;
			if(nextPiece == currentJointPiece.RightPiece)
			{
				destroyFromThisPiece = currentJointPiece.LeftPiece;
			}
			
			DestroyPlatformsStartingFromPiece(destroyFromThisPiece);
		}
		
		if(rotationIndex > 0)
		{
			// For a turn the world is re-based on the joint and Origin turned by 90° or 270°;
			// CameraOrigin is set to the same angle and eased back to zero, so the view swings
			// round.
			worldTransform.position -= currentJointPiece.transform.position;
			Origin.rotation = Quaternion.Euler(0f, Origin.eulerAngles.y + RotationAmounts[rotationIndex], 0f);
			
			float cameraTurnAngle = RotationAmounts[rotationIndex];
			
			Vector3 cameraRotation = new Vector3(0f, cameraTurnAngle, 0f);
			CameraOrigin.rotation = Quaternion.Euler(cameraRotation);
			
			// Turn tween time grows as speed falls: at 35, ratio (35 - 15) / 60 = 0.33, delay (0.2
			// + 0.67 × 0.2) × 1.4 ≈ 0.47 s, and the animals take 95% of that.
			float currentSpeedRatio = (currentSpeed - MinSpeed) / BoostMaxSpeed;
			float currentSpeedInverse = 1f - currentSpeedRatio;
			float turningDelay = AnimalsJumpDelay + (currentSpeedInverse * AnimalsJumpDelay); 
			
			turningDelay *= 1.4f;
			
			Go.to(CameraOrigin, turningDelay, turnWorldCameraTweenConfig);
			
			AnimalsTransform.rotation = Quaternion.Euler(0f, RotationAmounts[rotationIndex], 0f);
			Go.to(AnimalsTransform, 0.95f * turningDelay, turnWorldAnimalsTweenConfig);
		}
		
		// The new joint is the end of the chosen branch; the run length is redrawn and then
		// replaced by the tutorial's fixed lengths while the tutorial is on.
		currentJointPiece = GetEndPiece(nextPiece);
		UpdateStraightConnectionsForSection();
		
		if(gameState.IsTutorialActive)
		{
			switch(tutorialIndex)
			{
			case 0:
				straightConnectionsForSection = 6;
				break;
			
			case 1:
				straightConnectionsForSection = 24;
				break;
			
			case 2:
				straightConnectionsForSection = 24;
				break;
			
			case 3:
				straightConnectionsForSection = 30;
				break;
			}
		}

		// Treasure state is cleared before each fill; FillConnections sets it again if it builds a
		// treasure branch.
		isSpawningTreasure = false;
		FillConnections(currentJointPiece, straightConnectionsForSection);
		FillDistanceMarkers();
		FillGoldenGrubs();
	}
	
	/// <summary>
	/// Used on environment transitions: drops everything behind the joint, moves the joint to the
	/// chain's end after its next piece, and fills, marks and places grubs from there with a fresh
	/// run length. GetEndPiece stops at transition-tagged pieces, so rebuilding starts at them.
	/// </summary>
	public void GeneratePlatformsAtEnvironmentChange()
	{
		// Any transform manipulating platform needs to be cleaned up
		DestroyPlatformsBeforePiece(currentJointPiece);
		
		// Destroy only located after current platform
		// Connect next from current platform
		currentJointPiece = GetEndPiece(currentJointPiece.NextPiece);
		
		UpdateStraightConnectionsForSection();
		
		isSpawningTreasure = false;
		FillConnections(currentJointPiece, straightConnectionsForSection);
		
		FillDistanceMarkers();
		FillGoldenGrubs();
	}
	
	private void UpdateStraightConnectionsForSection()
	{
		// The upper bound is exclusive: 6 and 11 give runs of 6 to 10 straights.
		straightConnectionsForSection = RandomRange(minStraightConnections, maxStraightConnections);
	}
	
	private void DestroyPlatform(GameObject platformGameObject)
	{
		// Returns everything attached to a piece before the piece itself: coins to the spawner,
		// power-ups recycled, scenery to its caches and markers destroyed. A golden grub leaving
		// uncollected allows another 0.15 of the normal distance ahead, e.g. 0.15 × 3000 = 450
		// units on at level 5 of 10.
		PlatformPiece platformPiece = platformGameObject.GetComponent<PlatformPiece>();
		
		Collectible[] collectibles = platformGameObject.GetComponentsInChildren<Collectible>();
		foreach (Collectible collectible in collectibles) {
			collectibleSpawner.Recycle(collectible.gameObject);
		}
		
		if(platformPiece.AttachedPowerUp != null)
		{
			if(platformPiece.AttachedPowerUp.PowerUpType == PowerUp.Type.GoldenGrub)
			{
				wasGoldenGrubSpawned = false;
				
				float levelPercentage = gameState.CurrentLevel / (float)GameState.MaxLevel;
				goldenGrubDistance = distanceTravelled + (0.15f * (MinGrubSpawnDistance + (levelPercentage * (4000))));
			}
			platformPiece.AttachedPowerUp.Recycle();
		}
		

		if(platformPiece.CachedItems != null)
		{
			foreach(CachedItem item in platformPiece.CachedItems)
			{
				item.ItemTransform.parent = item.ParentCache.CacheTransform;
				item.ParentCache.Recycle(item.gameObject);
			}
			platformPiece.CachedItems.Clear();
		}

		if(platformPiece.DistanceMarkers != null)
		{
			foreach(GameObject markerGameObject in platformPiece.DistanceMarkers)
			{
				Destroy(markerGameObject);
			}
			platformPiece.DistanceMarkers.Clear();
		}
		
		// Pooled pieces get their colliders enabled, links cleared and are reparented under their
		// cache before recycling; pieces with no cache are destroyed.
		if(platformPiece.ParentCache != null)
		{
			foreach(BoxCollider collider in platformPiece.BoxColliders)
			{
				collider.enabled = true;
			}
			
			// Reset the connections of the platform (otherwise destroyed platforms will be connected to newly generated platforms)
			platformPiece.PreviousPiece = null;
			platformPiece.NextPiece = null;
			platformPiece.LeftPiece = null;
			platformPiece.RightPiece = null;
			
			platformPiece.PlatformTransform.parent = platformPiece.ParentCache.CacheTransform;
			
			platformPiece.ParentCache.Recycle(platformGameObject);
		}
		else
		{
			// Give destroyed non-cached platforms to the GarbageCollector
			Destroy(platformGameObject);
		}
	}
	
	private void DestroyPlatformsBeforePiece(PlatformPiece platformPiece)
	{
		// Each previous link is read before DestroyPlatform clears it, and each piece is taken out
		// of platformTransforms so re-basing no longer moves it.
		PlatformPiece childPiece = platformPiece.PreviousPiece;
		platformPiece.PreviousPiece = null; // necessary to stop the destruction
		while(childPiece != null)
		{
			PlatformPiece pieceToBeDestroyed = childPiece;
			childPiece = pieceToBeDestroyed.PreviousPiece;
			
			platformTransforms.Remove(pieceToBeDestroyed.PlatformTransform);
			
			DestroyPlatform(pieceToBeDestroyed.gameObject);
		}
	}
	
	private void DestroyPlatformsStartingFromPiece(PlatformPiece platformPiece)
	{
		// Walks forward through NextPiece links from the given piece, which is included; a null
		// start destroys nothing.
		PlatformPiece childPiece = platformPiece;
		while(childPiece != null)
		{
			PlatformPiece pieceToBeDestroyed = childPiece;
			childPiece = pieceToBeDestroyed.NextPiece;
			
			platformTransforms.Remove(pieceToBeDestroyed.PlatformTransform);
			
			DestroyPlatform(pieceToBeDestroyed.gameObject);
		}
	}
	
	/// <summary>
	/// Recursively builds a piece on each exit of basePlatformPiece except connection 0, its entry.
	/// straightCount is how many straights remain in the run: each straight recurses with one less,
	/// and at 0 the run ends in a turn or stage-change piece that does not recurse. A call with 3
	/// therefore builds three straights, then a turn whose branches later calls fill.
	/// </summary>
	private void FillConnections(PlatformPiece basePlatformPiece, int straightCount)
	{
		Transform basePlatformTransform = basePlatformPiece.transform;
		int childConnectionCount = basePlatformPiece.ConnectionTransforms.Length;
		int treasureTypeIndex = -1;
		
		int temporaryStraightConnections = straightConnectionsForSection;

		// With the treasure map, an intersection (three connections) marks exit 1 (left) or 2
		// (right) at random as the treasure branch; Random.Range excludes its upper bound of 3.
		if(childConnectionCount == 3 && gameState.IsGearEquipped(StoreItem.Gear.TreasureMap))
		{
			treasureTypeIndex = Random.Range(1, 3);
		}
		
		// Generate a platform for each possible connection
		for(int i = 1; i < childConnectionCount; i++)
		{		
			// The treasure exit gets 15 straights and the treasure flag; the other exit gets the
			// saved run length with the flag cleared.
			if(i == treasureTypeIndex)
			{
				isSpawningTreasure  = true;
				isTreasureSpawningOnLeft = i == 1 ? true : false;
				straightConnectionsForSection = 15;
				straightCount = straightConnectionsForSection;
			}
			else if(treasureTypeIndex != -1)
			{
				isSpawningTreasure  = false;
				straightConnectionsForSection = temporaryStraightConnections;
				straightCount = straightConnectionsForSection;
			}
			
			PrefabCache platformPrefabCache = null;
			int platformRotationIndex = 0;
			
			int platformTypeIndex = 0;
			
			bool didJustFinishSection = false;
			
			// End of a straight run: decide between the next tutorial step, a stage change and a
			// plain turn.
			if(straightCount == 0)
			{
				if(gameState.IsTutorialActive)
				{
					tutorialSectionsCountdown--;
					if(tutorialSectionsCountdown == 0)
					{
						// Each tutorial step sets fewer remaining sections, spaces obstacles, and
						// schedules its next prompt. The delay at step 2 is 15 s. Step 4 turns the
						// tutorial off with index -1.
						tutorialIndex++;
						
						if(tutorialIndex == 1)
						{
							tutorialSectionsCountdown = 1;
							
							obstacleCountdown = 10;
							
							Invoke("ShowTutorial", 7.5f);
						}
						else if(tutorialIndex == 2)
						{
							tutorialSectionsCountdown = 1;
							
							obstacleCountdown = 10;
							
							Invoke("ShowTutorial", 15f);
						}
						else if(tutorialIndex == 3)
						{
							tutorialSectionsCountdown = 1;
							
							obstacleCountdown = 12;
							
							collectibleCountdown = 10;
							
							Invoke("ShowTutorial", 20f);
						}
						else if(tutorialIndex == 4)
						{
							tutorialIndex = -1;
							
							obstacleCountdown = 10;
							
							Invoke("ShowTutorial", 19f);
						}
					}
				}
				else if(currentJointPiece.PieceType != PlatformPiece.PlatformType.Intersection)
				{
					// Runs are not counted toward the stage while the current joint is an
					// intersection.
					--sectionsCountdown;
				}
				
				// Stage change: the next stage is the following enum member, adjusted below.
				if(sectionsCountdown == 0)
				{
					previousStageBeingGenerated = stageBeingGenerated;
					
					// End the current area
					stageBeingGenerated = stageBeingGenerated + 1;
					// didJustFinishSection stops FillCollectibles on the stage-change piece.
					didJustFinishSection = true;
					
					if(IsDebuggingBaseJump && 
							stageBeingGenerated == Stage.Gully)
					{
						stageBeingGenerated = Stage.Basejumping;
					}
					
					bool isGeneratingBaseJumpAfterGully = false;
					bool isBackgroundLoadingFinished = BackgroundLoader.IsLoadingComplete;
					// A gully cannot start before the background scene has loaded, so the run
					// stays in Platforms and ForestLoadingGapCache is used below.
					if(stageBeingGenerated == Stage.Gully && !isBackgroundLoadingFinished)
					{
						stageBeingGenerated = Stage.Platforms;
					}
					// River is stepped over to Inclines. Basejumping is stepped over in Swamp or
					// while paragliding, which reaches StageCount, starts a new environment and
					// enters it through a gully exit piece.
					if(stageBeingGenerated == Stage.River)
					{
						stageBeingGenerated = stageBeingGenerated + 1;
					}
					else if(stageBeingGenerated == Stage.Basejumping)
					{
						if(environmentBeingGenerated == Environment.Swamp ||
								adventurer.movementState == Adventurer.MovementState.Paragliding)
						{
							isGeneratingBaseJumpAfterGully = true;
							stageBeingGenerated = stageBeingGenerated + 1;
						}
					}
					
					Environment platformEnvironment = Environment.Forest;
					// New environment: the fog blend's start colour is the old environment's, and
					// the old environment is kept in platformEnvironment to pick the gully exit
					// piece.
					if(stageBeingGenerated >= Stage.StageCount)
					{
						stageBeingGenerated = Stage.Platforms;
						
						// Start a new environment
						fogFadeTimer = 0f;
						fromColor = EnvironmentColors[(int)environmentBeingGenerated];
						platformEnvironment = environmentBeingGenerated;
						hasEnteredGully = false;
						
						do
						{
							// Draws until an unvisited environment comes up. If Forest is drawn
							// when all are visited, every flag is cleared and the loop ends on
							// Forest. Example: all set, Sahara drawn, so redraw; Forest drawn,
							// flags reset, Forest chosen.
							environmentBeingGenerated = (Environment)RandomRange(0, EnvironmentCount);
							
							if(environmentBeingGenerated == Environment.Forest)
							{
								// Shuffle it back in
								bool areAllVisited = true;
								for(int environmentIndex = 0; environmentIndex < EnvironmentCount; environmentIndex++)
								{
									if(!wasEnvironmentVisited[environmentIndex])
									{
										areAllVisited = false;
									}
								}
								
								if(areAllVisited)
								{
									for(int environmentIndex = 0; environmentIndex < EnvironmentCount; environmentIndex++)
									{
										wasEnvironmentVisited[environmentIndex] = false;
									}
								}
							}
						}
						while(wasEnvironmentVisited[(int)environmentBeingGenerated]);
					
						// The chosen environment is marked and its floor texture applied at once;
						// the fog colour follows later, when the displayed environment changes.
						wasEnvironmentVisited[(int)environmentBeingGenerated] = true;
						
						toColor = EnvironmentColors[(int)environmentBeingGenerated];
						
						FloorMaterial.SetTexture("_MainTex", FloorTextures[(int)environmentBeingGenerated]);
					}
					
					// The first obstacle slot of the new stage comes after 2 straights.
					obstacleCountdown = 2;
					
					// -1 means the stage-change piece comes from a cache chosen in this switch,
					// except a normal return to Platforms, which sets 0 and starts with a
					// straight.
					platformTypeIndex = -1;
					switch(stageBeingGenerated)
					{
					case Stage.Platforms:
						if(!isBackgroundLoadingFinished)
						{
							platformPrefabCache = ForestLoadingGapCache;
						}
						else if(isGeneratingBaseJumpAfterGully || 
								platformEnvironment == Environment.Swamp ||
								isParagliderActive)
						{
							platformPrefabCache = GullyExitCaches[(int)platformEnvironment];
						}
						else
						{
							// Start a new platform section anyway
							platformTypeIndex = 0;
						}
						break;
					case Stage.Gully:
						platformPrefabCache = StageChangeCaches[(int)environmentBeingGenerated];
						break;
					case Stage.River:
						platformPrefabCache = GullyStraightCaches[(int)environmentBeingGenerated];
						break;
					case Stage.Inclines:
						platformPrefabCache = GullyStraightCaches[(int)environmentBeingGenerated];
						break;
					case Stage.Basejumping:
						platformPrefabCache = GullyStraightCaches[(int)environmentBeingGenerated];
						break;
					}
					
					// Section type sets how many runs the stage lasts and how long each run is.
					// Type 3 applies to a River stage: one run of 14 to 18 straights, or 70 to 94
					// with the Rib gear.
					int sectionType = 2; // long intersection section
					if(distanceTravelled < 3000)
					{
						sectionType = 1; // medium intersection section
					}
					
					if(stageBeingGenerated == Stage.River)
					{
						sectionType = 3; // short intersection section
					}
					else if(stageBeingGenerated == Stage.Inclines)
					{
						sectionType = 0; // long non-intersection section
					}
					else if(stageBeingGenerated == Stage.Basejumping)
					{
						sectionType = 0; // long non-intersection section
					}
					else if(isBoostEnabled)
					{
						sectionType = 1; // medium intersection section
					}
					else if(RandomRange(0, 2) == 0)
					{
						// Slight chance to interleave sections
						if(stageBeingGenerated == Stage.Platforms)
						{
							// Long or Medium
							sectionType = RandomRange(0, 2);
						}
						else if(stageBeingGenerated == Stage.Gully)
						{
							// Medium or Short
							sectionType = RandomRange(1, 3);
						}
					}
					
					// Before this switch: under 3000 distance the default is type 1, Inclines and
					// Basejumping use 0, a boost forces 1, and otherwise, half the time, Platforms
					// picks 0 or 1 and Gully 1 or 2. Type 0: 1 or 2 runs (1 in base jumps) of 10
					// to 13; type 1: 3 or 4 runs of 6 to 10; type 2: 5 runs of 3.
					switch(sectionType)
					{
					case 0:
						sectionsCountdown = RandomRange(1, minSectionsCountdown);
						if(stageBeingGenerated == Stage.Basejumping)
						{
							sectionsCountdown =  1;
						}
						minStraightConnections = 10;
						maxStraightConnections = 14;
						break;
					case 1:
						sectionsCountdown = RandomRange(minSectionsCountdown, maxSectionsCountdown);
						minStraightConnections = 6;
						maxStraightConnections = 11;
						break;
					case 2:
						sectionsCountdown = maxSectionsCountdown;
						minStraightConnections = 3;
						maxStraightConnections = 4;
						break;
					case 3:
						sectionsCountdown = 1;
						minStraightConnections = 14;
						maxStraightConnections = 19;
						
						if(GameState.Instance.IsGearEquipped(StoreItem.Gear.Rib))
						{
							minStraightConnections *= 5;
							maxStraightConnections *= 5;
						}
						break;
					}
				}
				else if(gameState.IsTutorialActive)
				{
					// Outside a stage change the run ends in a turn: in the tutorial two right
					// corners then left ones, otherwise a random intersection (1), right corner
					// (2) or left corner (3).
					if(tutorialTurnIndex < 2)
					{
						platformTypeIndex = 2;
					}
					else
					{
						platformTypeIndex = 3;
					}
					
					tutorialTurnIndex++;
				}
				else
				{
					platformTypeIndex = RandomRange(1, 4);
				}
			}
			
			// Straights and turns come from GetPlatformPrefabCache; a straight built on a turn is
			// rotated to face along that turn's exit.
			if(platformTypeIndex != -1)
			{
				platformPrefabCache = GetPlatformPrefabCache(platformTypeIndex, basePlatformPiece, straightCount);
				if(platformTypeIndex == 0)
				{
					platformRotationIndex = GetRotationIndexForStraightPiece(i, basePlatformPiece);
				}
			}
			
			// Spawn
			GameObject childPlatformGameObject = platformPrefabCache.Spawn();
			// The piece records its pool so DestroyPlatform can return it.
			PlatformPiece childPlatformPiece = childPlatformGameObject.GetComponent<PlatformPiece>();
			childPlatformPiece.ParentCache = platformPrefabCache;
			
			Transform childPlatformTransform = childPlatformGameObject.transform;
				childPlatformTransform.rotation = Quaternion.identity;
			childPlatformTransform.parent = worldTransform;
			
			// Rotate
			float newY = Mathf.Round (basePlatformTransform.localEulerAngles.y + RotationAmounts[platformRotationIndex]);
			// Yaw is the base piece's yaw plus the step, rounded to whole degrees so repeated
			// turns do not build up float error; e.g. 90 + 270 = 360.
			childPlatformTransform.localRotation =  Quaternion.Euler(0f, newY, 0f);
			
			platformTransforms.Add(childPlatformTransform);
			
			// The child's connection 0 is laid on the base's connection i: pivotPosition is the
			// rotated offset from the child's root to its connection 0, so root = attach point -
			// offset. Attach (0, 0, 10) with offset (0, 0, -2) puts the root at (0, 0, 12).
			Transform firstConnectionTransform = childPlatformPiece.ConnectionTransforms[0];
			Vector3 pivotPosition = firstConnectionTransform.position - childPlatformTransform.position;
			
			// Translate
			Vector3 attachPosition = basePlatformPiece.ConnectionTransforms[i].position;
			childPlatformTransform.position = attachPosition - pivotPosition;
			
			// A bridge is shown with Spirit of Adventure, for a toboggan bridge with the toboggan
			// gear, or on a 10% roll with the construction hat; otherwise it is hidden unless a
			// non-paraglider boost or a fading paraglider boost is on.
			if(childPlatformPiece.BridgeGameObject != null)
			{
				if(adventurer.IsSpiritOfAdventureActive ||
						(childPlatformPiece.HasTobboganBridge &&
							gameState.IsGearEquipped(StoreItem.Gear.Toboggan)) ||
						(gameState.IsGearEquipped(StoreItem.Gear.ConstructionHat) && RandomRange(0, 100) < 10))
				{
					ShowBridge(childPlatformPiece);
				}
				else if(!isBoostEnabled || (isParagliderActive && !isBoostFading))
				{
					childPlatformPiece.BridgeGameObject.SetActiveRecursively(false);
				}
				else
				{
					ShowBridge(childPlatformPiece);
				}
			}
			
			if(childPlatformPiece.TrackGameObject != null)
			{
				// Mining-cart tracks are hidden once the first incline has been generated, while
				// paragliding, after a River stage, or without the cart gear.
				if(hasGeneratedFirstIncline || isParagliderActive || previousStageBeingGenerated == Stage.River || !gameState.IsGearEquipped(StoreItem.Gear.MiningCart))
					childPlatformPiece.TrackGameObject.SetActiveRecursively(false);
			}
			
			if(childPlatformPiece.IsInclineStart)
			{
				hasGeneratedFirstIncline = true;
			}
			
			// Used for cracked planks that should be re-instantiated in caches
			if(childPlatformPiece.BrokenObject != null)
			{
				// The broken and exploding models start hidden, so a reused piece shows its intact
				// model.
				if(childPlatformPiece.BrokenObject != null)
				{
					childPlatformPiece.BrokenObject.SetActiveRecursively(false);
				}
				if(childPlatformPiece.ExplodingObject != null)
				{
					childPlatformPiece.ExplodingObject.SetActiveRecursively(false);
				}
			}
			
			// The child is linked where TurnWorld and the chain walks look for it: an
			// intersection's exit 1 becomes LeftPiece and exit 2 RightPiece, corners use their own
			// side, and other pieces use NextPiece.
			switch(basePlatformPiece.PieceType)
			{
			case PlatformPiece.PlatformType.Intersection:
				if(i == 1)
				{
					basePlatformPiece.LeftPiece = childPlatformPiece;
				}
				else
				{
					basePlatformPiece.RightPiece = childPlatformPiece;
				}
				break;
			case PlatformPiece.PlatformType.CornerRight:
				basePlatformPiece.RightPiece = childPlatformPiece;
				break;
			case PlatformPiece.PlatformType.CornerLeft:
				basePlatformPiece.LeftPiece = childPlatformPiece;
				break;
			default:
				basePlatformPiece.NextPiece = childPlatformPiece;
				break;
			}
			childPlatformPiece.PreviousPiece = basePlatformPiece;
			
			// Scenery first, then coins; coins are skipped on a stage-change piece and during the
			// tutorial except step 3.
			FillAmbient(childPlatformTransform, childPlatformPiece, platformTypeIndex, straightCount);
			
			if(!didJustFinishSection
					&& (!gameState.IsTutorialActive || tutorialIndex == 3))
			{
				FillCollectibles(childPlatformPiece);
			}
			
			// Standard recursive fill
			if(straightCount != 0)
			{
				// Power-up candidates: a plain straight with no obstacle, away from both run ends
				// (more than 2 left and below the run length - 1), outside the tutorial, boosts
				// and paragliding; in base jumps only BaseJumpStraight pieces count.
				if(platformTypeIndex == 0 &&
						obstacleIndex == -1 && 
						straightCount > 2 &&
						straightCount < straightConnectionsForSection - 1 &&
						!gameState.IsTutorialActive && !isBoostEnabled && adventurer.movementState != Adventurer.MovementState.Paragliding)		
				{
					if(stageBeingGenerated != Stage.Basejumping || childPlatformPiece.PieceType == PlatformPiece.PlatformType.BaseJumpStraight)
					{
						powerUpCountdown--;
						// A tunnel tower is skipped but leaves the countdown at or below 0, so the
						// next eligible straight gets the power-up.
						if((powerUpCountdown <= 0) && (!childPlatformPiece.IsTunnelTower))
						{
							// The next countdown and, below, the next pool index come round-robin
							// from the precomputed lists; after 20 reads a cursor is back at 0.
							int newCountdown = randomPowerUpCountdownValues[currentPowerUpCountdownRandomIndex];
							currentPowerUpCountdownRandomIndex++;
							if(currentPowerUpCountdownRandomIndex == StoredRandomCount)
							{
								currentPowerUpCountdownRandomIndex = 0;
							}
							powerUpCountdown = newCountdown;
							
							// Treasure branches always get a mega coin; otherwise the pool comes
							// from the unlocked list, with newCountdown reused as the pool index.
							if(currentPowerUpCaches.Count > 0 || isSpawningTreasure)
							{
								PrefabCache powerUpCache = null;
								if(isSpawningTreasure)
								{
									powerUpCache = MegaCoinCache;
								}
								else
								{
									newCountdown = randomPowerUpCacheValues[currentPowerUpCacheRandomIndex];
									currentPowerUpCacheRandomIndex++;
									if(currentPowerUpCacheRandomIndex == StoredRandomCount)
									{
										currentPowerUpCacheRandomIndex = 0;
									}
									powerUpCache = currentPowerUpCaches[newCountdown];
								}
								
								GameObject powerUpGameObject = powerUpCache.Spawn();
								PowerUp powerUp = powerUpGameObject.GetComponent<PowerUp>();
								powerUp.ParentCache = powerUpCache;
								childPlatformPiece.AttachedPowerUp = powerUp;
								powerUp.ParentPlatform = childPlatformPiece;
								
								// Power-ups sit halfway between connections 0 and 1: raised 0.7
								// and tilted on inclines, moved 1 along z and turned 90° on
								// base-jump pieces, otherwise set at height 2.55.
								Vector3 childUpperConnection = childPlatformPiece.ConnectionTransforms[1].localPosition;
								Vector3 firstToSecondDirection = childUpperConnection - firstConnectionTransform.localPosition;
								
								Vector3 powerUpPosition = firstConnectionTransform.localPosition + (firstToSecondDirection * 0.5f);
								
								float xRotation = 0f;
								if(childPlatformPiece.PieceType == PlatformPiece.PlatformType.Incline ||
										childPlatformPiece.PieceType == PlatformPiece.PlatformType.InclineLedgeLeft ||
										childPlatformPiece.PieceType == PlatformPiece.PlatformType.InclineLedgeRight)
								{
									powerUpPosition.y += 0.7f;
									xRotation = -InclineAngle;
								}
                                else if(childPlatformPiece.PieceType == PlatformPiece.PlatformType.BaseJumpStraight)
                                {
                                    powerUpPosition.z++;
                                    xRotation = 90f;
                                }
								else
								{
									powerUpPosition.y = 2.55f;
								}
								
								powerUpGameObject.transform.parent = childPlatformTransform;
								powerUpGameObject.transform.localPosition = powerUpPosition;
								powerUpGameObject.transform.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
							}
						}
						
						// With the squirrel suit, pieces that allow it swap any power-up for a
						// mega coin placed 5 units to a random side, 1 further along z and turned
						// 90°.
						if(childPlatformPiece.CanHaveEagleCoin &&
								gameState.IsGearEquipped(StoreItem.Gear.SquirrelSuit))
						{
							if(childPlatformPiece.AttachedPowerUp != null)
								childPlatformPiece.AttachedPowerUp.Recycle();
							PrefabCache powerUpCache = MegaCoinCache;
							GameObject powerUpGameObject = powerUpCache.Spawn();
							PowerUp powerUp = powerUpGameObject.GetComponent<PowerUp>();
							powerUp.ParentCache = powerUpCache;
							childPlatformPiece.AttachedPowerUp = powerUp;
							powerUp.ParentPlatform = childPlatformPiece;
							
							Vector3 childUpperConnection = childPlatformPiece.ConnectionTransforms[1].localPosition;
							Vector3 firstToSecondDirection = childUpperConnection - firstConnectionTransform.localPosition;
							
							Vector3 powerUpPosition = firstConnectionTransform.localPosition + (firstToSecondDirection * 0.5f);
							powerUpPosition.x = RandomRange(0, 2) == 1 ? -5f : 5f;
							powerUpPosition.z += 1;
							
							float xRotation = 90f;
							
							powerUpGameObject.transform.parent = childPlatformTransform;
							powerUpGameObject.transform.localPosition = powerUpPosition;
							powerUpGameObject.transform.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
						}
					}
				}
				
				// During a ledge run straightCount is left unchanged, so ledges add pieces instead
				// of shortening the run.
				if(ledgeCountdown == 0)
				{
					straightCount--;
				}
				
				FillConnections(childPlatformPiece, straightCount);
			}
		}
    }
	
	/// <summary>
	/// True for a Forest gully with the mining-cart gear and no paraglider; FillCollectibles
	/// repeats the same test inline.
	/// </summary>
	private bool GetIsGeneratingMiningCartGully()
	{
		if(environmentBeingGenerated == Environment.Forest &&
				stageBeingGenerated == Stage.Gully &&
				!isParagliderActive && gameState.IsGearEquipped(StoreItem.Gear.MiningCart))
		{
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Returns the pool for one piece and sets obstacleIndex as a side effect. Type 0 is a straight
	/// or an obstacle, 1 an intersection, 2 a right corner and 3 a left corner; outside Platforms
	/// turns use gully pools. A null result is logged with the state that produced it.
	/// </summary>
	private PrefabCache GetPlatformPrefabCache(int platformTypeIndex, PlatformPiece basePlatformPiece, int straightCount)
	{
		PrefabCache platformPrefabCache = null;
		obstacleIndex = -1;
		
		switch(platformTypeIndex)
		{
		case -1:
			break;
		
		case 0: // Straight
			// Incline runs: the first piece, or one built on an intersection, is the start, the
			// last is the end, and a middle piece becomes a left or right ledge whenever
			// obstacleCountdown reaches 0.
			if(stageBeingGenerated == Stage.Inclines)
			{
				if(straightCount == straightConnectionsForSection || basePlatformPiece.PieceType == PlatformPiece.PlatformType.Intersection)
				{
					platformPrefabCache = InclineStartCaches[(int)environmentBeingGenerated];
				}
				else if(straightCount == 1)
				{
					platformPrefabCache = InclineEndCaches[(int)environmentBeingGenerated];
				}
				else if (straightCount < straightConnectionsForSection - 3 && straightCount > 2 && isSpawningTreasure == false)
				{
					obstacleCountdown--;
					if(obstacleCountdown == 0)
					{
						obstacleCountdown = RandomRange(minObstacleCountdown, maxObstacleCountdown);
						
						obstacleIndex = RandomRange(0, 2);
						switch(obstacleIndex)
						{
						case 0:
							platformPrefabCache = InclineLeftCaches[(int)environmentBeingGenerated];
							break;
						case 1:
							platformPrefabCache = InclineRightCaches[(int)environmentBeingGenerated];
							break;
						}
					}
					else
					{
						platformPrefabCache = InclineCaches[(int)environmentBeingGenerated];
					}
				}
				else
				{
					platformPrefabCache = InclineCaches[(int)environmentBeingGenerated];
				}
			}
			else if(stageBeingGenerated == Stage.Basejumping)
			{
				// Base-jump runs: start and end pieces at the ends; in the middle every second
				// piece is a double obstacle (the second variant 49% of the time), other middle
				// pieces are a waterfall 34% of the time, and pieces near the ends 49%.
				if(straightCount == straightConnectionsForSection)
				{
					platformPrefabCache = BaseJumpStartCaches[(int)environmentBeingGenerated];
				}
				else if(straightCount == 1)
				{
					platformPrefabCache = BaseJumpEndCaches[(int)environmentBeingGenerated];
				}
				else if (straightCount < straightConnectionsForSection - 1 && straightCount > 1 && isSpawningTreasure == false)
				{
					obstacleCountdown--;
					if(obstacleCountdown == 0)
					{
						obstacleCountdown = 2;
						
						if(RandomRange(0, 100) > 50)
						{
							platformPrefabCache = BaseJumpDouble2Caches[(int)environmentBeingGenerated];
						}
						else
						{
							platformPrefabCache = BaseJumpDoubleCaches[(int)environmentBeingGenerated];
						}
					}
					else
					{
						if(RandomRange(0, 100) > 65)
						{
							platformPrefabCache = BaseJumpWaterfallCaches[(int)environmentBeingGenerated];
						}
						else
						{
							platformPrefabCache = BaseJumpStraightCaches[(int)environmentBeingGenerated];
						}
					}
				}
				else
				{
					if(RandomRange(0, 100) > 50)
					{
						platformPrefabCache = BaseJumpWaterfallCaches[(int)environmentBeingGenerated];
					}
					else
					{
						platformPrefabCache = BaseJumpStraightCaches[(int)environmentBeingGenerated];
					}
				}
			}
			else if(straightCount < straightConnectionsForSection - 2 && straightCount > 3) // no obstacles at the end of intersection sections
			{	
				 // Tunnel counting runs only outside the tutorial and after loading; the clamp
				 // holds the counter at 20 until a tower is placed.
				 if(!gameState.IsTutorialActive && BackgroundLoader.IsLoadingComplete)
				{
					spawnTowerTunnel++;
					
					spawnTowerTunnel = Mathf.Clamp(spawnTowerTunnel, 0, SPAWN_TUNNEL_RATE);
				}
				
				// Tutorial step 0 and treasure branches do not advance the obstacle countdown.
				if(tutorialIndex != 0 && isSpawningTreasure == false)
				{
					obstacleCountdown--;
				}
				
				// Looks at the piece before the base when there is one, otherwise at the base, so
				// an obstacle does not come right after a tunnel.
				bool isPreviousTunnel = basePlatformPiece.IsTunnelTower;
				if(basePlatformPiece.PreviousPiece != null)
				{
					isPreviousTunnel = basePlatformPiece.PreviousPiece.IsTunnelTower;
				}
				
				// Obstacle slot: the gap to the next one is redrawn and the trip countdown
				// advances.
				if(obstacleCountdown == 0 && !isPreviousTunnel) // don't get the tunnel to calculate in the obstacle count
				{
					obstacleCountdown = RandomRange(minObstacleCountdown, maxObstacleCountdown);
					obstacleTripCountdown--;
					
					// Early stages
					if(stageBeingGenerated == Stage.Platforms)
					{
						// Platforms draws from 5 obstacle types, or 6 in Forest, Jungle and Swamp
						// where type 5 (a slide, or the Forest waterfall) exists. Paragliding
						// turns a forced slide into a gap, tutorial steps force their lesson, and
						// a due trip forces type 4.
						int obstacleTypeCount = 5;
						if(environmentBeingGenerated == Environment.Forest ||
								environmentBeingGenerated == Environment.Jungle ||
								environmentBeingGenerated == Environment.Swamp)
						{
							obstacleTypeCount = 6;
						}
						obstacleIndex = RandomRange(0, obstacleTypeCount);
						
						if(isParagliderActive && obstacleIndex == 2)
						{
							obstacleIndex = 1;
						}
						else if(tutorialIndex == 1)
						{
							obstacleIndex = RandomRange(0, 2);
						}
						else if(tutorialIndex == 2)
						{
							obstacleIndex = 2;
						}
						else if(tutorialIndex == 3)
						{
							obstacleIndex = 3;
						}
						else if(obstacleTripCountdown <= 0)
						{
							obstacleIndex = 4;
							obstacleTripCountdown = RandomRange(minObstacleTripCountdown, maxObstacleTripCountdown);
						}
						
						switch(obstacleIndex)
						{
						case 0:
							platformPrefabCache = JumpCaches[(int)environmentBeingGenerated];
							break;
						case 1:
							platformPrefabCache = GapCaches[(int)environmentBeingGenerated];
							break;
						case 2:
							platformPrefabCache = ForcedSlideCaches[(int)environmentBeingGenerated];
							// A forced slide pushes the next obstacle to the far end of the gap
							// range.
							obstacleCountdown = maxObstacleCountdown;
							break;
						case 3:
							platformPrefabCache = RunningLogCaches[(int)environmentBeingGenerated];
							break;
						case 4:
							platformPrefabCache = TripCaches[(int)environmentBeingGenerated];
							break;
						case 5:
							
							if(environmentBeingGenerated == Environment.Forest)
							{
								platformPrefabCache = ForestPlatformWaterfallCache;
								
								// 999 tells FillCollectibles to put this piece's coins in the
								// right lane.
								obstacleIndex = 999;
							}
							else
								platformPrefabCache = SlideCaches[(int)environmentBeingGenerated];
							
							break;
						}
					}
					else // Gully or River
					{
						// Later stages: ledges are types 0 and 1, jump-and-slide 2 and plain 3;
						// only ledges are drawn when paragliding or in a mining-cart gully.
						int ledgeRoll = 3;
						if(isParagliderActive || GetIsGeneratingMiningCartGully())
						{
							ledgeRoll = 2;
						}
						else
						{
							ledgeRoll = 4;
						}
						
						// Inside a ledge run the side follows the base piece: after LedgeLeft it
						// stays left, otherwise right.
						if(ledgeCountdown > 0)
						{
							ledgeCountdown--;
							
							if(basePlatformPiece.PieceType == PlatformPiece.PlatformType.LedgeLeft)
							{
								obstacleIndex = 0;
							}
							else
							{
								obstacleIndex = 1;
							}
						}
						else
						{
							obstacleIndex = RandomRange(0, ledgeRoll);
							
							// No long consecutive ledges
							if(stageBeingGenerated == Stage.Gully && obstacleIndex <= 1) // ledges
							{
								// A new Gully ledge starts a run of 2 or 3 more ledges, and
								// obstacleCountdown 1 makes the next eligible straight another
								// obstacle slot.
								ledgeCountdown = RandomRange(2, 4);
								obstacleCountdown = 1;
							}
						}
							
						// No ledges on Swamp (no terrain, only water, so you shouldn't see ledge obstacles)
						if(((obstacleIndex == 0 || obstacleIndex == 1) && //ledges
								environmentBeingGenerated == Environment.Swamp &&
								adventurer.movementState == Adventurer.MovementState.Paragliding) || adventurer.IsBoostEnabled)
						{
							// Ledges while paragliding in Swamp, and any obstacle during a boost,
							// become plain type 3.
							obstacleIndex = 3;
						}
						
						switch(obstacleIndex)
						{
						case 0:
							platformPrefabCache = EdgeLeftCaches[(int)environmentBeingGenerated];
							break;
						case 1:
							platformPrefabCache = EdgeRightCaches[(int)environmentBeingGenerated];
							break;
						case 2:
							platformPrefabCache = GullyJumpAndSlideCaches[(int)environmentBeingGenerated];
							break;
						case 3:
							// Type 3 is a plain gully straight (one of two variants) in Forest,
							// Sahara and Swamp, a pillar in Patagonia and a waterfall in Jungle.
							if(environmentBeingGenerated == Environment.Forest ||
									environmentBeingGenerated == Environment.Sahara ||
									environmentBeingGenerated == Environment.Swamp)
							{
								spawnRandomStraight(ref platformPrefabCache, GullyStraightCaches, GullyStraight2Caches);
							}
							else if(environmentBeingGenerated == Environment.Patagonia)
							{
								platformPrefabCache = PatagoniaPillarCache;
							}
							else if (environmentBeingGenerated == Environment.Jungle)
							{
								platformPrefabCache = JungleWaterfallCache;
							}
							break;
						}
					}
					
					// In the tutorial the next obstacle comes after 5 straights.
					if(gameState.IsTutorialActive)
					{
						obstacleCountdown = 5; // 5 often spawns 1 trip after the tutorial message...
					}
				}
				else
				{
					// Slots with no obstacle get a plain straight, or a tunnel tower when the
					// counter allows one.
					if(stageBeingGenerated == Stage.Platforms)
					{
						checkToSpawnTunnelTower(basePlatformPiece, out platformPrefabCache);
					}
					else
					{
						if (RandomRange(0, 100) > 50)
						{
							checkToSpawnTunnelTower(basePlatformPiece, out platformPrefabCache);
						}
						else
						{
							checkToSpawnTunnelTower(basePlatformPiece, out platformPrefabCache);
						}
					}
				}
			}
			else
			{
				// Near a run's ends only plain straights come from spawnRandomStraight, which can
				// still return a fire straight.
				if(stageBeingGenerated == Stage.Platforms)
				{
					spawnRandomStraight(ref platformPrefabCache, StraightCaches,null);
				}
				else if(stageBeingGenerated == Stage.Gully)
				{
					spawnRandomStraight(ref platformPrefabCache, GullyStraightCaches,GullyStraight2Caches);
				}
			}
			
			break;

		case 1: // Intersection
			// Turns: Platforms uses its own intersection and corner pools, later stages the gully
			// versions.
			if(stageBeingGenerated == Stage.Platforms)
			{
				platformPrefabCache = IntersectionCaches[(int)environmentBeingGenerated];
			}
			else // Gully or River
			{
				platformPrefabCache = GullyIntersectionCaches[(int)environmentBeingGenerated];
			}
			break;
			
		case 2: // Right
			if(stageBeingGenerated == Stage.Platforms)
			{
				platformPrefabCache = CornerRightCaches[(int)environmentBeingGenerated];
			}
			else // Gully or River
			{
				platformPrefabCache = GullyRightCaches[(int)environmentBeingGenerated];
			}
			break;
			
		case 3: // Left
			if(stageBeingGenerated == Stage.Platforms)
			{
				platformPrefabCache = CornerLeftCaches[(int)environmentBeingGenerated];
			}
			else // Gully or River
			{
				platformPrefabCache = GullyLeftCaches[(int)environmentBeingGenerated];
			}
			break;
		}
		
		if(platformPrefabCache == null)
		{
			Debug.Log("ERROR: stageBeingGenerated=" + stageBeingGenerated + " / straightCount=" + straightCount + " / environmentBeingGenerated=" + environmentBeingGenerated + " / platformTypeIndex=" + platformTypeIndex + " / obstacleIndex=" + obstacleIndex + " / straightConnectionsForSection=" + straightConnectionsForSection);
		}
		
		return platformPrefabCache;
	}

	/// <summary>
	/// Always assigns a pool: a tunnel tower when the counter is a multiple of 20, the base is a
	/// plain straight and the adventurer is neither paragliding nor boosting (resetting the counter
	/// to 0); otherwise a Forest straight in Forest or a gully straight elsewhere. A tunnel base
	/// sets obstacleCountdown to 2.
	/// </summary>
	private void checkToSpawnTunnelTower(PlatformPiece basePlatformPiece, out PrefabCache platformPrefabCache)
	{
		if(spawnTowerTunnel % SPAWN_TUNNEL_RATE == 0)
		{
			if ((basePlatformPiece.PieceType == PlatformPiece.PlatformType.Straight || 
					basePlatformPiece.PieceType == PlatformPiece.PlatformType.StraightNoCoins))
			{
				if(adventurer.movementState != Adventurer.MovementState.Paragliding
						&& !adventurer.IsBoostEnabled)
				{
					platformPrefabCache = TunnelTowerCaches[(int)environmentBeingGenerated];
					spawnTowerTunnel = 0; 
				}
				else if(environmentBeingGenerated == Environment.Forest)
				{
					platformPrefabCache = StraightCaches[(int)environmentBeingGenerated];
				}
				else
				{				
					platformPrefabCache = GullyStraightCaches[(int)environmentBeingGenerated];
				}
			}
			else if(environmentBeingGenerated == Environment.Forest)
			{
				platformPrefabCache = StraightCaches[(int)environmentBeingGenerated];
			}
			else
			{				
				platformPrefabCache = GullyStraightCaches[(int)environmentBeingGenerated];
			}
		}
		else if(environmentBeingGenerated == Environment.Forest)
		{
			platformPrefabCache = StraightCaches[(int)environmentBeingGenerated];
		}
		else
		{
			platformPrefabCache = GullyStraightCaches[(int)environmentBeingGenerated];
		}
		
		bool isPreviousTunnel = basePlatformPiece.IsTunnelTower;
		if(isPreviousTunnel)
		{
			obstacleCountdown = 2;
		}
	}
	
	/// <summary>
	/// After loading, every 6th call yields a fire straight and resets the count. Otherwise, when a
	/// second variant is given, it is taken when RandomRange(0, 100) &gt; 50, that is for 51 to 99,
	/// 49% of calls.
	/// </summary>
	private void spawnRandomStraight(ref PrefabCache platformPrefabCache, PrefabCache[] straight, PrefabCache[] straight2)
	{
		if(BackgroundLoader.IsLoadingComplete)
		{
			spawnStraightCount++;
			
			if(spawnStraightCount % 6 == 0)
			{
				platformPrefabCache = StraightFireCaches[(int)environmentBeingGenerated];
				spawnStraightCount = 0;
				return; // #65 - seeing fires pop in and out
			}
		}
		
		if(RandomRange(0, 100) > 50  && straight2 != null)
		{
			platformPrefabCache = straight2[(int)environmentBeingGenerated];
		}
		else
		{
			platformPrefabCache = straight[(int)environmentBeingGenerated];
		}
	}
	
	/// <summary>
	/// Holds a bridge intact: collider 0 is disabled and the break animation is posed at time 0
	/// with speed 0. OnBoostDisabled plays the same clip at speed 2 and enables the collider again.
	/// </summary>
	private void ShowBridge(PlatformPiece platformPiece)
	{
		platformPiece.BoxColliders[0].enabled = false;
		Animation animation = platformPiece.BridgeAnimation;
		animation["break"].time = 0f;
		animation["break"].speed = 0f;
		animation.Play("break");
	}
	
	/// <summary>
	/// Coin runs span several pieces. While none is active, collectibleCountdown counts pieces down
	/// and starts one; while active, coins are laid from connection 0 toward connection 1 until a
	/// turn, no-coin or tunnel piece, a failed chance roll or the 20-coin cap ends the run.
	/// Base-jump stages spawn on every piece except no-coin ones.
	/// </summary>
	private void FillCollectibles(PlatformPiece platformPiece)
	{
		if(stageBeingGenerated == Stage.Basejumping)
		{
			isSpawningCollectibles = !(platformPiece.PieceType == PlatformPiece.PlatformType.StraightNoCoins);
		}
		
		// Spawning collectibles forever
		if(isSpawningCollectibles)
		{
			if(platformPiece.PieceType == PlatformPiece.PlatformType.Intersection ||
					platformPiece.PieceType == PlatformPiece.PlatformType.StraightNoCoins ||
					platformPiece.IsTunnelTower)
			{
				isSpawningCollectibles = false;
				// After such a piece ends a run, the next run starts two pieces later.
				collectibleCountdown = 2;
				
				return;
			}
			
			//#75 - Turning up collectable spawn percentage to 100% but lower amounts will stop the 20 coin cap
			if(isSpawningCollectibles &&
					!gameState.IsTutorialActive && RandomRange(0f, 1f) > chanceToSpawnCollectibles)
			{
				// With the chance lowered to 0.75, a quarter of due runs are dropped here outside
				// the tutorial.
				isSpawningCollectibles = false;
				return;
			}

			// Counts finished legs of the coin path, not coins: 0 on the first leg, 1 after a
			// corner's turn point.
			int childPlatformCollectibleCount = 0;
			
			Transform basePlatformTransform = platformPiece.transform;
			Vector3 firstConnectionPosition = platformPiece.ConnectionTransforms[0].localPosition;
			Vector3 secondConnectionPosition = platformPiece.ConnectionTransforms[1].localPosition;
			CollectibleSpawnState collectibleSpawnState = CollectibleSpawnState.Normal;
			float connectionLength =  (secondConnectionPosition - firstConnectionPosition).magnitude;
			CoinPatternType coinPatternType = CoinPatternType.Straight;
			
			// Turn pieces route coins first to the piece's centre (local zero), then out toward
			// connection 1; other pieces go straight between their connections.
			if(GetIsTurnPlatform(platformPiece))
			{
				secondConnectionPosition = Vector3.zero;
			}
			else
			{
				switch(platformPiece.PieceType)
				{
				case PlatformPiece.PlatformType.Gap:
					collectibleSpawnState = CollectibleSpawnState.Jumping;
					break;
				case PlatformPiece.PlatformType.Jump:
					collectibleSpawnState = CollectibleSpawnState.Jumping;
					break;
				case PlatformPiece.PlatformType.Stampede:
					collectibleSpawnState = CollectibleSpawnState.Jumping;
					break;
				case PlatformPiece.PlatformType.SlideAndJump:
					collectibleSpawnState =  RandomRange(0, 2) % 1 == 0 ? CollectibleSpawnState.Jumping : CollectibleSpawnState.Normal;
					break;
				case PlatformPiece.PlatformType.LedgeLeft:
					collectibleSideIndex = 1;
					break;
				case PlatformPiece.PlatformType.InclineLedgeLeft:
					collectibleSideIndex = 1;
					break;
				case PlatformPiece.PlatformType.LedgeRight:
					collectibleSideIndex = 2;
					break;
				case PlatformPiece.PlatformType.InclineLedgeRight:
					collectibleSideIndex = 2;
					break;
				case PlatformPiece.PlatformType.Incline:
					collectibleSideIndex = 0;
					collectibleSpawnState = CollectibleSpawnState.Sliding;
					break;
				case PlatformPiece.PlatformType.Divider:
					collectibleSideIndex = RandomRange(1, 3);
					break;
                case PlatformPiece.PlatformType.BaseJumpStraight:
                    collectibleSideIndex = 0;
                    coinPatternType = CoinPatternType.Spiral;
                    collectibleSpawnState = CollectibleSpawnState.BaseJumping;
                    break;
				}
			}
			
			if(obstacleIndex == 999)
			{
				collectibleSideIndex = 2;
			}
			
			// Mining-cart gullies keep coins in the centre lane.
			bool isGeneratingMiningCartGully = false;
			
			if(environmentBeingGenerated == Environment.Forest &&
					stageBeingGenerated == Stage.Gully &&
					!isParagliderActive && gameState.IsGearEquipped(StoreItem.Gear.MiningCart))
			{
				isGeneratingMiningCartGully = true;
			}
			
			if(isGeneratingMiningCartGully)
			{
				collectibleSideIndex = 0;
			}
			
			// The lane sets x on both ends of the leg; River stages and Divider pieces then double
			// it to ±1.6.
			switch(collectibleSideIndex)
			{
			case 1:
				firstConnectionPosition.x = -CollectibleSideOffset;
				secondConnectionPosition.x = -CollectibleSideOffset;
				break;
			case 2:
				firstConnectionPosition.x = CollectibleSideOffset;
				secondConnectionPosition.x = CollectibleSideOffset;
				break;
			}
			
			if(stageBeingGenerated == Stage.River ||
					platformPiece.PieceType == PlatformPiece.PlatformType.Divider)
			{
				firstConnectionPosition.x *= 2f;
				secondConnectionPosition.x *= 2f;
			}
			
			// On corners the second leg runs sideways, so the lane offset goes into z, negated for
			// right corners.
			if(platformPiece.PieceType == PlatformPiece.PlatformType.CornerLeft ||
					platformPiece.PieceType == PlatformPiece.PlatformType.CornerRight)
			{
				switch(collectibleSideIndex)
				{
				case 1:
					secondConnectionPosition.z = -CollectibleSideOffset;
					break;
				case 2:
					secondConnectionPosition.z = CollectibleSideOffset;
					break;
				}
				
				if(platformPiece.PieceType == PlatformPiece.PlatformType.CornerRight)
				{
					secondConnectionPosition.z *= -1f;
				}	
			}
			
			if(stageBeingGenerated != Stage.Basejumping && stageBeingGenerated != Stage.River)
			{
				firstConnectionPosition.y += CollectibleBaseHeight;
				secondConnectionPosition.y += CollectibleBaseHeight;
			}
			
			Vector3 newPosition = firstConnectionPosition;
			
			Vector3 directionToSecond = (secondConnectionPosition - firstConnectionPosition).normalized;
			// Centre z of the base-jump circle, 1 beyond connection 0.
			float originalFirstConnectorZ = firstConnectionPosition.z + 1f;

			bool shouldStop = false;
			do
			{
				// Each step moves by the carried spacing along the leg's direction.
				hoverTimer += 0.05f;
				
				newPosition = newPosition + (collectibleRemainingSpace * directionToSecond);

				Vector3 currentDirection = secondConnectionPosition - newPosition;
				float dotProduct = Vector3.Dot(directionToSecond, currentDirection);
				// A dot product below -0.9 means the step has passed the leg's end by more than
				// 0.9 units; the overshoot becomes the first step on the next leg or piece. A
				// straight piece stops after one leg, an intersection ends the whole run, and a
				// corner starts its second leg toward connection 1.
				if(dotProduct < -0.9f)
				{
					collectibleRemainingSpace = currentDirection.magnitude;
					
					if(childPlatformCollectibleCount == 0)
					{
						childPlatformCollectibleCount++;
						
						if(!GetIsTurnPlatform(platformPiece))
						{
							shouldStop = true;
						}
						else
						{
							if(platformPiece.PieceType == PlatformPiece.PlatformType.Intersection)
							{
								shouldStop = true;
								isSpawningCollectibles = false;
							}
							else
							{
								newPosition = secondConnectionPosition; // next loop
								firstConnectionPosition = secondConnectionPosition;
								secondConnectionPosition = platformPiece.ConnectionTransforms[1].localPosition;
								
								secondConnectionPosition.y = CollectibleBaseHeight;
								secondConnectionPosition.z = firstConnectionPosition.z;

								directionToSecond = (secondConnectionPosition - firstConnectionPosition).normalized;
								newPosition = newPosition + (collectibleRemainingSpace * directionToSecond);
								
								collectibleRemainingSpace = CollectibleSpacing;
							}
						}
					}
					else
					{
						shouldStop = true;
					}
				}
				else
				{
					// No overshoot: the next step is the full 2.25, or 3.375 in base jumps.
					collectibleRemainingSpace = CollectibleSpacing;
					if(stageBeingGenerated == Stage.Basejumping)
					{
						collectibleRemainingSpace *= 1.5f;
					}
				}
				
				if(!shouldStop)
				{
					switch(collectibleSpawnState)
					{
					case CollectibleSpawnState.Jumping:
						// Only vertical collectible offsets during jumps, not slides
						float currentMagnitude = (newPosition - firstConnectionPosition).magnitude;
						// p is the distance from connection 0 over the piece length and h = -4p² +
						// 4p, so at p 0.5 the coin is 0.5 + 1 × 2 = 2.5 high; once p passes 1 the
						// state returns to Normal.
						float percentComplete = (currentMagnitude / connectionLength);
						
						float arcHeight = (-4f * percentComplete * percentComplete) + (4f * percentComplete);
						if(arcHeight < 0f)
						{
							collectibleSpawnState = CollectibleSpawnState.Normal;
						}
						
						const float collectibleJumpHeight = 2f;
						newPosition.y = CollectibleBaseHeight + (arcHeight * collectibleJumpHeight);
						break;
					case CollectibleSpawnState.Sliding:
						// Slow, return and repeat the wave function, do not scale with speed
						float slideMagnitude = (newPosition - firstConnectionPosition).magnitude;
						// One sine period spans three piece lengths and continues across pieces
						// through collectibleSlidingDistance; the coin's x is the sine value, so
						// it swings between -1 and 1.
						float slidePercentComplete = (collectibleSlidingDistance + slideMagnitude) / (3f * connectionLength);
	
						float sineValue = Mathf.Sin(2 * Mathf.PI * slidePercentComplete);
						newPosition.x = sineValue;
						
						if(sineValue > 1f || sineValue < -1f)
						{
							collectibleSpawnState = CollectibleSpawnState.Normal;
							collectibleSlidingDistance = 0f;
						}
						break;
					
					case CollectibleSpawnState.BaseJumping:
						// Base-jump coins rise along the piece, and their height fraction drives a
						// circle of radius 2.65 in x and z around x 0 and originalFirstConnectorZ.
						float heightGained = newPosition.y - firstConnectionPosition.y;
						float heightPercentComplete = heightGained / connectionLength;
						
						switch(coinPatternType)
						{
						case CoinPatternType.HorizontalWave:
						case CoinPatternType.VerticalWave:
						case CoinPatternType.Spiral:
							newPosition.x = -2.65f * (Mathf.Cos(9.424778f * heightPercentComplete));
							break;
						}
						
						switch(coinPatternType)
						{
						case CoinPatternType.VerticalWave:
						case CoinPatternType.Spiral:
							newPosition.z = originalFirstConnectorZ + 2.65f * (Mathf.Sin(9.424778f * heightPercentComplete));
							break;
						}
						break;
					}
					
					// Coins are parented to the piece, so they move with it and DestroyPlatform
					// finds them.
					GameObject collectibleGameObject = collectibleSpawner.Spawn();
					
					Transform collectibleTransform = collectibleGameObject.transform;
						collectibleTransform.parent = basePlatformTransform;
					collectibleTransform.localPosition = newPosition;
					
					// On Incline we need to rotate with the incline angle
					float inclineAngle = 0f;
					// Coins on incline pieces are rolled +38.72° about z to match the slope.
					if(platformPiece.PieceType == PlatformPiece.PlatformType.Incline ||
							platformPiece.PieceType == PlatformPiece.PlatformType.InclineLedgeLeft ||
							platformPiece.PieceType == PlatformPiece.PlatformType.InclineLedgeRight)
					{
						inclineAngle = -InclineAngle;
					}
					
					// Base-jump coins are turned 90° about x; first-leg coins are turned 90° in
					// yaw, and second-leg coins on corners are not turned.
					if(platformPiece.PieceType == PlatformPiece.PlatformType.BaseJumpStraight)
					{
						collectibleTransform.localRotation = Quaternion.Euler(90f, 0f, inclineAngle);
					}
					else if(childPlatformCollectibleCount == 0)
					{
						collectibleTransform.localRotation = Quaternion.Euler(0f, 90f, inclineAngle);
					}
					else
					{
						collectibleTransform.localRotation = Quaternion.Euler(0f, 0f, inclineAngle);
					}
					
					collectibleCount++;
					
					if(collectibleCount >= MaxCollectibleCount && stageBeingGenerated != Stage.Basejumping && !isSpawningTreasure)
					{
						// not valid to spawn a full NTL 20 coins, give up
						shouldStop = true;
						// The cap counts every coin since the run began, across all its pieces.
						isSpawningCollectibles = false;
					}
					
					Collectible collectibleComponent = collectibleGameObject.GetComponent<Collectible>();
					collectibleComponent.HoverAnimation.enabled = true;
					collectibleComponent.HoverAnimation.Play();
					// hoverTimer starts each coin's hover 0.05 further on than the one before.
					collectibleComponent.HoverAnimationState.normalizedTime = hoverTimer;
				}
			}
			while(!shouldStop);
			
			// This piece's length is added so the next piece's sine wave continues from here.
			collectibleSlidingDistance += connectionLength;
		}
		else
		{
			// No run active: count down, and at 0 start a run in a random lane (0 to 2, or 1 to 2
			// in tutorial step 3), draw the next wait of 3 to 7 pieces and reset spacing and
			// count.
			collectibleCountdown--;
			if(collectibleCountdown == 0)
			{
				isSpawningCollectibles = true;
				
				int minRange = 0;
				if(gameState.IsTutorialActive && tutorialIndex == 3)
				{
					minRange = 1;
				}
				collectibleSideIndex = RandomRange(minRange, 3);
				collectibleCountdown = RandomRange(MinCollectibleCountdown, MaxCollectibleCountdown);
				collectibleRemainingSpace = CollectibleSpacing;
				collectibleCount = 0; // reset	
			}
		}
	}
	
	/// <summary>
	/// Adds scenery to straight slots in the middle of a run that got no obstacle: a tree or bush
	/// on one random side 49% of the time, giant rocks at 19% per side, and outside Swamp and
	/// Inclines a dune half the time. Base jumps and River stages get none unless in Swamp.
	/// </summary>
	private void FillAmbient(Transform childPlatformTransform, PlatformPiece childPlatformPiece, int childTypeIndex, int straightCount)
	{
        bool isSwamp = environmentBeingGenerated == Environment.Swamp;

        if((stageBeingGenerated != Stage.Basejumping && stageBeingGenerated != Stage.River) || isSwamp)
		{
            PrefabCache visualObstacleCache = null;
			
			if(childTypeIndex > 0)
			{
				return;
			}
					
			if(obstacleIndex == -1 && straightCount > 1 &&
					straightCount < straightConnectionsForSection - 1)
			{
				int visualObstacleRoll = 4;
					
				// Side 0 is left and 1 right; each side has its own offset ranges per environment,
				// and Jungle scenery sits at z 74.
				int treeSide = UnityEngine.Random.Range(0, 2);
				switch(treeSide)
				{
				case 0: // Left
					if(UnityEngine.Random.Range(0, 100) > 50) // seems to be more bushes than trees
					{
						float visualObstacleX = UnityEngine.Random.Range(-12f, -8f);
						float visualObstacleY = UnityEngine.Random.Range(-8f,	-3.5f);
						float visualObstacleZ = UnityEngine.Random.Range(4f, 6f);
						if(environmentBeingGenerated == Environment.Patagonia)
						{
							visualObstacleX = UnityEngine.Random.Range(-11f, -7.7f);
							visualObstacleY = UnityEngine.Random.Range(-6f,	-2.5f);
						}
						else if(environmentBeingGenerated == Environment.Jungle)
						{
							visualObstacleX = UnityEngine.Random.Range(-4f, -2.5f);
							visualObstacleY = UnityEngine.Random.Range(-3f, -1.5f);
							visualObstacleZ = 74f;
						}
                        else if(environmentBeingGenerated == Environment.Swamp)
                        {
                            visualObstacleX = UnityEngine.Random.Range(-11f, -7.6f);
                            visualObstacleY = UnityEngine.Random.Range(-6f,	-4f);
                        }
						else if(environmentBeingGenerated == Environment.Sahara)
						{
							visualObstacleX = UnityEngine.Random.Range(-10f, -6f);
							visualObstacleY = UnityEngine.Random.Range(0f, 2.5f);
						}
						visualObstacleCache = TreesCaches[(int)environmentBeingGenerated];
						
						GameObject leftTreeGameObject = visualObstacleCache.Spawn();
						CachedItem leftTreeScript = leftTreeGameObject.GetComponent<CachedItem>();
						leftTreeScript.ParentCache = visualObstacleCache;
						// Registering the item on the piece lets DestroyPlatform return it to its
						// cache.
						childPlatformPiece.AddCachedItem(leftTreeScript);
						
						Transform leftTreeTransform = leftTreeGameObject.transform;
						leftTreeTransform.parent = childPlatformTransform;
						leftTreeTransform.localRotation = Quaternion.identity;
						// The vector is built from visualObstacleX, visualObstacleY and
						// visualObstacleZ in that order.
						leftTreeTransform.localPosition = new Vector3(visualObstacleX, visualObstacleY, visualObstacleZ);
					}
					
					break;
				case 1: // Right
					if(UnityEngine.Random.Range(0, 100) > 50) // seems to be more bushes than trees
					{
						float visualObstacleX = UnityEngine.Random.Range(8f,	12f);
						float visualObstacleY = UnityEngine.Random.Range(-5f,	-3.5f);
						float visualObstacleZ = UnityEngine.Random.Range(4f, 6f);
						
						if(environmentBeingGenerated == Environment.Patagonia)
						{
							visualObstacleX = UnityEngine.Random.Range(8.5f, 12f);
							visualObstacleY = UnityEngine.Random.Range(-6f,	-2.5f);
						}
						else if(environmentBeingGenerated == Environment.Jungle)
						{
							visualObstacleX = UnityEngine.Random.Range(14f, 15f);
							visualObstacleY = UnityEngine.Random.Range(-3f, -1.5f);
							visualObstacleZ = 74f;
						}
                        else if(environmentBeingGenerated == Environment.Swamp)
                        {
                            visualObstacleX = UnityEngine.Random.Range(7.8f, 11f);
                            visualObstacleY = UnityEngine.Random.Range(-6f, -4f);
                        }
						else if(environmentBeingGenerated == Environment.Sahara)
						{
							visualObstacleX = UnityEngine.Random.Range(10f, 14f);
							visualObstacleY = UnityEngine.Random.Range(0f, 2.5f);
						}
						visualObstacleCache = TreesCaches[(int)environmentBeingGenerated];
						
						GameObject rightTreeGameObject = visualObstacleCache.Spawn();
						CachedItem rightTreeScript = rightTreeGameObject.GetComponent<CachedItem>();
						rightTreeScript.ParentCache = visualObstacleCache;
						childPlatformPiece.AddCachedItem(rightTreeScript);
						
						Transform rightTreeTransform = rightTreeGameObject.transform;
						rightTreeTransform.parent = childPlatformTransform;
						rightTreeTransform.localRotation = Quaternion.identity;
						rightTreeTransform.localPosition = new Vector3(visualObstacleX, visualObstacleY, visualObstacleZ);
					}
					break;
				}
				
				// Rocks are rolled for both sides independently; the ref cache argument ends up
				// holding the last cache used.
				randomizeBigMountains(ref visualObstacleCache, ref childPlatformPiece, childPlatformTransform);

                if(!isSwamp)
                {
                    if (stageBeingGenerated != Stage.Inclines) {
					    // Random.Range(0, 4) gives 0 to 3; 0 and 1 spawn a dune (50%), 0 turned
					    // 180° with x from -3 to 1, 1 unturned with x from -1 to 3.
					    int duneType = UnityEngine.Random.Range(0, visualObstacleRoll);
					    switch(duneType)
					    {
					    case 0: case 1:
						    visualObstacleCache = DuneCaches[(int)environmentBeingGenerated];
						    
						    GameObject visualObstacleGameObject = visualObstacleCache.Spawn();
						    CachedItem visualObstacleScript = visualObstacleGameObject.GetComponent<CachedItem>();
						    visualObstacleScript.ParentCache = visualObstacleCache;
						    childPlatformPiece.AddCachedItem(visualObstacleScript);
						    
						    Transform visualObstacleTransform = visualObstacleGameObject.transform;
						    visualObstacleTransform.parent = childPlatformTransform;
						    Quaternion visualObstacleQuaternion = Quaternion.identity;
						    float newY = 0f;
						    float newX = 0f;
						    if(duneType == 0)
						    {
							    visualObstacleQuaternion = Quaternion.Euler(0f, 180f, 0f);
							    newX = UnityEngine.Random.Range(-3f, 1f);
					    	    newY = UnityEngine.Random.Range(-5f, 0f);
						    }
						    else
						    {
                                newX = UnityEngine.Random.Range(-1f, 3f);
						        newY = UnityEngine.Random.Range(-5f, 0f);
						    }
						    visualObstacleTransform.localRotation = visualObstacleQuaternion;
						    // The vector is built from newX, newY and 0 in that order.
						    visualObstacleTransform.localPosition = new Vector3(newX, newY, 0f);
						    break;
                        }
					}
                }
			}
		}
	}
	
	/// <summary>
	/// Each side rolls on its own: Random.Range(0, 100) &gt; 80 passes for 81 to 99, a 19% chance.
	/// The right rock sits at x 18.2 to 22.9 and z 5 to 9, the left one at x -28 to -21.4 and z
	/// -9.9 to -5.
	/// </summary>
	private void randomizeBigMountains(ref PrefabCache prefabCache, ref PlatformPiece childPlatformPiece, Transform childPlatformTransform)
	{
		if(UnityEngine.Random.Range(0, 100) > 80)
		{
			prefabCache = GiantRockCaches[(int)environmentBeingGenerated];
			
			GameObject visualObstacleGameObject = prefabCache.Spawn();
			CachedItem visualObstacleScript = visualObstacleGameObject.GetComponent<CachedItem>();
			visualObstacleScript.ParentCache = prefabCache;
			childPlatformPiece.AddCachedItem(visualObstacleScript);
			
			Transform visualObstacleTransform = visualObstacleGameObject.transform;
			visualObstacleTransform.parent = childPlatformTransform;
			float visualObstacleX = UnityEngine.Random.Range(18.19207f, 22.9315f);
			float visualObstacleY = UnityEngine.Random.Range(-15f,	-5f);
			float visualObstacleZ = UnityEngine.Random.Range(5f,	9f);
			
			visualObstacleTransform.localPosition = new Vector3(visualObstacleX, visualObstacleY, visualObstacleZ);
			visualObstacleTransform.localRotation = Quaternion.identity;
		}
		
		if(UnityEngine.Random.Range(0, 100) > 80)
		{
			prefabCache = GiantRockCaches[(int)environmentBeingGenerated];
			
			GameObject visualObstacleGameObject = prefabCache.Spawn();
			CachedItem visualObstacleScript = visualObstacleGameObject.GetComponent<CachedItem>();
			visualObstacleScript.ParentCache = prefabCache;
			childPlatformPiece.AddCachedItem(visualObstacleScript);
			
			Transform visualObstacleTransform = visualObstacleGameObject.transform;
			visualObstacleTransform.parent = childPlatformTransform;
			float visualObstacleX = UnityEngine.Random.Range(-28.01807f, -21.35929f);
			float visualObstacleY = UnityEngine.Random.Range(-15f,	-5f);
			float visualObstacleZ = UnityEngine.Random.Range(-9.885963f,	-5f);
			
			visualObstacleTransform.localPosition = new Vector3(visualObstacleX, visualObstacleY, visualObstacleZ);
			visualObstacleTransform.localRotation = Quaternion.identity;
		}
	}
	
	/// <summary>
	/// Intersections and both corner types count as turns; FillCollectibles and
	/// OrientWorldToNextSafePiece rely on this.
	/// </summary>
	private bool GetIsTurnPlatform(PlatformPiece platform)
	{
		PlatformPiece.PlatformType pieceType = platform.PieceType;
		if(pieceType == PlatformPiece.PlatformType.Intersection ||
				pieceType == PlatformPiece.PlatformType.CornerRight ||
				pieceType == PlatformPiece.PlatformType.CornerLeft)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Linear search of platformTransforms for the piece's transform; if it is absent the index
	/// runs past the end and the list indexer throws.
	/// </summary>
	private int GetPieceIndex(PlatformPiece platform)
	{
		int index = 0;
		for(Transform pieceTransform = platform.transform; pieceTransform != platformTransforms[index]; index++)
		{
		}
		
		return index;
	}

	private void FillGoldenGrubs()
	{
		// Skipped once a grub was collected or is in the world, in Zen mode, or right after a
		// River stage. A Straight or Gap joint searches the chain after it; otherwise the left
		// branch of a left corner or intersection and the right branch of a right corner or
		// intersection are searched.
		if(wasGoldenGrubCollected || wasGoldenGrubSpawned || gameState.ZenModeActive || previousStageBeingGenerated == Stage.River)
			return;
		
		bool didChildSpawnGoldenGrub = false;
		
		// The joint's distance from the world origin is added as the distance still to run before
		// reaching it.
		float distanceToCurrentJoint = currentJointPiece.PlatformTransform.position.magnitude;
		
		if(currentJointPiece.PieceType == PlatformPiece.PlatformType.Straight ||
				currentJointPiece.PieceType == PlatformPiece.PlatformType.Gap)
		{
			didChildSpawnGoldenGrub = CheckSectionForGoldenGrubs(currentJointPiece.NextPiece, distanceToCurrentJoint, true);
		}
		else
		{
			if(currentJointPiece.PieceType == PlatformPiece.PlatformType.Straight ||
					currentJointPiece.PieceType == PlatformPiece.PlatformType.Gap ||
					currentJointPiece.PieceType == PlatformPiece.PlatformType.CornerLeft ||
					currentJointPiece.PieceType == PlatformPiece.PlatformType.Intersection)
			{
				bool leftSpawned = CheckSectionForGoldenGrubs(currentJointPiece.LeftPiece, distanceToCurrentJoint, true);
				if(leftSpawned)
				{
					didChildSpawnGoldenGrub = true;
				}
			}
			
			if(currentJointPiece.PieceType == PlatformPiece.PlatformType.CornerRight ||
					currentJointPiece.PieceType == PlatformPiece.PlatformType.Intersection)
			{
				bool rightSpawned = CheckSectionForGoldenGrubs(currentJointPiece.RightPiece, distanceToCurrentJoint, false);
				if(rightSpawned)
				{
					didChildSpawnGoldenGrub = true;
				}
			}
		}
		
		if(didChildSpawnGoldenGrub)
		{
			wasGoldenGrubSpawned = true;
		}
	}
	
	/// <summary>
	/// Walks the chain, estimating each piece's total distance as distance travelled + the joint's
	/// distance + the distance from the piece before the branch to this piece's exit. The first
	/// piece past goldenGrubDistance with no power-up and no box colliders gets a grub 2 units in
	/// from connection 0, then the walk ends. E.g. 2800 + 150 + 60 = 3010 &gt; 3000.
	/// </summary>
	private bool CheckSectionForGoldenGrubs(PlatformPiece basePlatformPiece, float distanceToCurrentJoint, bool isLeft)
	{
		bool didChildSpawn = false;
		Vector3 originPosition = basePlatformPiece.PreviousPiece.PlatformTransform.position;
		PlatformPiece currentPiece = basePlatformPiece;
		while(currentPiece.NextPiece != null)
		{
			float distanceFromLastPiece = Vector3.Distance(originPosition, currentPiece.ConnectionTransforms[1].position);
			float totalDistanceTravelled = distanceTravelled + distanceToCurrentJoint + distanceFromLastPiece;
			if(totalDistanceTravelled > goldenGrubDistance && currentPiece.AttachedPowerUp == null && currentPiece.BoxColliders.Length == 0)
			{
				didChildSpawn = true;
				
				GameObject goldenGrubGameObject = (GameObject)GameObject.Instantiate(GoldenGrubPrefab);
				goldenGrubGameObject.transform.parent = currentPiece.ConnectionTransforms[0];
				currentPiece.AttachedPowerUp = goldenGrubGameObject.GetComponent<PowerUp>();
				
				Vector3 lowerConnection = currentPiece.ConnectionTransforms[0].localPosition;
				Vector3 upperConnection = currentPiece.ConnectionTransforms[1].localPosition;
				Vector3 firstToSecondDirection = (upperConnection - lowerConnection).normalized;
				
				Vector3 grubPosition = 2f * firstToSecondDirection;
				
				float xRotation = 0f;
				
				if(currentPiece.PieceType == PlatformPiece.PlatformType.Incline ||
					currentPiece.PieceType == PlatformPiece.PlatformType.InclineLedgeLeft ||
					currentPiece.PieceType == PlatformPiece.PlatformType.InclineLedgeRight)
				{
					grubPosition.y += 1f;
					xRotation = -InclineAngle;
				}
				else
				{
					if(previousStageBeingGenerated == Stage.Basejumping)
					{
						if(currentPiece.PieceType == PlatformPiece.PlatformType.BaseJumpStraight ||
								currentPiece.PieceType == PlatformPiece.PlatformType.StraightNoCoins)
						{
							grubPosition.z += 1f;
							xRotation = 90f;
						}
						else
						{
							grubPosition.y = 2.55f;
						}
					}
					else
					{
						grubPosition.y = 2.55f;
					}
				}
				
				goldenGrubGameObject.transform.localPosition = grubPosition;
				goldenGrubGameObject.transform.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
				
				break;
			}
			
			currentPiece = currentPiece.NextPiece;
			
			// Break if there is an environment transition platform since they are temporarily modified and will be destroyed and replaced
			if(currentPiece.NextPiece != null)
			{
				string currentTag = currentPiece.tag;
				if((isFirstIncline && currentTag == "Start") || currentTag == "Enter" || currentTag == "Exit")
					break;	
			}
		}
		
		return didChildSpawn;
	}
	
	/// <summary>
	/// Markers are only placed on the branches of a corner or intersection joint; friends marked on
	/// either branch during this fill are then recorded as displayed.
	/// </summary>
	private void FillDistanceMarkers()
	{
		bool didChildSpawn = false;
		
		float distanceToCurrentJoint = currentJointPiece.PlatformTransform.position.magnitude;
		
		if(currentJointPiece.PieceType == PlatformPiece.PlatformType.CornerLeft ||
				currentJointPiece.PieceType == PlatformPiece.PlatformType.Intersection)
		{
			bool leftSpawned = CheckSectionForDistanceMarkers(currentJointPiece.LeftPiece, distanceToCurrentJoint, true);
			if(leftSpawned)
			{
				didChildSpawn = true;
			}
		}
		
		if(currentJointPiece.PieceType == PlatformPiece.PlatformType.CornerRight ||
				currentJointPiece.PieceType == PlatformPiece.PlatformType.Intersection)
		{
			bool rightSpawned = CheckSectionForDistanceMarkers(currentJointPiece.RightPiece, distanceToCurrentJoint, false);
			if(rightSpawned)
			{
				didChildSpawn = true;
			}
		}
		
		if(didChildSpawn)
		{
			isHighScoreMarkerDisplayed = true;
		}
		
		for(int i = 0; i < friendScores.Count; i++)
		{
			GameWorld.FriendScore score = friendScores[i];
			if(score.tempWasDisplayedLeft || score.tempWasDisplayedRight)
			{
				score.wasDisplayed = true;
			}
		}
	}
	
	/// <summary>
	/// Same distance estimate as the grub search. The longest-run marker goes on the first piece
	/// beyond GameState.LongestRun, once per game; otherwise each friend whose score is passed gets
	/// a marker unless already marked on this branch. After an intersection left and right branches
	/// track friends separately, so each branch can show a friend once.
	/// </summary>
	private bool CheckSectionForDistanceMarkers(PlatformPiece basePlatformPiece, float distanceToCurrentJoint, bool isLeft)
	{
		bool didChildSpawn = false;
		Vector3 originPosition = basePlatformPiece.PreviousPiece.PlatformTransform.position;
		PlatformPiece currentPiece = basePlatformPiece;
		while(currentPiece.NextPiece != null)
		{
			float distanceFromLastPiece = Vector3.Distance(originPosition, currentPiece.ConnectionTransforms[1].position);
			float totalDistanceTravelled = distanceTravelled + distanceToCurrentJoint + distanceFromLastPiece;
			
			if(!isHighScoreMarkerDisplayed && !didChildSpawn && totalDistanceTravelled > gameState.LongestRun
					&& !gameState.ZenModeActive)
			{
				didChildSpawn = true;
				SpawnDistanceMarker(Localization.instance.Get("Generic.LongestRun"), currentPiece);
			}
			else
			{
				for(int i = 0; i < friendScores.Count; i++)
				{
					bool wasDisplayed = false;
					
					if(basePlatformPiece.PreviousPiece.PieceType == PlatformPiece.PlatformType.Intersection)
					{
						if((isLeft && friendScores[i].tempWasDisplayedLeft) ||
								(!isLeft && friendScores[i].tempWasDisplayedRight))
						{
							wasDisplayed = true;
						}
					}
					else
					{
						// Away from an intersection only the left flag is read, and both flags are
						// set together.
						if(friendScores[i].tempWasDisplayedLeft)
						{
							wasDisplayed = true;
						}
					}
					
					if(!wasDisplayed && friendScores[i].alias != null && totalDistanceTravelled > friendScores[i].score
							&& !gameState.ZenModeActive)
					{
						FriendScore score = friendScores[i];
						if(basePlatformPiece.PreviousPiece.PieceType == PlatformPiece.PlatformType.Intersection)
						{
							if(isLeft)
								score.tempWasDisplayedLeft = true;
							else
								score.tempWasDisplayedRight = true;
						}
						else
						{
							score.tempWasDisplayedLeft = true;
							score.tempWasDisplayedRight = true;
						}
						
						SpawnDistanceMarker(friendScores[i].alias, currentPiece);
					}
				}
			}
			
			currentPiece = currentPiece.NextPiece;
			
			// Break if there is an environment transition platform since they are temporarily modified and will be destroyed and replaced
			if(currentPiece.NextPiece != null)
			{
				string currentTag = currentPiece.tag;
				if((isFirstIncline && currentTag == "Start") || currentTag == "Enter" || currentTag == "Exit")
					break;	
			}
		}
		
		return didChildSpawn;
	}
	
	/// <summary>
	/// The marker shows the given title, belongs to the piece so DestroyPlatform destroys it, and
	/// sits 2 units from connection 0 toward connection 1 at height 1.
	/// </summary>
	private void SpawnDistanceMarker(string title, PlatformPiece currentPiece)
	{
		GameObject markerGameObject = (GameObject)GameObject.Instantiate(HighScoreMarkerPrefab);
		markerGameObject.GetComponent<ScoreMarker>().ScoreText.Text = title;
		currentPiece.AddDistanceMarker(markerGameObject);
		markerGameObject.transform.parent = currentPiece.ConnectionTransforms[0];
		
		Vector3 lowerConnection = currentPiece.ConnectionTransforms[0].localPosition;
		Vector3 upperConnection = currentPiece.ConnectionTransforms[1].localPosition;
		Vector3 firstToSecondDirection = (upperConnection - lowerConnection).normalized;
		Vector3 markerPosition = 2f * firstToSecondDirection;
		markerPosition.y = 1f;
			
		markerGameObject.transform.localPosition = markerPosition;
		markerGameObject.transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Follows NextPiece links to the chain's last piece, but stops early at a piece tagged Enter,
	/// Exit or Loading, or Start while isFirstIncline is set, as long as that piece is not already
	/// the last. A null argument is logged.
	/// </summary>
	private PlatformPiece GetEndPiece(PlatformPiece basePlatformPiece)
	{
		if(basePlatformPiece == null)
		{
			Debug.Log("ERROR: piece is null");
		}
		
		PlatformPiece currentPiece = basePlatformPiece;
		while(currentPiece.NextPiece != null)
		{
			currentPiece = currentPiece.NextPiece;
			
			// Break if there is an environment transition platform since they are temporarily modified and will be destroyed and replaced
			if(currentPiece.NextPiece != null)
			{
				string currentTag = currentPiece.tag;
				if((isFirstIncline && currentTag == "Start") || currentTag == "Enter" || currentTag == "Exit" || currentTag == "Loading")
					break;	
			}
		}
		
		return currentPiece;
	}
	
	/// <summary>
	/// A straight built on a turn turns with it: an intersection exit at positive local x gets
	/// index 1 (90°), otherwise 3 (270°); right corners give 1, left corners 3, and every other
	/// base 0.
	/// </summary>
	private int GetRotationIndexForStraightPiece(int transformIndex, PlatformPiece basePlatformPiece)
	{
		int platformRotationIndex = 0;
			
		switch(basePlatformPiece.PieceType)
		{
		case PlatformPiece.PlatformType.Intersection:
			Vector3 childPosition = basePlatformPiece.ConnectionTransforms[transformIndex].localPosition;
			
			if(childPosition.x > 0)
			{
				platformRotationIndex = 1;
			}
			else
			{
				platformRotationIndex = 3;
			}
			break;
		case PlatformPiece.PlatformType.CornerRight:
			platformRotationIndex = 1;
			break;
		case PlatformPiece.PlatformType.CornerLeft:
			platformRotationIndex = 3;
			break;
		}
		
		return platformRotationIndex;
	}
	
	/// <summary>
	/// Returns the first piece spanning world z 0, with connection 0 behind and connection 1 ahead,
	/// or null when none does.
	/// </summary>
	public PlatformPiece GetNearestPlatformToPlayer()
	{
		foreach(Transform childPlatformTransform in platformTransforms)
		{
			PlatformPiece piece = childPlatformTransform.GetComponent<PlatformPiece>();
			
			Vector3 firstConnection = piece.ConnectionTransforms[0].position;
			if(firstConnection.z < 0)
			{
				Vector3 secondConnection = piece.ConnectionTransforms[1].position;
				if(secondConnection.z > 0)
				{
					return piece;
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Positions the world for a revive after a death on deathPlatform: the position of the piece
	/// chosen as nextSafePiece is subtracted from the world so that piece lands at the origin. The
	/// camera first returns to its starting local position.
	/// </summary>
	public void OrientWorldToNextSafePiece(PlatformPiece deathPlatform)
	{
		PlatformPiece nextSafePiece = null;
		
		CameraTransform.localPosition = initialCameraLocalPosition; // in case the player was playing while it was forward
		
		// Forest Empty
		if(deathPlatform.PieceType == PlatformPiece.PlatformType.Straight &&
				deathPlatform.GetComponent<Collider>() == null)
		{
			// A Straight without a Collider is itself the piece to continue from.
			nextSafePiece = deathPlatform;
			worldTransform.position -= nextSafePiece.transform.position;
		}
		// Forest, Incline Intersections
		else if(GetIsTurnPlatform(deathPlatform))
		{
			// On a turn piece the world is turned as if swiped: left by default, right for a right
			// corner or for an intersection on a 50% roll.
			InputManager.SwipeDirection direction = InputManager.SwipeDirection.Left;
			nextSafePiece = deathPlatform.LeftPiece;
			if(deathPlatform.PieceType == PlatformPiece.PlatformType.CornerRight ||
				(deathPlatform.PieceType == PlatformPiece.PlatformType.Intersection &&
					RandomRange(0, 2) == 1))
			{
				direction = InputManager.SwipeDirection.Right;
				nextSafePiece = deathPlatform.RightPiece;
			}
			
			TurnWorld(direction, false);
			worldTransform.position -= nextSafePiece.transform.position;
		}
		// Jungle Ledges
		else if(deathPlatform.PieceType == PlatformPiece.PlatformType.LedgeLeft ||
					deathPlatform.PieceType == PlatformPiece.PlatformType.LedgeRight ||
					deathPlatform.PieceType == PlatformPiece.PlatformType.InclineLedgeLeft ||
					deathPlatform.PieceType == PlatformPiece.PlatformType.InclineLedgeRight)
		{
			// On ledges the world steps forward along z one piece at a time until the next piece
			// is not a ledge.
			nextSafePiece = deathPlatform;
			do
			{
				nextSafePiece = nextSafePiece.NextPiece;
				
				Vector3 currentPosition = worldTransform.position;
				currentPosition.z = worldTransform.position.z - nextSafePiece.transform.position.z;
				worldTransform.position = currentPosition;
			}
			while(nextSafePiece.PieceType == PlatformPiece.PlatformType.LedgeLeft ||
				nextSafePiece.PieceType == PlatformPiece.PlatformType.LedgeRight ||
				nextSafePiece.PieceType == PlatformPiece.PlatformType.InclineLedgeLeft ||
				nextSafePiece.PieceType == PlatformPiece.PlatformType.InclineLedgeRight);
		}
		// Enter gully
		else if(deathPlatform.transform.FindChild("EnterCollider") != null)
		{
			// A gully entry piece runs the gully entry handling and moves on to the next piece.
			OnEnterGully();
			
			nextSafePiece = deathPlatform.NextPiece;
			worldTransform.position -= nextSafePiece.transform.position;
		}
		// Enter incline
		else if(deathPlatform.tag == "Start")
		{
			// An incline start runs the first-incline handling and moves on to the next piece.
			OnEnterInclineStart();
			
			nextSafePiece = deathPlatform.NextPiece;
			worldTransform.position -= nextSafePiece.transform.position;
		}
		// Enter BaseJump
		else if(deathPlatform.tag == "BaseStart")
		{
			// A base-jump start disables its collider 0 and runs the base-jump start with
			// connection 1 as pivot, with no further shift.
			deathPlatform.BoxColliders[0].enabled = false;
			OnExitBaseJumpStart(deathPlatform.ConnectionTransforms[1]);
		}
		// Any piece with no connections
		else
		{
			// Otherwise the next piece is used; in a base jump only its z is removed, keeping the
			// world's x and y.
			nextSafePiece = deathPlatform.NextPiece;
			if(isInBaseJump)
			{
				Vector3 newWorldPosition = new Vector3(0f, 0f, nextSafePiece.transform.position.z);
				worldTransform.position -= newWorldPosition;
			}
			else
			{
				worldTransform.position -= nextSafePiece.transform.position;
			}
		}
	}
	
	
	private void OnSpiritOfAdventureEnabled()
	{
		// Revive: the chase stops and the animals move back; a stored fall speed is restored with
		// a cap 0.1 above it, so speed holds there until another handler changes the cap. Every
		// bridge is then shown.
		areAnimalsChasing = false;
		AnimalsTransform.position = new Vector3(0f, 0f, -10f);
		
		if(preDeathSpeed > 0f)
		{
			currentSpeed = preDeathSpeed;
			currentMaxSpeed = currentSpeed + 0.1f;
			preDeathSpeed = -100f;
		}
		
		ShowBridges(false);
	}
	
	private void OnDeath()
	{
		// Restores a stored fall speed without changing the cap.
		areAnimalsChasing = false;
		AnimalsTransform.position = new Vector3(0f, 0f, -10f);
		
		if(preDeathSpeed > 0f)
		{
			currentSpeed = preDeathSpeed;
			preDeathSpeed = -100f;
		}
	}

	/// <summary>
	/// Unity's int overload excludes max, so RandomRange(0, 3) gives 0, 1 or 2.
	/// </summary>
	private int RandomRange(int min, int max)
	{
		return UnityEngine.Random.Range(min, max);
	}

	/// <summary>
	/// The float overload can return either end.
	/// </summary>
	private float RandomRange(float min, float max)
	{
		return UnityEngine.Random.Range(min, max);
	}
	
	/// <summary>
	/// Score per step is distance × (level + levelOffset), truncated toward zero; e.g. 0.6 at level
	/// 3 gives 0.6 × 13 = 7.8, stored as 7.
	/// </summary>
	private long getScoreIncrease(float displacement, float levelOffset = 10f)
	{
		return (long)(displacement * (gameState.CurrentLevel + levelOffset));
	}
	
	/// <summary>
	/// Static, so it is shared and outlives a game: (currentSpeed - 15) / 20, updated on every
	/// moving step and cleared by StartNewGame.
	/// </summary>
	public static float SpeedRatio = 0f;
}
