using UnityEngine;

/// <summary>
/// A single instance is expected. Awake overwrites the static Instance and AdventurerTransform, and
/// every event below is static, so handlers attached by other code hear whichever adventurer fires.
/// </summary>
public class Adventurer : MonoBehaviour 
{
	/// <summary>
	/// None marks an empty slot in scheduledMovementState, and TurnOffBoost also sets it briefly as
	/// the live state before ResetVehiclesAfterRescue picks the next one. Falling, Crashing and
	/// Dead stop FixedUpdate's steering and jump arc. Running, Jumping, Sliding, MiningCart and
	/// Toboggan accept swipe actions, while InclineSliding, Paragliding, BaseJumping and Swimming
	/// only take controller left and right as steering.
	/// </summary>
	public enum MovementState
	{
		None,
		Running,
		Jumping,
		Sliding,
		InclineSliding,
		Tripping,
		Falling,
		Crashing,
		Dead,
		Paragliding,
		BaseJumping,
		Swimming,
		MiningCart,
		Kayak,
		Toboggan,
		Parachuting,
		Rib,
		SaveMe,
	}
	
	// Events
	public delegate void AdventurerEventHandler();
	/// <summary>
	/// Subscribers attach to these static events without holding a reference to the adventurer. A
	/// C# event can only be invoked inside its declaring class, so the FireEvent helpers below are
	/// how other code raises them.
	/// </summary>
	public static event AdventurerEventHandler beginJump;
	public static event AdventurerEventHandler beginFall;
	public static event AdventurerEventHandler beginCrash;
	/// <summary>
	/// Raised from OnTriggerStay or OnTriggerExit with the left or right swipe locked in while
	/// inside the turn trigger. The direction is None when autorun made the turn. isGully is true
	/// when the turn collider was tagged Gully.
	/// </summary>
	public static event TurnEventHandler beginTurn;
	public delegate void TurnEventHandler(InputManager.SwipeDirection direction, bool isGully);
	/// <summary>
	/// Raised for any trigger whose tag matches no case in OnTriggerEnter. It carries the
	/// PlatformPiece found by GetPlatformPiece, which is null when neither the collider nor its
	/// parents have one.
	/// </summary>
	public static event PlatformEventHandler enterTurnTrigger;
	public delegate void PlatformEventHandler(PlatformPiece platform);
	public static event AdventurerEventHandler enterSlideBox;
	public static event AdventurerEventHandler enterTunnelBox;
	public static event AdventurerEventHandler enterInclineStart;
	/// <summary>
	/// Carries the incline start collider's child named Connection1, passed on as null when
	/// FindChild finds no such child.
	/// </summary>
	public static event InclineEventHandler exitInclineStart;
	public delegate void InclineEventHandler(Transform pivotTransform);
	/// <summary>
	/// Carries the incline end collider's child named Connection0, found the same way.
	/// </summary>
	public static event InclineEventHandler enterInclineEnd;
	public static event AdventurerEventHandler enterBaseJumpStart;
	public static event InclineEventHandler exitBaseJumpStart;
	public static event InclineEventHandler enterBaseJumpEnd;
	public static event InclineEventHandler exitBaseJumpEnd;
	public static event AdventurerEventHandler enterRiverStart;
	public static event AdventurerEventHandler exitRiverStart;
	public static event AdventurerEventHandler enterRiverEnd;
	public static event AdventurerEventHandler enterLoadingGap;
	public static event AdventurerEventHandler enterGully;
	public static event AdventurerEventHandler exitGully;
	public static event AdventurerEventHandler enterDivider;
	public static event AdventurerEventHandler exitDivider;
	public static event AdventurerEventHandler beginTrip;
	public static event AdventurerEventHandler beginEaten;
	/// <summary>
	/// magnetEnabled fires on every magnet pickup. magnetDisabled fires only when Update finishes
	/// the two-second shrink, not when TurnOffMagnet starts it.
	/// </summary>
	public static event AdventurerEventHandler magnetEnabled;
	public static event AdventurerEventHandler magnetDisabled;
	/// <summary>
	/// isParaglider is true for head-start launches from the trigger buttons, and false for boost
	/// pickups and the one-second boost after a chopper rescue. boostFading follows when
	/// TurnOffBoost runs, and boostDisabled follows when Update ends the fade.
	/// </summary>
	public static event ParagliderEventHandler boostEnabled;
	public delegate void ParagliderEventHandler(bool isParaglider);
	public static event AdventurerEventHandler boostFading;
	public static event AdventurerEventHandler boostDisabled;
	/// <summary>
	/// Raised by the chopper rescue in OnDeath, by OnKeepRunningVideoWatched and by GameOver, so on
	/// its own it does not mean the run has ended.
	/// </summary>
	public static event AdventurerEventHandler death;
	public static event AdventurerEventHandler spiritOfAdventureEnabled;
	public static event AdventurerEventHandler flareEnabled;
	public static event UtilityEventHandler utilityUpdated;
	public delegate void UtilityEventHandler(StoreItem.Utility utility);
	/// <summary>
	/// Fired after every assignment this class makes to movementState, including repeats of the
	/// same state, such as BeginSlide while already sliding or BeginRunning while already running.
	/// </summary>
	public static event MovementStateEventHandler movementStateChanged;
	public delegate void MovementStateEventHandler(MovementState newState);
	/// <summary>
	/// Raised when a Deadly tree or rock-arch obstacle is smashed with a hatchet or Hercules charge
	/// instead of causing a crash.
	/// </summary>
	public static event PlatformEventHandler platformBroken;
	public static event AdventurerEventHandler IsBuyCoins;
	public static event AdventurerEventHandler IsBuyGroubs;

	/// <summary>
	/// Each helper checks for subscribers first, because invoking a C# event with no handlers
	/// attached throws a NullReferenceException.
	/// </summary>
	public static void FireEventBeginTurn(InputManager.SwipeDirection direction, bool isGully)
	{
		if (beginTurn != null) beginTurn(direction, isGully);
	}
	
	public static void FireEventBeginJump()
	{
		if (beginJump != null) beginJump();
	}
	
	public static void FireEventBeginFall()
	{
		if (beginFall != null) beginFall();
	}
	
	public static void FireEventBeginCrash()
	{
		if (beginCrash != null) beginCrash();
	}
	
	public static void FireEventEnterTurnTrigger(PlatformPiece platform)
	{
		if (enterTurnTrigger != null) enterTurnTrigger(platform);
	}
	
	public static void FireEventEnterSlideBox()
	{
		if (enterSlideBox != null) enterSlideBox();
	}
	
	public static void FireEventEnterTunnelBox()
	{
		if (enterTunnelBox != null) enterTunnelBox();
	}
	
	public static void FireEventEnterInclineStart()
	{
		if (enterInclineStart != null) enterInclineStart();
	}
	
	public static void FireEventExitInclineStart(Transform pivotTransform)
	{
		if (exitInclineStart != null) exitInclineStart(pivotTransform);
	}
	
	public static void FireEventEnterInclineEnd(Transform pivotTransform)
	{
		if (enterInclineEnd != null) enterInclineEnd(pivotTransform);
	}
	
	public static void FireEventEnterBaseJumpStart()
	{
		if (enterBaseJumpStart != null) enterBaseJumpStart();
	}
	
	public static void FireEventExitBaseJumpStart(Transform pivotTransform)
	{
		if (exitBaseJumpStart != null) exitBaseJumpStart(pivotTransform);
	}
	
	public static void FireEventEnterBaseJumpEnd(Transform pivotTransform)
	{
		if (enterBaseJumpEnd != null) enterBaseJumpEnd(pivotTransform);
	}
	
	public static void FireEventExitBaseJumpEnd(Transform pivotTransform)
	{
		if (exitBaseJumpEnd != null) exitBaseJumpEnd(pivotTransform);
	}
	
	public static void FireEventEnterRiverStart()
	{
		if (enterRiverStart != null) enterRiverStart();
	}
	
	public static void FireEventExitRiverStart()
	{
		if (exitRiverStart != null) exitRiverStart();
	}
	
	public static void FireEventEnterRiverEnd() 
	{
		if (enterRiverEnd != null) enterRiverEnd();
	}
	
	public static void FireEventEnterLoadingGap()
	{
		if (enterLoadingGap != null) enterLoadingGap();
	}
	
	public static void FireEventEnterGully()
	{
		if (enterGully != null) enterGully();
	}
	
	public static void FireEventExitGully()
	{
		if (exitGully != null) exitGully();
	}
	
	public static void FireEventEnterDivider()
	{
		if (enterDivider != null) enterDivider();
	}
	
	public static void FireEventExitDivider()
	{
		if (exitDivider != null) exitDivider();
	}
	
	public static void FireEventBeginTrip()
	{
		if (beginTrip != null) beginTrip();
	}
	
	public static void FireEventBeginEaten()
	{
		if (beginEaten != null) beginEaten();
	}
	
	public static void FireEventMagnetEnabled()
	{
		if (magnetEnabled != null) magnetEnabled();
	}
	
	public static void FireEventMagnetDisabled()
	{
		if (magnetDisabled != null) magnetDisabled();
	}
	
	public static void FireEventBoostEnabled(bool isParaglider)
	{
		if (boostEnabled != null) boostEnabled(isParaglider);
	}
	
	public static void FireEventBoostFading()
	{
		if (boostFading != null) boostFading();
	}
	
	public static void FireEventBoostDisabled()
	{
		if (boostDisabled != null) boostDisabled();
	}
	
	public static void FireEventDeath()
	{
		if (death != null) death();
	}
	
	public static void FireEventSpiritOfAdventureEnabled()
	{
		if (spiritOfAdventureEnabled != null) spiritOfAdventureEnabled();
	}
	
	public static void FireEventFlareEnabled()
	{
		if (flareEnabled != null) flareEnabled();
	}
	
	public static void FireEventUtilityUpdated(StoreItem.Utility utility) 
	{
		if (utilityUpdated != null) utilityUpdated(utility);
	}
	
	public static void FireEventMovementStateChanged(MovementState newState)
	{
		if (movementStateChanged != null) movementStateChanged(newState);
	}
	
	public static void FireEventPlatformBroken(PlatformPiece brokenPlatform) 
	{
		if (platformBroken != null) platformBroken(brokenPlatform);
	}
	
	public static void FireEventIsBuyCoinsPressed()
	{
		if (IsBuyCoins != null) IsBuyCoins();
	}
	
	public static void FireEventIsBuyGroubsPressed()
	{
		if (IsBuyGroubs != null) IsBuyGroubs();
	}
	
	// Constants
	public const float TripFrameTime = 15;
	
	/// <summary>
	/// Length in seconds of one jump arc in UpdateJump. A double jump, queued jump or queued slide
	/// is only accepted after half of it, 0.425 s.
	/// </summary>
	private const float JumpTime = 0.85f;
	
	/// <summary>
	/// World height at the top of the arc. UpdateJump's normalised height peaks at 1 halfway
	/// through, giving y = 2.
	/// </summary>
	private const float JumpHeight = 2;

	/// <summary>
	/// Seconds before OnSlidingComplete returns a swipe slide to running. Each new down swipe
	/// restarts the wait.
	/// </summary>
	private const float SlideTime = 1;
	
	/// <summary>
	/// Outside base jumping, the filtered x reading is divided by this to get the sideways ratio,
	/// so a reading of 0.3182 puts the character at maxHorizontalOffset. Under the normal clamp of
	/// 0.175 the ratio tops out near 0.55, which is about 1.1 units at an offset limit of 2.
	/// </summary>
	private const float MaxHorizontalAccelerometerDelta = 0.3182f;
	
	private const float MaxNormalHorizontalOffset = 2;
	
	private const float MaxBaseJumpHorizontalOffset = 3;

	/// <summary>
	/// A vertical ratio of ±1 maps to ±1.5 units. Only base jumping has a non-zero vertical clamp,
	/// so in every other mode UpdateAccelerometer writes y = 0 each step before UpdateJump raises
	/// it.
	/// </summary>
	private const float MaxVerticalOffset = 1.5f;
	
	/// <summary>
	/// The run clip's speed is lerped between these by GameWorld.SpeedRatio in FixedUpdate. A ratio
	/// of 0.5 gives 1.15.
	/// </summary>
	private const float MinRunAnimationSpeed = 0.95f;
	
	private const float MaxRunAnimationSpeed = 1.35f;
	
	/// <summary>
	/// Seconds over which Update shrinks magnet particles and fades boost particles to transparent
	/// after their timers end.
	/// </summary>
	private const float PowerUpFadeTime = 2;
	
	/// <summary>
	/// Compared with lifetime totals in GameOver. The jump and slide objectives need strictly more
	/// than their threshold, while the double-jump ones are earned at the threshold itself.
	/// </summary>
	private const int JumpCountObjective = 500;
	
	private const int SlideCountObjective = 500;
	
	private const int DoubleJumpCountObjective1 = 100;
	
	private const int DoubleJumpCountObjective2 = 500;
	
	private const int AlligatorJumpCountObjective1 = 100;
	
	private const int AlligatorJumpCountObjective2 = 500;
	
	/// <summary>
	/// Box shapes the Begin methods swap in. Standing is 1.75 tall with its centre raised 0.875, so
	/// its base sits at the origin. Sliding shrinks it to a 0.5 cube centred on the origin, putting
	/// its top at 0.25 instead of 1.75. The paraglider shape is a 5×3×2 box.
	/// </summary>
	private static Vector3 NormalColliderCenter = new Vector3(0, 0.875f, 0);
	
	private static Vector3 NormalColliderSize = new Vector3(0.5f, 1.75f, 0.5f);
	
	private static Vector3 SlidingColliderCenter = new Vector3(0, 0, 0);
	
	private static Vector3 SlidingColliderSize = new Vector3(0.5f, 0.5f, 0.5f);
	
	private static Vector3 ParagliderColliderCenter = new Vector3(0, 0, 0);
	
	private static Vector3 ParagliderColliderSize = new Vector3(5, 3, 2);
	
	/// <summary>
	/// Each steering mode is a centre and a half-width per axis. UpdateAccelerometer clamps the raw
	/// reading into centre ± delta before filtering, and a y half-width of 0 pins vertical input at
	/// the centre.
	/// </summary>
	private static Vector2 NormalAccelerometerCenter = Vector2.zero;
	
	/// <summary>
	/// DivR uses +0.9 and DivL negates it. With the 0.15 divider half-width, the filtered x on the
	/// right settles between 0.75 and 1.05, which the 0.3182 divisor turns into sideways offsets of
	/// about 4.7 to 6.6 units.
	/// </summary>
	private static Vector2 DividerAccelerometerCenter = new Vector2(0.9f, 0);
	
	private static Vector2 BaseJumpAccelerometerCenter = Vector2.zero;
	
	private static Vector2 RiverAccelerometerCenter = Vector2.zero;
	
	private static Vector2 NormalAccelerometerDelta = new Vector2(0.175f, 0);
	
	private static Vector2 DividerAccelerometerDelta = new Vector2(0.15f, 0);
	
	/// <summary>
	/// The only mode with vertical freedom: x may swing ±0.175 and y ±0.1 around zero, each mapped
	/// to a full ±1 ratio.
	/// </summary>
	private static Vector2 BaseJumpAccelerometerDelta = new Vector2(0.175f, 0.1f);
	
	/// <summary>
	/// Equal to MaxHorizontalAccelerometerDelta, so full tilt in the river reaches exactly the ±2
	/// offset limit.
	/// </summary>
	private static Vector2 RiverAccelerometerDelta = new Vector2(0.3182f, 0);
	
	/// <summary>
	/// Magnet duration in seconds, indexed by GameState.CoinMagnetLevel, so only levels 0 to 10 are
	/// valid. For example, level 0 gives 0 seconds, level 3 gives 15 and level 4 gives 20.
	/// </summary>
	private static float[] MagnetDurations = { 0, 10, 12.5f, 15, 20, 20, 22.5f, 25, 27.5f, 30, 30 };
	
	/// <summary>
	/// Set as the clamp half-width at DivStart while the centre is still 0. The reading may then
	/// range ±1.15, letting the filtered x travel toward the ±0.9 divider centre before DivL or
	/// DivR narrows the window.
	/// </summary>
	private static Vector2 DividerExtraHorizontalOffset = new Vector2(1.15f, 0);
	
	// Serialized Fields
	public Animation cameraAnimation;
	
	public ParticleSystem DustParticleSystem;
	
	public ParticleSystem SnowParticleSystem;
	
	public ParticleSystem LandParticleSystem;
	
	public ParticleSystem[] JetpackParticleSystems;
	
	/// <summary>
	/// Enabled together with the magnet particles on pickup. It is disabled when the fade ends, on
	/// Reset and after a chopper rescue.
	/// </summary>
	public GameObject MagnetTriggerGameObject;
	
	public GameObject MagnetParticleGameObject;
	
	/// <summary>
	/// Reset parents this and the magnet particle object to a spine bone of the rig, and
	/// DetatchObjects unparents both.
	/// </summary>
	public GameObject BoostParticleGameObject;
	
	public Transform BoostTransform;
	
	/// <summary>
	/// TurnOnBoost moves the mesh to this transform's world position before parenting the mesh to
	/// the paraglider.
	/// </summary>
	public Transform ParagliderSitTransform;
	
	public GameObject ParagliderGameObject;
	
	public GameObject[] GryllsMeshes;
	
	public GameObject[] RocketBoots;
	
	public GameObject[] RocketBootLeftFlames;
	
	public GameObject[] RocketBootRightFlames;
	
	public SkinnedMeshRenderer[] GryllsRenderers;
	
	public Material[] GryllsInitialMaterials;
	
	/// <summary>
	/// Swapped onto the mesh, and onto the jetpack if present, for the ghost run in
	/// GameState_UsePrpo. Reset puts the initial materials back.
	/// </summary>
	public Material GhostMaterial;
	
	public Chopper chopper;
	
	public GameObject Torch;

	/// <summary>
	/// Shown and opened at BaseEnd. Its close clip runs at double speed, and HideParachute hides it
	/// 0.5 s after EndParachuting.
	/// </summary>
	public GameObject ParachuteMesh;
	
	public GameObject Surfboard;
	
	public GameObject[] MarathonNumbers;
	
	/// <summary>
	/// SetParachuteTextures writes into this renderer's shared material, so every renderer using
	/// that material shows the same flag texture.
	/// </summary>
	public Renderer ParachuteRenderer;

	public Texture[] ParachuteTextures;

	/// <summary>
	/// Shown by ShowSpeedLines 0.25 s after a base jump starts, and hidden at BaseEnd and on Reset.
	/// </summary>
	public GameObject SpeedLines;
	
	public Material darkerMaterial;
	
	// Main audio
	public AudioClip SndSfxBoostStart;
	/// <summary>
	/// Single clips either go to AudioMgr for one-shot playback or are assigned to the looping
	/// sources in SfxLoopsSetup. The array fields are handed whole to AudioMgr's PlayAtVolume or
	/// PlayVO.
	/// </summary>
	public AudioClip SndSfxBoostEnd;
	public AudioClip SndSfxChopperStart;
	public AudioClip SndSfxChopperEnd;
	public AudioClip SndSfxChuteOpen;
	public AudioClip SndSfxChuteClose;
	public AudioClip[] SndSfxCrash;
	public AudioClip SndSfxDoubleJump;
	public AudioClip SndSfxEagle;
	public AudioClip SndSfxFlip;
	public AudioClip SndSfxGliderLoop;
	public AudioClip SndSfxGliderStart;
	public AudioClip SndSfxGliderStop;
	public AudioClip SndSfxJetpackJump;
	public AudioClip SndSfxJetpackLoop;
	public AudioClip SndSfxJetpackSlide;
	public AudioClip SndSfxLand;
	public AudioClip SndSfxMagnetStart;
	public AudioClip SndSfxMagnetLoop;
	public AudioClip SndSfxMagnetEnd;
	public AudioClip SndSfxMineCartLoop;
	public AudioClip SndSfxMineCartBreak;
	public AudioClip[] SndSfxPaddle;
	public AudioClip SndSfxSlideLoop;
	public AudioClip[] SndSfxSlide;
	public AudioClip[] SndSfxSwim;
	public AudioClip SndSfxRibLoop;
	public AudioClip SndSfxRiverEnter;
	public AudioClip SndSfxRiverExit;
	public AudioClip SndSfxRiverLoop;
	public AudioClip[] SndSfxTrip;
	public AudioClip[] SndSfxTripBear;
	public AudioClip SndSfxWind;
	
	// Main VO
	public AudioClip SndVoAwesome;
	/// <summary>
	/// Voice clips. Most are played with a random chance or on landing, jumping, falling and
	/// crashing.
	/// </summary>
	public AudioClip SndVoBoost;
	public AudioClip[] SndVoCrash;
	public AudioClip[] SndVoCollect;
	public AudioClip[] SndVoGood;
	public AudioClip[] SndVoFall;
	public AudioClip[] SndVoHurt;
	public AudioClip[] SndVoJump;
	public AudioClip SndVoLand;
	public AudioClip SndVoSprint;
	public AudioClip[] SndVoTrip;
	public AudioClip[] SndVoTrip2;
	
	/// <summary>
	/// Static copy of this component's transform, set in Awake and exposed through
	/// AdventurerTransform for code without a reference to the instance.
	/// </summary>
	private static Transform adventurerTransform;
	
	/// <summary>
	/// Clip names looked up on the mesh's Animation component. Reset reads the states for run,
	/// flip, trip and all five base-jump clips on every character, and slideleft and slideright on
	/// all characters except 6, so the loaded mesh must contain each of these.
	/// </summary>
	private const string flipString = "flip";
	
	private const string jumpString = "jump";

	private const string runString = "run";

	private const string slideEnterString = "slideenter";

	private const string slideString = "slide";
	
	private const string slideLeftString = "slideleft";

	private const string slideRightString = "slideright";
	
	/// <summary>
	/// The four tilt clips play on layer 2 over basejumping on layer 1. UpdateAccelerometer sets
	/// their weights from the steering ratios each step.
	/// </summary>
	private const string baseJumpLeftString ="tiltleft";
	
	private const string baseJumpRightString ="tiltright";
	
	private const string baseJumpForwardString = "tiltforward";
	
	private const string baseJumpBackwardString = "tiltbackward";
	
	private const string baseJumpCenterString = "basejumping";
	
	/// <summary>
	/// Assumes one filter step every 1/60 s, matching a FixedUpdate call per step.
	/// </summary>
	private const float AccelerometerUpdateInterval = 1.0f / 60.0f;
	
	private const float LowPassKernelWidthInSeconds = 0.17f;
   	   	
	/// <summary>
	/// (1/60) / 0.17 ≈ 0.098, so each call moves the filtered reading about 9.8% of the way to the
	/// clamped input. For example, a step from 0 to 0.175 reaches about 0.16 after 25 calls.
	/// </summary>
	private const float LowPassFilterFactor = AccelerometerUpdateInterval / LowPassKernelWidthInSeconds;
	   	
    private static Adventurer instance;

	/// <summary>
	/// Loaded from Resources in Start, and also settable through AdventurerMeshPrefab. It must be
	/// set before Reset's first LoadMesh instantiates it.
	/// </summary>
	private GameObject adventurerMeshPrefab;
	
    /// <summary>
    /// Instantiated once by LoadMesh and kept across Resets, because LoadMesh only creates a mesh
    /// while this is null.
    /// </summary>
    private AdventurerMesh adventurerMesh;

	private Animation adventurerAnimation;

    /// <summary>
    /// Cached by Reset and set to layer 2. FixedUpdate drives its speed, crashes set it to 0, and
    /// the chopper rescue restores it to 1.
    /// </summary>
    private AnimationState runAnimationState;

    private AnimationState slideRightAnimationState;
	
    private AnimationState slideLeftAnimationState;

    private AnimationState baseJumpLeftAnimationState;

    private AnimationState baseJumpRightAnimationState;

    private AnimationState baseJumpForwardAnimationState;
	
    private AnimationState baseJumpBackwardAnimationState;

    private AnimationState baseJumpCenterAnimationState;

    /// <summary>
    /// Length of the trip clip, read in Reset. BeginTrip waits this long before OnTrippingComplete.
    /// </summary>
    private float tripAnimationLength;
	
    private Rigidbody adventurerRigidbody;

    private BoxCollider adventurerCollider;

    private ParticleSystem currentParticleSystem;

    /// <summary>
    /// The first left or right swipe made inside a turn trigger. Later swipes do not replace it,
    /// and entering or leaving a turn trigger resets it to None.
    /// </summary>
    private InputManager.SwipeDirection lastSwipeDirection = InputManager.SwipeDirection.None;

    private Vector3 lowPassAcceleration = Vector3.zero;

    /// <summary>
    /// Built at BaseStart from the tilt held at that moment. It is applied to device tilt only
    /// while base jumping.
    /// </summary>
    private Matrix4x4 calibrationMatrix = Matrix4x4.identity;

    /// <summary>
    /// Seconds into the current jump arc, read by UpdateJump and by the half-jump checks in
    /// OnUpDesired and OnDownDesired. BeginSlide, BeginInclineSlide, BeginBaseJump and
    /// BeginSwimming also zero it.
    /// </summary>
    private float timer;
	
	private float magnetFadeTimer;
	
    private float boostFadeTimer;
	
    private bool isInsideTurnTrigger;
	
    /// <summary>
    /// True from entering BaseStart until OnExitBaseJumpStart, and during that window BeginJump
    /// always plays the flip clip.
    /// </summary>
    private bool isInForcedFlipTrigger;
	
    /// <summary>
    /// State to enter when the current jump lands. None means nothing is queued, and UpdateJump
    /// clears it on every landing.
    /// </summary>
    private MovementState scheduledMovementState = MovementState.None;
	
    /// <summary>
    /// Per-run count added to GameState.TotalJumps in GameOver. ResetWorldAndCharacterBeforeRescue
    /// carries it across the Reset inside a rescue.
    /// </summary>
    private int jumpCount;
	
    private int slideCount;
	
    /// <summary>
    /// True for 15 seconds after a trip. A second trip inside that window leads to BeginTripCrash.
    /// </summary>
    private bool isCloseToAnimal;
	
    /// <summary>
    /// Set by an incline Start trigger and cleared by End, Exit or a full Reset. It is preserved
    /// through rescues, so ResetVehiclesAfterRescue can put the character back on the slope.
    /// </summary>
    private bool isInIncline;
	
    /// <summary>
    /// While true, Deadly, Gap, Trip and Slide triggers are ignored and turn triggers turn on their
    /// own. Boosts, vehicles, toboggans and the ghost run set it, and the Exit and leave handlers
    /// reset it to isBoostEnabled unless a ghost run is active.
    /// </summary>
    private bool isAutorunEnabled;
	
    private bool isMagnetFading;
	
    private bool isBoostFading;
	
    /// <summary>
    /// False from Reset until the 4-second intro ends or a rescue path sets it. While false, swipes
    /// and steering are ignored.
    /// </summary>
    private bool isControllable;
	
    /// <summary>
    /// Set when any swipe arrives from a controller. It then routes steering through the key and
    /// stick branch of UpdateAccelerometer. Rescues preserve it, and only a full Reset clears it.
    /// </summary>
    private bool isUsingController;
	
    private bool isInMiningCart;
	
    private bool isInToboggan;
	
    private bool isInKayak;
	
    private bool isInRib;
	
    private Transform currentMeshTransform;
	
    /// <summary>
    /// The piece where the last death or turn happened. Recovery reorients the world from it and
    /// inspects it to choose the vehicle to resume.
    /// </summary>
    private PlatformPiece deathPlatformPiece;
	
    /// <summary>
    /// Key and stick steering value nudged by 0.05 per step. After clamping, it is overwritten with
    /// the final clamped reading, so the next nudge starts from inside the window.
    /// </summary>
    private Vector3 controllerAcceleration = Vector3.zero;
	
    /// <summary>
    /// Set by controller left and right swipes and cleared only by the opposite swipe or Reset. A
    /// single swipe therefore keeps pushing the steering value every step until it hits the clamp.
    /// </summary>
    private bool isLeftStickPressed;
	
    private bool isRightStickPressed;
	
    /// <summary>
    /// Blocks a second double jump in the same arc. Every landing and every BeginJump clears it.
    /// </summary>
    private bool isDoubleJumping;

    private bool isSpiritOfAdventureActive;

    private bool isBoostEnabled;

    private bool isResettingAfterRecovery;

    /// <summary>
    /// Set on leaving BaseStart and cleared at BaseEnd. Rescues preserve it so
    /// ResetVehiclesAfterRescue can restart the base jump.
    /// </summary>
    private bool isInBasejump;

    private bool isInRiver;
	
	/// <summary>
	/// Checked by the left and right trigger handlers to launch a paraglider head start instead of
	/// requesting the chopper. Reset clears both flags.
	/// </summary>
	public bool hasParagliderAvailable;
	
	public bool hasSuperParagliderAvailable;
	
	/// <summary>
	/// Current steering window and offset limit. Reset and the DivEnd, RiverEnd and EndParachuting
	/// handlers restore the normal values, while divider, river and base-jump triggers swap in
	/// their own.
	/// </summary>
	private Vector2 accelerometerCenter = Vector2.zero;
	
	private Vector2 accelerometerMaxDelta;
	
	private Vector3 maxOffset;
	
	private float maxHorizontalOffset;

	/// <summary>
	/// Smoothed change in filtered x per step, used only for the lean angle.
	/// </summary>
	private float lowPassAccelerationDelta;

	private ParticleSystem[] magnetParticleSystems;
	
	private ParticleSystem[] boostParticleSystems;
	
	/// <summary>
	/// Start-up particle sizes of the magnet effect. The fade scales from them and a new pickup
	/// restores them.
	/// </summary>
	private float[] magnetStartSizes;
	
	/// <summary>
	/// Built in Reset rather than Awake because its target depth depends on equipped gear and
	/// character.
	/// </summary>
	private TweenConfig enterRiverTweenConfig;
	
	private TweenConfig exitRiverTweenConfig;
	
	private TweenConfig spiritOfAdventureTweenConfig;
	
	private MusicManager MusicMgr;
	
	private AudioSource jetpackAudioSource;
	private AudioSource magnetAudioSource;
	private AudioSource slideAudioSource;
	private AudioSource gliderAudioSource;
	/// <summary>
	/// Public, so outside code can read or set it directly. Assignments made there do not fire
	/// movementStateChanged.
	/// </summary>
	public  MovementState movementState = MovementState.Running;
	private AudioSource menuMusicAudioSource;
	private AudioSource parachuteAudioSource;
	private AudioSource riverAudioSource;
	private AudioSource minecartAudioSource;
	private AudioSource ribAudioSource;
	
    public static Transform AdventurerTransform { get { return adventurerTransform; } }

    public static Adventurer Instance { get { return instance; } }

    public bool IsAutorunEnabled { get { return isAutorunEnabled; } }

    public bool IsSpiritOfAdventureActive { get { return isSpiritOfAdventureActive; } }

    /// <summary>
    /// Must hold a prefab with an AdventurerMesh component before the first Reset, because LoadMesh
    /// instantiates it and reads that component.
    /// </summary>
    public GameObject AdventurerMeshPrefab {
		get { return adventurerMeshPrefab; }
		set { adventurerMeshPrefab = value; }
	}
	
    public AdventurerMesh CurrentAdventurerMesh {
		get { return adventurerMesh; }
		set { adventurerMesh = value; }
	}

    public bool IsBoostEnabled { get { return isBoostEnabled; } }

    public bool IsInBaseJump { get { return isInBasejump; } }

    /// <summary>
    /// Handlers attach here and detach in OnDisable in the same order, so a disabled adventurer
    /// stops reacting to input, power-ups, chopper state, loading and save-me events.
    /// </summary>
    void OnEnable()
    {
        InputManager.swipeDetected += OnSwipe;
        InputManager.leftTriggerPressed += OnLeftTriggerPressed;
        InputManager.rightTriggerPressed += OnRightTriggerPressed;
        PowerUp.Collected += OnPowerUpCollected;
        Chopper.StateChange += OnChopperStateChange;
        BackgroundLoader.loadingComplete += OnBackgroundLoadingComplete;
        GameState.SaveMe += HandleSaveMe;
        GameState.SaveMeCanceled += HandleSaveMeCanceled;
        GameState.UsePrpo += GameState_UsePrpo;
    }

    void OnDisable()
    {
        InputManager.swipeDetected -= OnSwipe;
        InputManager.leftTriggerPressed -= OnLeftTriggerPressed;
        InputManager.rightTriggerPressed -= OnRightTriggerPressed;
        PowerUp.Collected -= OnPowerUpCollected;
        Chopper.StateChange -= OnChopperStateChange;
        BackgroundLoader.loadingComplete -= OnBackgroundLoadingComplete;
        GameState.SaveMe -= HandleSaveMe;
        GameState.SaveMeCanceled -= HandleSaveMeCanceled;
        GameState.UsePrpo -= GameState_UsePrpo;
    }

    /// <summary>
    /// Needs an object tagged AudioListener in the scene carrying both an AudioSource and a
    /// MusicManager, because both lookups dereference the result directly.
    /// </summary>
    void Awake()
	{
        adventurerTransform = transform;
        instance = this;
        adventurerRigidbody = GetComponent<Rigidbody>();
        adventurerCollider = GetComponent<BoxCollider>();

        // Eight extra AudioSources are added, one per looping sound, so the loops can play at the
        // same time and stop independently. Seven get their clips in SfxLoopsSetup, and the
        // jetpack source is set up in StartJetpack.
        jetpackAudioSource = gameObject.AddComponent<AudioSource>();
        magnetAudioSource = gameObject.AddComponent<AudioSource>();
        slideAudioSource = gameObject.AddComponent<AudioSource>();
        gliderAudioSource = gameObject.AddComponent<AudioSource>();
        parachuteAudioSource = gameObject.AddComponent<AudioSource>();
        riverAudioSource = gameObject.AddComponent<AudioSource>();
        minecartAudioSource = gameObject.AddComponent<AudioSource>();
        ribAudioSource = gameObject.AddComponent<AudioSource>();
        menuMusicAudioSource = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<AudioSource>();
        SfxLoopsSetup();

        MusicMgr = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<MusicManager>();
        // Tweens the mesh back to local zero, used at RiverEnd to lift it out of the water over
        // 0.25 s.
        exitRiverTweenConfig = new TweenConfig().localPosition(Vector3.zero, false, true, false).setEaseType(EaseType.CubicOut);
		// Same blue as the ghost tint set in GameState_UsePrpo but with alpha 0, so
		// BeginSpiritFade fades the ghost out without changing its hue.
		spiritOfAdventureTweenConfig= new TweenConfig().materialColor(new Color(0.5529412f, 0.8862745f, 1.0f, 0.0f), MaterialColorType.Color, false).setEaseType(EaseType.Linear);
	}

    /// <summary>
    /// Runs after Awake. It caches the particle systems and loads this character's mesh prefab,
    /// which Reset then needs.
    /// </summary>
    void Start()
    {
        magnetParticleSystems = MagnetParticleGameObject.GetComponentsInChildren<ParticleSystem>();
        boostParticleSystems = BoostParticleGameObject.GetComponentsInChildren<ParticleSystem>();
        magnetStartSizes = new float[magnetParticleSystems.Length];
        for (int i = 0; i < magnetParticleSystems.Length; i++)
        {
            // Original sizes are kept so the magnet fade can scale from them and a later pickup
            // can restore them.
            magnetStartSizes[i] = magnetParticleSystems[i].startSize;
        }
        int currentCharacter = GameState.Instance.CurrentCharacter;
        // For character 3 this is the resource named AdventurerMesh-3. Resources.Load returns null
        // when no such asset exists, and the as-cast keeps it null.
        string res = "AdventurerMesh-" + currentCharacter;
        adventurerMeshPrefab = Resources.Load(res) as GameObject;
    }

    /// <summary>
    /// Returns the character to the start of a run. It cancels every pending Invoke, zeroes
    /// position and velocity, clears every state flag and restores the normal steering window. It
    /// then sets up the mesh for the current character and gear, rebinds the animation states and
    /// finishes in BeginRunning. On a fresh start it also loads the mesh and queues
    /// OnIntroCinematicComplete for 4 seconds later. During a recovery isResettingAfterRecovery
    /// skips both, and the caller restores the counters and location flags this wipes.
    /// </summary>
    public void Reset()
    {
        // Cancels every Invoke on this component, including magnet and boost off timers, slide and
        // trip completions, the animal cooldown and the ghost run's crash. Nothing queued before a
        // rescue fires after it.
        CancelInvoke();
        gameObject.SetActiveRecursively(true);
        // Gravity stays off while running, and only BeginFall turns it on.
        adventurerRigidbody.useGravity = false;
        adventurerRigidbody.velocity = Vector3.zero;
        adventurerTransform.parent = null;
        adventurerTransform.position = Vector3.zero;
        adventurerTransform.rotation = Quaternion.identity;
        adventurerCollider.enabled = true;
        jumpCount = 0;
        slideCount = 0;
        isInIncline = false;
        isControllable = false;
        isUsingController = false;
        isInMiningCart = false;
        isInToboggan = false;
        isInKayak = false;
        isInRib = false;
        isInsideTurnTrigger = false;
        isInForcedFlipTrigger = false;
        isCloseToAnimal = false;
        isAutorunEnabled = false;
        magnetFadeTimer = 0;
        boostFadeTimer = 0;
        isBoostFading = false;
        isMagnetFading = false;
        controllerAcceleration = Vector3.zero;
        isLeftStickPressed = false;
        isRightStickPressed = false;
        isDoubleJumping = false;
        isSpiritOfAdventureActive = false;
        isBoostEnabled = false;
        accelerometerCenter = NormalAccelerometerCenter;
        accelerometerMaxDelta = NormalAccelerometerDelta;
        maxHorizontalOffset = MaxNormalHorizontalOffset;
        hasParagliderAvailable = false;
        hasSuperParagliderAvailable = false;
        isInBasejump = false;
        isInRiver = false;
        lowPassAcceleration = Vector3.zero;
        lowPassAccelerationDelta = 0;
        int currentCharacter = GameState.Instance.CurrentCharacter;
        if (!isResettingAfterRecovery)
        {
            LoadMesh();
            Invoke("OnIntroCinematicComplete", 4);
        }
        isResettingAfterRecovery = false;
        // Undoes the ghost material and its looping tint animation from a previous spirit run.
        adventurerMesh.GryllsRenderer.material = adventurerMesh.GryllsInitialMaterial;
        adventurerMesh.GryllsRenderer.GetComponent<Animation>().Stop();
        if (adventurerMesh.JetpackRenderer != null)
        {
            adventurerMesh.JetpackRenderer.material = adventurerMesh.JetpackInitialMaterial;
            if (adventurerMesh.JetpackRenderer.GetComponent<Animation>() != null)
                adventurerMesh.JetpackRenderer.GetComponent<Animation>().Stop();
        }
        if (adventurerMesh.ExtraItem != null)
        {
            adventurerMesh.ExtraItem.SetActiveRecursively(true);
        }
        currentMeshTransform = adventurerMesh.transform;
        bool hasRocketShoes = GameState.Instance.IsGearEquipped(StoreItem.Gear.RocketShoes);
        adventurerMesh.RocketBoots.SetActiveRecursively(hasRocketShoes);
        adventurerMesh.RocketBootLeftFlames.SetActiveRecursively(false);
        adventurerMesh.RocketBootRightFlames.SetActiveRecursively(false);
        bool hasMarathonNumber = GameState.Instance.IsGearEquipped(StoreItem.Gear.MarathonNumber);
        adventurerMesh.MarathonNumber.SetActiveRecursively(hasMarathonNumber);
        adventurerMesh.KayakPaddle.SetActiveRecursively(false);
        SpeedLines.SetActiveRecursively(false);
        // Puts the mesh back under the root at its origin, undoing the reparenting to the
        // paraglider done in TurnOnBoost.
        currentMeshTransform.parent = adventurerTransform;
        currentMeshTransform.localPosition = Vector3.zero;
        currentMeshTransform.localRotation = Quaternion.identity;
        // Local y the mesh sinks to on entering water: -0.95 by default, -1.0 with the rib, -0.8
        // with the kayak, and -0.75 for character 8. Because of the else-if order, the rib wins
        // when both boats are equipped.
        float enterRiverPosition = -0.95f;
        if (GameState.Instance.IsGearEquipped(StoreItem.Gear.Rib))
        {
            enterRiverPosition = -1.0f;
        }
        else if (GameState.Instance.IsGearEquipped(StoreItem.Gear.Kayak)) 
        {
            enterRiverPosition = -0.8f;
        }
        else if (GameState.Instance.CurrentCharacter == 8)
        {
            enterRiverPosition = -0.75f;
        }
        // Character 3 shows the torch, 4 both ice axes, and 8 the surfboard. HideItems and the
        // various exit handlers toggle the same objects for the same characters.
        if (currentCharacter == 3)
        {
            adventurerMesh.Torch.SetActiveRecursively(true);
        }
        else if (currentCharacter == 4)
        {
            adventurerMesh.IceAxes[0].SetActiveRecursively(true);
            adventurerMesh.IceAxes[1].SetActiveRecursively(true);
        }
        else if (currentCharacter == 8)
        {
            adventurerMesh.Surfboard.SetActiveRecursively(true);
        }
        enterRiverTweenConfig = new TweenConfig().localPosition(new Vector3(0,enterRiverPosition,0), false, true, false).setEaseType(EaseType.CubicOut);
        // Double speed makes the close clip short enough to finish within the 0.5 s before
        // HideParachute hides the mesh.
        ParachuteMesh.GetComponent<Animation>()["close"].normalizedSpeed = 2;
		ParachuteMesh.SetActiveRecursively(false);
        // Textures are applied here only if background loading has already finished. Otherwise
        // OnBackgroundLoadingComplete applies them once it has.
        if (BackgroundLoader.IsLoadingComplete)
        {
            SetParachuteTextures();
        }
        // The magnet and boost particle objects follow this spine bone. The path must match the
        // rig inside the mesh prefab, and a mismatch is only logged.
        Transform parent = currentMeshTransform.GetChild(0).Find("MAIN_CTRL/The_Rig:Rig_Tron_01:transform1/The_Rig:Rig_Tron_01:M_Spine_01/The_Rig:Rig_Tron_01:M_Spine_02");
        if (parent == null)
        {
            Debug.Log("ERROR: PLAYER RIG HAS CHANGED!");
        }
        MagnetParticleGameObject.transform.parent = parent;
        MagnetParticleGameObject.transform.localPosition = Vector3.zero;
        MagnetParticleGameObject.SetActiveRecursively(false);
        MagnetTriggerGameObject.SetActiveRecursively(false);
        BoostParticleGameObject.transform.parent = parent;
        BoostParticleGameObject.transform.localPosition = Vector3.zero;
        BoostParticleGameObject.SetActiveRecursively(false);
        adventurerAnimation = adventurerMesh.GryllsMesh.GetComponent<Animation>();
        runAnimationState = adventurerAnimation[runString];
        runAnimationState.layer = 2;
        runAnimationState.speed = MinRunAnimationSpeed;
        adventurerAnimation[flipString].speed = 0.8f;
        tripAnimationLength = adventurerAnimation["trip"].length;
        // Character 6 starts the jetpack and never reads the slide-left and slide-right states,
        // and UpdateAccelerometer skips those weights for the same character.
        if (GameState.Instance.CurrentCharacter == 6)
        {
            StartJetpack();
        }
        else
        {
            slideLeftAnimationState = adventurerAnimation[slideLeftString];
            slideRightAnimationState = adventurerAnimation[slideRightString];
            slideLeftAnimationState.layer = 1;
            slideRightAnimationState.layer = 1;
        }
        baseJumpLeftAnimationState = adventurerAnimation[baseJumpLeftString];
        baseJumpRightAnimationState = adventurerAnimation[baseJumpRightString];
        baseJumpForwardAnimationState = adventurerAnimation[baseJumpForwardString];
        baseJumpBackwardAnimationState = adventurerAnimation[baseJumpBackwardString];
        baseJumpCenterAnimationState = adventurerAnimation[baseJumpCenterString];
        // The base-jump centre clip sits on layer 1 and the four tilt clips on layer 2, so the
        // tilts blend over the centre pose by the weights UpdateAccelerometer sets.
        baseJumpCenterAnimationState.layer = 1;
        baseJumpLeftAnimationState.layer = 2;
        baseJumpRightAnimationState.layer = 2;
        baseJumpForwardAnimationState.layer = 2;
        baseJumpBackwardAnimationState.layer = 2;
        
        menuMusicAudioSource.Stop();
		MusicMgr.Play(MusicMgr.TagSets[3]);
		
		
        // One float roll covers both voice lines. Characters other than 6 hear the sprint line
        // when it is at most 0.1, about 10%, and character 6 hears the other line when it is at
        // most 0.2, about 20%.
        float rand = UnityEngine.Random.Range(0.0f, 1.0f);
		if (rand <= 0.1f && GameState.Instance.CurrentCharacter != 6)
		{
			AudioMgr.Instance.PlayVO(SndVoSprint);
		}
		else if (rand <= 0.2f && GameState.Instance.CurrentCharacter == 6)
		{
			AudioMgr.Instance.PlayVO(SndVoAwesome);
		}
        ParagliderGameObject.SetActiveRecursively(false);
        ribAudioSource.Stop();
        
        // BeginRunning sets the collider, crossfades to run and fires the state change, so every
        // Reset ends with the character in the Running state.
        BeginRunning();
	}

    void LoadMesh()
    {
        // The null check keeps one mesh instance for the component's lifetime, so later Resets
        // reuse it instead of spawning another.
        if (adventurerMesh == null)
        {
            GameObject adventurerMeshInstance = (GameObject)Instantiate(adventurerMeshPrefab);
            adventurerMeshInstance.transform.parent = this.transform;
            adventurerMesh = adventurerMeshInstance.GetComponent<AdventurerMesh>();
        }
    }
	
	/// <summary>
	/// Unparents the magnet and boost particle objects from the rig bone. Reset reattaches them.
	/// </summary>
	public void DetatchObjects()
    {
        MagnetParticleGameObject.transform.parent = null;
        BoostParticleGameObject.transform.parent = null;
    }

    void OnBackgroundLoadingComplete()
    {
        SetParachuteTextures();
    }

    void SetParachuteTextures()
    {
        // The flag value minus FlagDefault must be a valid index into ParachuteTextures, or the
        // lookup throws.
        int flagType = (int)GameState.Instance.CurrentFlag - (int)GameState.SaveKey.FlagDefault;
        ParachuteRenderer.sharedMaterials[0].SetTexture("_MainTex", ParachuteTextures[flagType]);
    }

    /// <summary>
    /// Plays both jetpack particle systems and loops the jetpack sound at half volume. StopJetpack
    /// undoes both. The mesh must provide at least two jetpack particle systems.
    /// </summary>
    void StartJetpack()
    {
        // This sets the jetpack slide-enter animation to 1.5× speed.
        adventurerAnimation[slideEnterString].speed = 1.5f;
        adventurerMesh.JetpackParticleSystems[0].Play();
        adventurerMesh.JetpackParticleSystems[1].Play();
        jetpackAudioSource.clip = SndSfxJetpackLoop;
        jetpackAudioSource.loop = true;
        jetpackAudioSource.volume = 0.5f;
        jetpackAudioSource.Play();
    }

    void StopJetpack()
    {
        adventurerMesh.JetpackParticleSystems[0].Stop();
        adventurerMesh.JetpackParticleSystems[1].Stop();
        jetpackAudioSource.Stop();
    }

    /// <summary>
    /// Invoked by name 4 seconds after a fresh Reset. Until then swipes and steering are ignored.
    /// </summary>
    void OnIntroCinematicComplete()
    {
        isControllable = true;
    }

    /// <summary>
    /// Keeps the rigidbody awake every physics step. Steering and the jump arc stop once the
    /// character is falling, crashing or dead, and while Time.timeScale is 0.5 or less, which
    /// includes the 0 that GameOver sets.
    /// </summary>
    void FixedUpdate()
    {
        if (GetComponent<Rigidbody>().IsSleeping())
        {
            GetComponent<Rigidbody>().WakeUp();
        }

        if (movementState != MovementState.Falling
            && movementState != MovementState.Crashing
            && movementState != MovementState.Dead
            && Time.timeScale > 0.5f)
        {
            if (isControllable)
            {
                // UpdateAccelerometer writes position y every step, so UpdateJump must run after
                // it for the jump height to stick.
                UpdateAccelerometer();
            }
            runAnimationState.speed = Mathf.Lerp(MinRunAnimationSpeed, MaxRunAnimationSpeed, GameWorld.SpeedRatio);
            if (movementState == MovementState.Jumping)
            {
                UpdateJump();
            }
        }
    }

    /// <summary>
    /// Plays out the two-second magnet and boost fades started by TurnOffMagnet and TurnOffBoost,
    /// and ends each one once its ratio passes 1.
    /// </summary>
    void Update()
    {
        if (isMagnetFading)
        {
            magnetFadeTimer += Time.deltaTime;
            // For example, 1 second into the fade gives a ratio of 0.5 and halves each magnet
            // particle's start size.
            float fadeRatio = magnetFadeTimer / PowerUpFadeTime;
            if (fadeRatio > 1)
            {
                isMagnetFading = false;
                MagnetParticleGameObject.SetActiveRecursively(false);
                MagnetTriggerGameObject.SetActiveRecursively(false);
                FireEventMagnetDisabled();
            }
            for (int i = 0; i < magnetParticleSystems.Length; i++)
            {
                float newSize = magnetStartSizes[i] - fadeRatio * magnetStartSizes[i];
                magnetParticleSystems[i].startSize = newSize;
            }
        }
        if (isBoostFading)
        {
            boostFadeTimer += Time.deltaTime;
            float fadeRatio = boostFadeTimer / PowerUpFadeTime;
            if (fadeRatio > 1)
            {
                // Autorun survives the end of a boost inside a mining cart or during a ghost run,
                // because those set autorun themselves.
                if (!isInMiningCart && !isSpiritOfAdventureActive)
                {
                    isAutorunEnabled = false;
                }
                isBoostEnabled = false;
                isBoostFading = false;
                BoostParticleGameObject.SetActiveRecursively(false);
                FireEventBoostDisabled();
            }
            for (int i = 0; i < boostParticleSystems.Length; i++)
            {
                // The boost particles fade out by alpha.
                boostParticleSystems[i].startColor = new Color(1, 1, 1, 1 - fadeRatio);
            }
        }
    }

    /// <summary>
    /// Reads a raw steering vector, clamps it to the current mode's window, low-pass filters it and
    /// writes the result straight into world x and y. It also sets the lean rotation and the
    /// weights of the slide and base-jump tilt clips.
    /// </summary>
    void UpdateAccelerometer()
    {
        Vector3 acceleration = Vector3.zero;
        // Tilt is read on iPhone, Android and the macOS editor unless a controller swipe has been
        // seen. Every other platform uses the key and stick branch.
        if (!isUsingController
            && (Application.platform == RuntimePlatform.IPhonePlayer
            || Application.platform == RuntimePlatform.Android
            || Application.platform == RuntimePlatform.OSXEditor))
        {
            acceleration = Input.acceleration;
            // A connected Moga nub replaces x and y but keeps z from the tilt reading.
            if (InputManager.isMogaControllerConnected)
            {
                acceleration.x = InputManager.MogaLeftNubAxisX;
                acceleration.y = InputManager.MogaLeftNubAxisY;
            }
            else
            {
                // Sensitivity is offset by 0.5, so a setting of 0.5 leaves tilt unscaled and 1.0
                // multiplies it by 1.5.
                acceleration *= GameState.Instance.Sensitivity + 0.5f;
            }
            if (Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown)
            {
                acceleration *= -1;
            }
            if (movementState == MovementState.BaseJumping)
            {

                // Rotates the reading so the pose held at BaseStart reads as centred. A connected
                // nub then overrides x and y again, with y negated here only.
                acceleration = calibrationMatrix.MultiplyVector(acceleration);
                if (InputManager.isMogaControllerConnected)
                {
                    acceleration.x = InputManager.MogaLeftNubAxisX;
                    acceleration.y = -InputManager.MogaLeftNubAxisY;
                }
            }
        }
        else
        {
            // Each held direction adds or removes 0.05 per step. With nothing held the value
            // shrinks to 5% of itself, which nearly centres it in one step. Up and down only count
            // while base jumping.
            if (isLeftStickPressed || InputManager.IsLeftKeyPressed)
            {
                controllerAcceleration.x -= 0.05f;
            }
            else if (isRightStickPressed || InputManager.IsRightKeyPressed)
            {
                controllerAcceleration.x += 0.05f;
            }
            else
            {
                controllerAcceleration.x *= 0.05f;
            }
            if (InputManager.IsUpKeyPressed && movementState == MovementState.BaseJumping)
            {
                controllerAcceleration.y += 0.05f;
            }
            else if (InputManager.IsDownKeyPressed && movementState == MovementState.BaseJumping)
            {
                controllerAcceleration.y -= 0.05f;
            }
            else
            {
                controllerAcceleration.y *= 0.05f;
            }
            acceleration.x = controllerAcceleration.x;
            acceleration.y = controllerAcceleration.y;
        }
        // Clearing the filter as well as the input snaps the character to the centre in a cart or
        // under the parachute, instead of letting it drift back.
        if (isInMiningCart || movementState == MovementState.Parachuting)
        {
            acceleration = Vector3.zero;
            lowPassAcceleration = Vector3.zero;
        }
        // Clamp to centre ± half-width. For example, in normal mode a raw x of 0.4 becomes 0.175.
        if (acceleration.x > accelerometerCenter.x + accelerometerMaxDelta.x)
        {
            acceleration.x = accelerometerCenter.x + accelerometerMaxDelta.x;
        }
        else if (acceleration.x < accelerometerCenter.x - accelerometerMaxDelta.x)
        {
            acceleration.x = accelerometerCenter.x - accelerometerMaxDelta.x;
        }
        if (acceleration.y > accelerometerCenter.y + accelerometerMaxDelta.y)
        {
            acceleration.y = accelerometerCenter.y + accelerometerMaxDelta.y;
        }
        else if (acceleration.y < accelerometerCenter.y - accelerometerMaxDelta.y)
        {
            acceleration.y = accelerometerCenter.y - accelerometerMaxDelta.y;
        }
        // Feeding the clamped value back stops the key branch from winding up past the window
        // while a direction is held.
        controllerAcceleration = acceleration;
        float oldLowPassAccelX = lowPassAcceleration.x;
        lowPassAcceleration = Vector3.Lerp(lowPassAcceleration, acceleration, LowPassFilterFactor);
        float horizontalRatio = 0;
        // Base jumping measures x from the centre and divides by its own half-width, so ±0.175
        // maps to ±1 and then to ±3 units. Other modes divide raw x by 0.3182 without subtracting
        // the centre, which is how the ±0.9 divider centre shifts the character to one side.
        if (movementState == MovementState.BaseJumping)
        {
            float accelX = lowPassAcceleration.x - accelerometerCenter.x;
            horizontalRatio = accelX / accelerometerMaxDelta.x;
        }
        else
        {
            horizontalRatio = lowPassAcceleration.x / MaxHorizontalAccelerometerDelta;
        }
        float verticalRatio = 0;
        // A zero y half-width would divide by zero, so vertical stays at 0 outside base jumping.
        if (accelerometerMaxDelta.y != 0)
        {
            verticalRatio = lowPassAcceleration.y / accelerometerMaxDelta.y;
        }
        float horizontalOffset = horizontalRatio * maxHorizontalOffset;
        float verticalOffset = verticalRatio * MaxVerticalOffset;
        Vector3 pos = adventurerTransform.position;
        // Absolute world coordinates are written, not offsets, so any other change to x or y is
        // replaced on the next physics step.
        pos.x = horizontalOffset;
        pos.y = verticalOffset;
        adventurerTransform.position = pos;
        // The lean follows how fast the filtered x is changing, smoothed again at 0.21 per step
        // and scaled so that a change of 0.025 gives full lean. For example, a smoothed change of
        // 0.0125 gives a ratio of 0.5, which is 5 degrees, plus -7.5 degrees on the second axis in
        // a kayak or rib. zRot is passed as the Euler y angle and xRot as the z angle.
        float delta = lowPassAcceleration.x - oldLowPassAccelX;
        lowPassAccelerationDelta = Mathf.Lerp(lowPassAccelerationDelta, delta, 0.21f);
		float clampedRatio = Mathf.Clamp(lowPassAccelerationDelta / 0.025f, -1, 1);
		
        // Full lean is 10 degrees. In a kayak or rib, a second angle of up to 15 degrees is added.
        float zRot = clampedRatio * 10;
        float xRot = 0;
        if (isInKayak || isInRib)
        {
            xRot = -clampedRatio * 15;
        }
        adventurerTransform.localRotation = Quaternion.Euler(0, zRot, xRot);

        if (GameState.Instance.CurrentCharacter != 6)
        {
            // The two slide clips share one unit of weight. A ratio of 0 gives 0.5 each, and 0.55
            // gives right 0.775 and left 0.225.
            slideRightAnimationState.weight = 0.5f * (horizontalRatio + 1);
            slideLeftAnimationState.weight = 0.5f * (-horizontalRatio + 1);
        }
        // Doubling makes the tilt clips reach full weight at half deflection. For example, a ratio
        // of 0.3 becomes 0.6 right weight with left at 0, and anything past 0.5 clamps to 1.
        horizontalRatio *= 2;
        verticalRatio *= 2;
        if (horizontalRatio > 1)
        {
            horizontalRatio = 1;
        }
        else if (horizontalRatio < -1)
        {
            horizontalRatio = -1;
        }
        if (verticalRatio > 1)
        {
            verticalRatio = 1;
        }
        else if (verticalRatio < -1)
        {
            verticalRatio = -1;
        }
        if (horizontalRatio > 0)
        {
            baseJumpRightAnimationState.weight = horizontalRatio;
        }
        else
        {
            baseJumpRightAnimationState.weight = 0;
        }
        if (horizontalRatio < 0)
        {
            baseJumpLeftAnimationState.weight = -horizontalRatio;
        }
        else
        {
            baseJumpLeftAnimationState.weight = 0;
        }
        if (verticalRatio > 0)
        {
            baseJumpForwardAnimationState.weight = verticalRatio;
        }
        else
        {
            baseJumpForwardAnimationState.weight = 0;
        }
        if (verticalRatio < 0)
        {
            baseJumpBackwardAnimationState.weight = -verticalRatio;
        }
        else
        {
            baseJumpBackwardAnimationState.weight = 0;
        }
    }

    /// <summary>
    /// Advances the jump by the frame's delta time and writes the arc's height into world y. On
    /// landing it enters the queued state, or falls back to cart, toboggan or running, then clears
    /// the queue and the double-jump flag.
    /// </summary>
    void UpdateJump()
    {
        timer += Time.deltaTime;
        float ratio = timer / JumpTime;
        // h = 4r(1 − r), which is 0 at take-off, 1 at r = 0.5 (0.425 s) and 0 again at r = 1 (0.85
        // s). Landing happens on the first step where h is at or below 0.
        float height = -4 * ratio * ratio + 4 * ratio;
        if (height <= 0)
        {
            height = 0;
            switch (scheduledMovementState)
            {
                case MovementState.None:
                    // BeginJump unparents the character from the cart, so landing resets the local
                    // pose and replays the cart clip while isInMiningCart is still true.
                    if (isInMiningCart)
                    {
                        adventurerTransform.localRotation = Quaternion.identity;
                        adventurerTransform.localPosition = Vector3.zero;
                        movementState = MovementState.MiningCart;
                        FireEventMovementStateChanged(movementState);
                        adventurerAnimation.Stop();
                        adventurerAnimation.Play("miningcart");                        
                    }
                    else if (isInToboggan)
                    {
                        movementState = MovementState.Toboggan;
                        FireEventMovementStateChanged(movementState);
                        adventurerAnimation.Stop();
                        adventurerAnimation.Play("tobstand");
                    }
                    else
                    {
                        BeginRunning();
                    }
                    // The landing voice and sound play only on a plain landing, not when a queued
                    // state takes over.
                    AudioMgr.Instance.PlayAtVolume(SndVoLand, 1);
                    AudioMgr.Instance.PlayAtVolume(SndSfxLand, 1);
                    break;
                case MovementState.Jumping:
                    BeginJump();
                    break;
                case MovementState.Sliding:
                    BeginSlide();
                    break;
                case MovementState.InclineSliding:
                    BeginInclineSlide();
                    break;
                case MovementState.BaseJumping:
                    BeginBaseJump();
                    break;
                case MovementState.Swimming:
                    BeginSwimming();
                    break;
                case MovementState.Kayak:
                    BeginKayak();
                    break;
                case MovementState.Rib:
                    BeginRib();
                    break;
                case MovementState.Toboggan:
                    BeginToboggan();
                    break;
            }
            // Both are cleared after every landing, so a queued action never carries into the next
            // jump.
            isDoubleJumping = false;
            scheduledMovementState = MovementState.None;
        }
        Vector3 pos = adventurerTransform.position;
        pos.y = height * JumpHeight;
        adventurerTransform.position = pos;
    }

    /// <summary>
    /// Dispatches on the other collider's tag. Many one-shot cases disable the collider they hit so
    /// the same piece cannot fire again. Any tag without a case, including Untagged and Gully,
    /// opens a turn window in the default branch.
    /// </summary>
    void OnTriggerEnter(Collider otherCollider)
    {
        switch (otherCollider.tag)
        {
            // Coin and Power have cases only so they do not fall into the default turn-trigger
            // branch.
            case "Coin":
                break;
            case "Power":
                break;
            case "Deadly":
                // Autorun and the mining cart make the character pass through obstacles untouched.
                if (!isAutorunEnabled && !isInMiningCart)
                {
					PlatformPiece platformPiece = GetPlatformPiece(otherCollider);
					// Every box collider on the piece is disabled first, so whichever outcome
					// follows, the same obstacle cannot be hit again.
					foreach (BoxCollider collider in platformPiece.BoxColliders)
					{
						collider.enabled = false;
					}
					
					// A tree obstacle consumes one hatchet, and a rock arch consumes one Hercules
					// charge. Zen mode and the tutorial skip both, so the character crashes there
					// even with stock.
					if (platformPiece.IsTreeObstacle && GameState.Instance.HatchetCount > 0 && !GameState.Instance.ZenModeActive && !GameState.Instance.IsTutorialActive)
					{
						GameState.Instance.HatchetCount--;
			            AudioMgr.Instance.PlayAtVolume(SndSfxMineCartBreak, 1);
						FireEventPlatformBroken(platformPiece);
						FireEventUtilityUpdated(StoreItem.Utility.Hatchet);
					}
					else if (platformPiece.IsRockArchObstacle && GameState.Instance.HerculesCount > 0 && !GameState.Instance.ZenModeActive && !GameState.Instance.IsTutorialActive)
					{
						GameState.Instance.HerculesCount--;
			            AudioMgr.Instance.PlayAtVolume(SndSfxMineCartBreak, 1);
						FireEventPlatformBroken(platformPiece);
						FireEventUtilityUpdated(StoreItem.Utility.Hercules);
						GameState.Instance.TotalHerculesUsed++;
						float objectiveCompletion =  GameState.Instance.TotalHerculesUsed / 5f;
						if (objectiveCompletion > 1f)
						{
							objectiveCompletion = 1f;
						}
						// The objective is granted only when the lifetime count reaches exactly 5
						// with this use.
						if (GameState.Instance.TotalHerculesUsed == 5)
						{
							GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.Consumables2, true);
						}
					}
					else
					{
						// The piece is recorded before crashing so the rescue can reorient the
						// world from it.
						SetDeathPlatformPiece(otherCollider);
		                BeginCrash();
					}
                }
                break;
            case "Gap":
                if (!isAutorunEnabled && !isInMiningCart)
                {
                    // A gap starts a fall, which becomes a crash 0.35 s later.
                    SetDeathPlatformPiece(otherCollider);
                    otherCollider.enabled = false;
                    BeginFall();
                }
                break;
            case "Trip":
                // Hiking boots make the character immune to trip colliders, as do autorun and the
                // mining cart.
                if (!isAutorunEnabled && !isInMiningCart && !GameState.Instance.IsGearEquipped(StoreItem.Gear.HikingBoots))
                {
                    otherCollider.enabled = false;
                    HandleTrip(true);
                }
                break;
            case "Slide":
				PlatformPiece slidePlatformPiece = GetPlatformPiece(otherCollider);
				// Repeats the Deadly check for the same piece. When the obstacle is about to be
				// smashed, the slide box is announced only if the character is already sliding.
				bool isDestructable = slidePlatformPiece != null && 
					((slidePlatformPiece.IsTreeObstacle && GameState.Instance.HatchetCount > 0 && !GameState.Instance.ZenModeActive && !GameState.Instance.IsTutorialActive)
				 	|| (slidePlatformPiece.IsRockArchObstacle && GameState.Instance.HerculesCount > 0 && !GameState.Instance.ZenModeActive && !GameState.Instance.IsTutorialActive));
                if (!isAutorunEnabled && !isInMiningCart)
                {
					if (!isDestructable || movementState == MovementState.Sliding)
					{
                    	FireEventEnterSlideBox();
					}
                }
                break;
            case "Tunnel":
                FireEventEnterTunnelBox();
                break;
            case "Loading":
                otherCollider.enabled = false;
                FireEventEnterLoadingGap();
                break;
            case "Enter":
                otherCollider.enabled = false;
                // Entering a gully is ignored once the character is falling, crashing or dead. In
                // the forest with the mining cart equipped, and not paragliding, the character
                // boards the cart.
                if (movementState != MovementState.Falling
                    && movementState != MovementState.Crashing
                    && movementState != MovementState.Dead)
                {
                    if (GameWorld.Instance.EnvironmentBeingDisplayed == GameWorld.Environment.Forest
                        && movementState != MovementState.Paragliding
                        && GameState.Instance.IsGearEquipped(StoreItem.Gear.MiningCart))
                    {
                        BeginMiningCart();
                    }
                    FireEventEnterGully();
                }
                break;
            case "Exit":
                otherCollider.enabled = false;
                // Leaving the gully ends the toboggan and resets autorun to the boost state,
                // unless a ghost run keeps autorun on.
                isInToboggan = false;
                if (!isSpiritOfAdventureActive)
                {
                    isAutorunEnabled = isBoostEnabled;
                }
                if (movementState == MovementState.Toboggan)
                {
                    BeginRunning();
                }
                // Puts back the items or jetpack that vehicle entries hid, except while
                // paragliding or during a ghost run.
                if (movementState != MovementState.Paragliding && !isSpiritOfAdventureActive)
                {
					
                    if (GameState.Instance.CurrentCharacter == 3)
                    {
                        adventurerMesh.Torch.SetActiveRecursively(true);
                    }
                    else if (GameState.Instance.CurrentCharacter == 4)
                    {
                        adventurerMesh.IceAxes[0].SetActiveRecursively(true);
                        adventurerMesh.IceAxes[1].SetActiveRecursively(true);
                    }
                    else if (GameState.Instance.CurrentCharacter == 6)
                    {
                        StartJetpack();
                    }
                }
                isInIncline = false;
                FireEventExitGully();
                break;
            case "Start":
                // Marks the slope. The slide itself starts when this trigger is left, in
                // OnTriggerExit.
                isInIncline = true;
                FireEventEnterInclineStart();
                break;
            case "End":
                isInIncline = false;
                otherCollider.enabled = false;
                // The end of a slope returns to running unless the character is paragliding or on
                // a toboggan, which leaves through its own Exit trigger.
                if (movementState != MovementState.Paragliding && !isInToboggan)
                {
                    BeginRunning();
                }
                Transform endPivotTransform = otherCollider.transform.FindChild("Connection0");
                FireEventEnterInclineEnd(endPivotTransform);
                break;
            case "DivStart":
                // Only the half-width widens here; the centre changes at DivL or DivR.
                accelerometerMaxDelta = DividerExtraHorizontalOffset;
                break;
            case "DivL":
                accelerometerCenter = DividerAccelerometerCenter;
                // DivL mirrors the right-hand centre to -0.9.
                accelerometerCenter.x *= -1;
                accelerometerMaxDelta = DividerAccelerometerDelta;
                maxHorizontalOffset = MaxNormalHorizontalOffset;
                otherCollider.enabled = false;
                FireEventEnterDivider();
                break;
            case "DivR":
                accelerometerCenter = DividerAccelerometerCenter;
                accelerometerMaxDelta = DividerAccelerometerDelta;
                maxHorizontalOffset = MaxNormalHorizontalOffset;
                otherCollider.enabled = false;
                FireEventEnterDivider();
                break;
            case "DivEnd":
                accelerometerCenter = NormalAccelerometerCenter;
                accelerometerMaxDelta = NormalAccelerometerDelta;
                maxHorizontalOffset = MaxNormalHorizontalOffset;
                otherCollider.enabled = false;
                FireEventExitDivider();
                break;
            case "BaseStart":
                // Forces the flip clip on any jump until the trigger is left.
                isInForcedFlipTrigger = true;
                Vector3 neutralAcceleration = Input.acceleration;
                if (InputManager.isMogaControllerConnected)
                {
                    neutralAcceleration.x = InputManager.MogaLeftNubAxisX;
                    neutralAcceleration.y = InputManager.MogaLeftNubAxisY;
                }
                else
                {
                    neutralAcceleration.x = Input.acceleration.x;
                    neutralAcceleration.y = Input.acceleration.y;
                }
                // FromToRotation turns (0, 0, −1) onto the tilt held at entry. Its inverse turns
                // that tilt back onto the z axis with zero x and y, so the base-jump steering
                // treats the entry pose as centred.
                Quaternion neutralRotation = Quaternion.FromToRotation(new Vector3(0, 0, -1), neutralAcceleration);
                Matrix4x4 neutralMatrix = Matrix4x4.TRS(Vector3.zero, neutralRotation, new Vector3(1, 1, 1));
                calibrationMatrix = neutralMatrix.inverse;
                if (GameState.Instance.IsGearEquipped(StoreItem.Gear.SquirrelSuit))
                {
                    AudioMgr.Instance.PlayAtVolume(SndSfxEagle, 1);
                }
                FireEventEnterBaseJumpStart();
                break;
            case "BaseEnd":
                // Opening the parachute ends the base jump. The camera shake plays at double
                // speed, steering returns to the normal centre, and the music switches 1.5 s later
                // through MusicChange.
                cameraAnimation["CameraCrash"].speed = 2;
                cameraAnimation.Play("CameraCrash");
                ParachuteMesh.SetActiveRecursively(true);
                ParachuteMesh.GetComponent<Animation>().Play("open");
                SpeedLines.SetActiveRecursively(false);
                movementState = MovementState.Parachuting;
                FireEventMovementStateChanged(movementState);
                accelerometerCenter = NormalAccelerometerCenter;
                AudioMgr.Instance.PlayAtVolume(SndSfxChuteOpen, 1);
                // The music switch waits 1.5 seconds.
                Invoke("MusicChange", 1.5f);
                parachuteAudioSource.Stop();
                Transform landingPivotTransform = otherCollider.transform.FindChild("Connection1");
                FireEventEnterBaseJumpEnd(landingPivotTransform);
                otherCollider.enabled = false;
                isInBasejump = false;
                break;
            case "RiverStart":
                // Leaving this trigger, handled in OnTriggerExit, is what puts the character into
                // the water.
                FireEventEnterRiverStart();
                AudioMgr.Instance.PlayAtVolume(SndSfxRiverEnter, 1);
                riverAudioSource.Play();
                break;
            case "RiverEnd":
                // Clears all water flags and lifts the mesh back to its standing height, unless
                // paragliding.
                isInRiver = false;
                isInKayak = false;
                isInRib = false;
                if (movementState != MovementState.Paragliding)
                {
                    Go.to(currentMeshTransform, 0.25f, exitRiverTweenConfig);
                }
                otherCollider.enabled = false;
                adventurerMesh.KayakPaddle.SetActiveRecursively(false);
                AudioMgr.Instance.PlayAtVolume(SndSfxRiverExit, 1);
                ribAudioSource.Stop();
                riverAudioSource.Stop();
                if (movementState != MovementState.Paragliding && !isSpiritOfAdventureActive)
                {
                    if (GameState.Instance.CurrentCharacter == 3)
                    {
                        adventurerMesh.Torch.SetActiveRecursively(true);
                    }
                    else if (GameState.Instance.CurrentCharacter == 4)
                    {
                        adventurerMesh.IceAxes[0].SetActiveRecursively(true);
                        adventurerMesh.IceAxes[1].SetActiveRecursively(true);
                    }
                    else if (GameState.Instance.CurrentCharacter == 6)
                    {
                        StartJetpack();
                    }
                    else if (GameState.Instance.CurrentCharacter == 8)
                    {
                        adventurerMesh.Surfboard.SetActiveRecursively(true);
                    }
                }
                accelerometerCenter = NormalAccelerometerCenter;
                accelerometerMaxDelta = NormalAccelerometerDelta;
                maxHorizontalOffset = MaxNormalHorizontalOffset;
                // The character jumps out of the river. With nothing queued, the landing returns
                // it to running.
                if (movementState != MovementState.Paragliding)
                {
                    BeginJump();
                }
                FireEventEnterRiverEnd();
                break;
            case "Gator":
                otherCollider.enabled = false;
                // Lifetime counter read by GameOver's alligator completion ratios.
                GameState.Instance.TotalGatorsJumped++;
                break;
            default:
                // The window is armed here and resolved in OnTriggerStay or OnTriggerExit. The
                // locked swipe is cleared so only swipes made inside this window count.
                isInsideTurnTrigger = true;
                lastSwipeDirection = InputManager.SwipeDirection.None;
				PlatformPiece turnPlatformPiece = GetPlatformPiece(otherCollider);
                FireEventEnterTurnTrigger(turnPlatformPiece);
                break;
        }
    }

    /// <summary>
    /// Lets the turn happen while still inside the turn trigger, once the turn collider's world z
    /// is below 1 and a left or right swipe was locked in or autorun is on. The window then disarms
    /// and the collider is disabled, so OnTriggerExit cannot turn a second time. The check runs
    /// every physics step and is skipped while crashing.
    /// </summary>
    void OnTriggerStay(Collider otherCollider)
    {
        if (movementState != MovementState.Crashing)
        {
            string tag = otherCollider.tag;
            bool isGully = tag == "Gully" ? true : false;
            if (isInsideTurnTrigger)
            {
                if (isGully || tag == "Untagged")
                {
                    if (otherCollider.transform.position.z < 1.0f)
                    {
                        if (isAutorunEnabled
                            || lastSwipeDirection == InputManager.SwipeDirection.Left
                            || lastSwipeDirection == InputManager.SwipeDirection.Right)
                        {
                            isInsideTurnTrigger = false;
                            SetDeathPlatformPiece(otherCollider);
                            otherCollider.enabled = false;
                            FireEventBeginTurn(lastSwipeDirection, isGully);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles leaving tagged triggers. Incline starts begin the slope slide, base-jump starts
    /// begin the dive, river starts begin the water state, and turn windows that were never used
    /// end in a fall or crash.
    /// </summary>
    void OnTriggerExit(Collider otherCollider)
    {
        string tag = otherCollider.tag;
        if (tag == "Start")
        {
            // Leaving an incline start in a mining cart ends the cart ride, resets the root pose
            // and restores the character's items.
            if (isInMiningCart)
            {
                isInMiningCart = false;
                adventurerTransform.parent = null;
                adventurerTransform.rotation = Quaternion.identity;
                adventurerTransform.position = Vector3.zero;
                currentMeshTransform.localPosition = Vector3.zero;
                if (movementState != MovementState.Paragliding && !isSpiritOfAdventureActive)
                {
                    if (GameState.Instance.CurrentCharacter == 3)
                    {
                        adventurerMesh.Torch.SetActiveRecursively(true);
                    }
                    else if (GameState.Instance.CurrentCharacter == 4)
                    {
                        adventurerMesh.IceAxes[0].SetActiveRecursively(true);
                        adventurerMesh.IceAxes[1].SetActiveRecursively(true);
                    }
                    else if (GameState.Instance.CurrentCharacter == 6)
                    {
                        StartJetpack();
                    }
                    if (GameState.Instance.CurrentCharacter == 8)
                    {
                        adventurerMesh.Surfboard.SetActiveRecursively(true);
                    }
                }
                if (!isSpiritOfAdventureActive)
                {
                    isAutorunEnabled = isBoostEnabled;
                }
            }
            otherCollider.enabled = false;
            bool isTobogganEquipped = GameState.Instance.IsGearEquipped(StoreItem.Gear.Toboggan);
            // While the character is in the air the slope state is queued for landing; otherwise
            // it starts at once. In Patagonia with a toboggan equipped the character rides the
            // toboggan instead of sliding.
            if (movementState == MovementState.Jumping && !isInToboggan)
            {
                if (isTobogganEquipped && GameWorld.Instance.EnvironmentBeingDisplayed == GameWorld.Environment.Patagonia)
                {
                    scheduledMovementState = MovementState.Toboggan;
                }
                else
                {
                    scheduledMovementState = MovementState.InclineSliding;
                }
            }
            else if (movementState != MovementState.Paragliding
                && !isInToboggan)
            {
                if (isTobogganEquipped && GameWorld.Instance.EnvironmentBeingDisplayed == GameWorld.Environment.Patagonia)
                {
                    BeginToboggan();
                }
                else
                {
                    BeginInclineSlide();
                }
            }
            Transform pivotTransform = otherCollider.transform.FindChild("Connection1");
            FireEventExitInclineStart(pivotTransform);
        }
        else if (tag == "BaseStart")
        {
            // Character 3's torch and character 4's ice axes are hidden for the dive, and
            // character 6's jetpack is started.
            OnExitBaseJumpStart(otherCollider);
            isInToboggan = false;
            if (!isSpiritOfAdventureActive)
            {
                isAutorunEnabled = isBoostEnabled;
            }
            if (GameState.Instance.CurrentCharacter == 3)
            {
                adventurerMesh.Torch.SetActiveRecursively(false);
            }
            else if (GameState.Instance.CurrentCharacter == 4)
            {
                adventurerMesh.IceAxes[0].SetActiveRecursively(false);
                adventurerMesh.IceAxes[1].SetActiveRecursively(false);
            }
            else if (GameState.Instance.CurrentCharacter == 6)
            {
                StartJetpack();
            }
            Transform pivotTransform = otherCollider.transform.FindChild("Connection1");
            FireEventExitBaseJumpStart(pivotTransform);
            // Runs a full, blocking garbage collection each time the base-jump start is left.
            System.GC.Collect();
        }
        else if (tag == "RiverStart")
        {
            otherCollider.enabled = false;
            // BeginJump runs before OnExitRiverStart, so the Jumping check inside it queues the
            // water state for landing instead of starting it at once.
            if (movementState != MovementState.Paragliding && movementState != MovementState.Jumping)
            {
                BeginJump();
            }
            OnExitRiverStart();
            FireEventExitRiverStart();
            if (movementState != MovementState.Paragliding)
            {
                if (GameState.Instance.CurrentCharacter == 3)
                {
                    adventurerMesh.Torch.SetActiveRecursively(false);
                }
                else if (GameState.Instance.CurrentCharacter == 4)
                {
                    adventurerMesh.IceAxes[0].SetActiveRecursively(false);
                    adventurerMesh.IceAxes[1].SetActiveRecursively(false);
                }
                else if (GameState.Instance.CurrentCharacter == 6)
                {
                    StopJetpack();
                }
            }
            
        }
        
        else if (tag == "Untagged" || tag == "Gully")
        {
            // This is the last chance to turn. A locked swipe or autorun turns now; otherwise a
            // Gully window crashes and any other window falls.
            if (isInsideTurnTrigger)
            {
                if (lastSwipeDirection == InputManager.SwipeDirection.Left
                    || lastSwipeDirection == InputManager.SwipeDirection.Right
                    || isAutorunEnabled)
                {
                    bool isGully = tag == "Gully" ? true : false;
                    FireEventBeginTurn(lastSwipeDirection, isGully);
                }
                else if (tag == "Gully")
                {
                    SetDeathPlatformPiece(otherCollider);
                    BeginCrash();
                }
                else
                {
                    SetDeathPlatformPiece(otherCollider);
                    BeginFall();
                }
            }
            otherCollider.enabled = false;
            isInsideTurnTrigger = false;
            lastSwipeDirection = InputManager.SwipeDirection.None;
        }
        else if (tag == "Tunnel")
        {
            // Leaving a tunnel restores the mesh's initial material.
            adventurerMesh.GryllsRenderer.material = adventurerMesh.GryllsInitialMaterial;
        }
    }

    /// <summary>
    /// Puts the character into the river. It sinks the mesh unless paragliding, leaves a mining
    /// cart if in one, and switches to the river steering window of ±0.3182 around 0. It then picks
    /// rib, kayak or swimming by equipped gear, rib first, queuing the choice when in the air.
    /// ResetVehiclesAfterRescue also calls it to return a rescued character to the water.
    /// </summary>
    void OnExitRiverStart()
    {
        isInRiver = true;
        if (movementState != MovementState.Paragliding)
        {
            Go.to(currentMeshTransform, 0.25f, enterRiverTweenConfig);
        }
        if (isInMiningCart)
        {
            isInMiningCart = false;
            adventurerTransform.parent = null;
            adventurerTransform.rotation = Quaternion.identity;
            adventurerTransform.position = Vector3.zero;
            currentMeshTransform.position = Vector3.zero;
            // Stops the cart loop and plays the break sound one second after the cart ride ends.
            Invoke("HideMiningCart", 1);
            if (movementState != MovementState.Paragliding && !isSpiritOfAdventureActive)
            {
                if (GameState.Instance.CurrentCharacter == 3)
                {
                    adventurerMesh.Torch.SetActiveRecursively(true);
                }
                else if (GameState.Instance.CurrentCharacter == 4)
                {
                    adventurerMesh.IceAxes[0].SetActiveRecursively(true);
                    adventurerMesh.IceAxes[1].SetActiveRecursively(true);
                }
                else if (GameState.Instance.CurrentCharacter == 6)
                {
                    StartJetpack();
                }
                else if (GameState.Instance.CurrentCharacter == 8)
                {
                    adventurerMesh.Surfboard.SetActiveRecursively(true);
                }
            }
            if (!isSpiritOfAdventureActive)
            {
                isAutorunEnabled = isBoostEnabled;
            }
        }
        accelerometerCenter = RiverAccelerometerCenter;
        accelerometerMaxDelta = RiverAccelerometerDelta;
        maxHorizontalOffset = MaxNormalHorizontalOffset;
        bool isRibEquipped = GameState.Instance.IsGearEquipped(StoreItem.Gear.Rib);
        bool isKayakEquipped = GameState.Instance.IsGearEquipped(StoreItem.Gear.Kayak);
        if (movementState == MovementState.Jumping)
        {

            if (isRibEquipped)
            {
                scheduledMovementState = MovementState.Rib;
            }
            else if (isKayakEquipped)
            {
                scheduledMovementState = MovementState.Kayak;
            }
            else
            {
                scheduledMovementState = MovementState.Swimming;
            }
        }
        else if (movementState != MovementState.Paragliding)
        {
            if (isRibEquipped)
            {
                BeginRib();
            }
            else if (isKayakEquipped)
            {
                BeginKayak();
            }
            else
            {
                BeginSwimming();
            }
        }
    }
	
	/// <summary>
	/// Restores the normal steering window and character 3's and 4's items, then returns to running
	/// unless paragliding. The parachute close clip plays now, and HideParachute hides the
	/// parachute 0.5 s later.
	/// </summary>
	public void EndParachuting()
	{
		currentMeshTransform.localRotation = Quaternion.identity;
        accelerometerCenter = NormalAccelerometerCenter;
        accelerometerMaxDelta = NormalAccelerometerDelta;
        maxHorizontalOffset = MaxNormalHorizontalOffset;
        if (!isSpiritOfAdventureActive)
        {
            if (GameState.Instance.CurrentCharacter == 3)
            {
                adventurerMesh.Torch.SetActiveRecursively(true);
            }
            else if (GameState.Instance.CurrentCharacter == 4)
            {
                adventurerMesh.IceAxes[0].SetActiveRecursively(true);
                adventurerMesh.IceAxes[1].SetActiveRecursively(true);
            }
        }
        if (movementState != MovementState.Paragliding)
        {
            adventurerAnimation.Stop();
            BeginRunning();
        }
        Invoke("HideParachute", 0.5f);		
		ParachuteMesh.GetComponent<Animation>().Play("close");
	}

    /// <summary>
    /// Stops the cart loop and plays the break sound; nothing is hidden here.
    /// </summary>
    void HideMiningCart()
    {
        minecartAudioSource.Stop();
        AudioMgr.Instance.PlayAtVolume(SndSfxMineCartBreak, 1);
    }

    void HideParachute()
    {
        ParachuteMesh.SetActiveRecursively(false);
        AudioMgr.Instance.PlayAtVolume(SndSfxChuteClose, 1);
    }

    /// <summary>
    /// Also public for outside callers. It disables the trigger and starts the dive, or queues it
    /// for landing when in the air.
    /// </summary>
    public void OnExitBaseJumpStart(Collider otherCollider)
    {        
        isInBasejump = true;
        isInForcedFlipTrigger = false;
        otherCollider.enabled = false;
        if (movementState == MovementState.Jumping)
        {
            scheduledMovementState = MovementState.BaseJumping;
        }
        else if (movementState != MovementState.Paragliding)
        {
            BeginBaseJump();
        }
    }
	
	/// <summary>
	/// Swipes drive jumps and slides only in the ground states, and the first left or right swipe
	/// inside a turn window is locked in for the turn. Controller swipes additionally steer in the
	/// slope, glide, dive and swim states through the stick flags.
	/// </summary>
	private void OnSwipe(InputManager.SwipeDirection direction, bool isController)
	{
		if (isController)
		{
			isUsingController = true;
		}
		
		if (isControllable)
	    {
			if (movementState == MovementState.Running
				|| movementState == MovementState.Jumping
			    || movementState == MovementState.Sliding
				|| movementState == MovementState.MiningCart
				|| movementState == MovementState.Toboggan)
			{
			    switch (direction)
		        {
		            case InputManager.SwipeDirection.Up:
		                OnUpDesired();
		                break;
		            case InputManager.SwipeDirection.Down:
		                OnDownDesired();
		                break;
		            case InputManager.SwipeDirection.Left:
		                OnLeftDesired();
		                break;
		            case InputManager.SwipeDirection.Right:
		                OnRightDesired();
		                break;
		        }
			
		        // Only a left or right swipe sticks. An up or down swipe stored here is
		        // overwritten by the next swipe.
		        if (isInsideTurnTrigger
		            && lastSwipeDirection != InputManager.SwipeDirection.Left
		            && lastSwipeDirection != InputManager.SwipeDirection.Right)
		        {
		            lastSwipeDirection = direction;
		        }
			}
	    }
		
		if (isUsingController && isControllable)
		{
			if (movementState == MovementState.InclineSliding
				|| movementState == MovementState.Paragliding
				|| movementState == MovementState.BaseJumping
				|| movementState == MovementState.Swimming)
			{
				switch (direction)
		        {
		            case InputManager.SwipeDirection.Left:
		                isLeftStickPressed = true;
		                isRightStickPressed = false;
		                break;
		            case InputManager.SwipeDirection.Right:
		                isLeftStickPressed = false;
		                isRightStickPressed = true;
		                break;
		        }
			}
		}
	}

    private void OnSpaceKeyPressed()
    {
        chopper.RequestChopper();
    }

    /// <summary>
    /// A paraglider head start lasts 10 + 10/3 ≈ 13.3 s and earns the head-start objective. Without
    /// one available, the button requests the chopper.
    /// </summary>
    private void OnLeftTriggerPressed()
    {
        if (hasParagliderAvailable)
        {
            GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.HeadStart, true);
            float duration = 10 + 10 / 3f;
            Instance.TurnOnBoost(duration, true, false);
        }
        else
        {
            chopper.RequestChopper();
        }
    }

    private void OnRightTriggerPressed()
    {
        if (hasSuperParagliderAvailable)
        {
            GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.SuperHeadStart, true);
            // A super head start lasts 30 + 10/3 ≈ 33.3 s and is passed as the mega boost, which
            // decrements the super head-start count instead.
            float duration = 30 + 10 / 3f;
            Instance.TurnOnBoost(duration, true, true);
        }
        else
        {
            chopper.RequestChopper();
        }
    }

    /// <summary>
    /// A jump is accepted from the ground states, but on a toboggan only off the slope. In the
    /// second half of a jump, rocket shoes double-jump; without them the swipe queues another jump
    /// for landing.
    /// </summary>
    private void OnUpDesired()
    {
        if (movementState == MovementState.Running
            || movementState == MovementState.Sliding
			|| movementState == MovementState.MiningCart
			|| (movementState == MovementState.Toboggan && !isInIncline))
        {
            BeginJump();
        }
        else if (movementState == MovementState.Jumping
            && scheduledMovementState == MovementState.None
            && timer > 0.5f * JumpTime
            && isDoubleJumping == false)
        {
            if (GameState.Instance.IsGearEquipped(StoreItem.Gear.RocketShoes))
            {
                isDoubleJumping = true;
                // Mirroring the timer keeps the height continuous and restarts the climb. For
                // example, at 0.6 s the timer becomes 0.25 s and both give h ≈ 0.83, so y stays ≈
                // 1.66 while the arc now rises again.
                timer = JumpTime - timer;
                AudioMgr.Instance.PlayAtVolume(SndSfxDoubleJump, 1);
                adventurerAnimation.Stop();
                // Syncs the jump clip to the mirrored point in the arc.
                adventurerAnimation[jumpString].normalizedTime = timer / JumpTime;
                adventurerAnimation.Play(jumpString);
                GameState.Instance.DoubleJumpCount++;
                adventurerMesh.RocketBootLeftFlames.SetActiveRecursively(true);
                adventurerMesh.RocketBootRightFlames.SetActiveRecursively(true);
                Invoke("TurnOffRocketBootFlames", 0.25f);
            }
            else
            {
                scheduledMovementState = MovementState.Jumping;            
            }            
        }
    }

    /// <summary>
    /// A slide starts from running or extends a slide in progress. In the second half of a jump,
    /// outside a cart or toboggan, it is queued for landing.
    /// </summary>
    private void OnDownDesired()
    {
        if (movementState == MovementState.Running
            || movementState == MovementState.Sliding)
        {
            BeginSlide();
        }
        else if (movementState == MovementState.Jumping
            && scheduledMovementState == MovementState.None
            && timer > 0.5f * JumpTime
            && isInMiningCart == false
            && isInToboggan == false)
        {
            scheduledMovementState = MovementState.Sliding;
        }
    }

    /// <summary>
    /// Only controller swipes set the stick flags. Touch steering comes from tilt instead.
    /// </summary>
    private void OnLeftDesired()
    {
        if (isUsingController)
        {
            isLeftStickPressed = true;
            isRightStickPressed = false;
        }
    }

    private void OnRightDesired()
    {
        if (isUsingController)
        {
            isLeftStickPressed = false;
            isRightStickPressed = true;
        }
    }

    /// <summary>
    /// Only a trip outside a turn window, off a slope and without autorun counts. The first one
    /// stumbles and starts a 15-second window, since Invoke takes TripFrameTime as seconds. A
    /// second trip inside that window leads to BeginTripCrash.
    /// </summary>
    void HandleTrip(bool isCollision)
    {
        if (!isInsideTurnTrigger)
        {
            if (isCollision || movementState == MovementState.Running)
            {
                if (!isInIncline && !isAutorunEnabled)
                {
                    if (isCloseToAnimal)
                    {
                        BeginTripCrash();
                    }
                    else
                    {
                        isCloseToAnimal = true;
                        Invoke("OnAnimalGone", TripFrameTime);
                        BeginTrip();
                        FireEventBeginTrip();
                    }
                }
            }
        }
    }

    void OnAnimalGone()
    {
        isCloseToAnimal = false;
    }

    /// <summary>
    /// Restores the standing collider and crossfades to the run clip over 0.25 s, stopping other
    /// clips. It also stops the slide loop that BeginInclineSlide may have started.
    /// </summary>
    void BeginRunning()
    {
        movementState = MovementState.Running;
        FireEventMovementStateChanged(movementState);
        adventurerAnimation.CrossFade(runString, 0.25f, PlayMode.StopAll);
        adventurerCollider.center = NormalColliderCenter;
        adventurerCollider.size = NormalColliderSize;
        slideAudioSource.Stop();
    }

    void BeginJump()
    {
        // Every started jump counts, including queued repeat jumps and river exits.
        jumpCount++;
        adventurerCollider.center = NormalColliderCenter;
        adventurerCollider.size = NormalColliderSize;
        // Cancelling the slide end stops it from calling BeginRunning in mid-air.
        CancelInvoke("OnSlidingComplete");
        movementState = MovementState.Jumping;
        FireEventMovementStateChanged(movementState);
        timer = 0;
        isDoubleJumping = false;
        adventurerAnimation.Stop();
        // The integer roll covers 0 to 99, and 71 to 99 play the flip clip, about 29% of jumps; a
        // forced-flip trigger always flips.
        int rand = UnityEngine.Random.Range(0, 100);
        if (rand > 70 || isInForcedFlipTrigger)
        {
            adventurerAnimation.Play(flipString);
            AudioMgr.Instance.PlayAtVolume(SndSfxFlip, 1);
        }
        else
        {
            adventurerAnimation.Play(jumpString);
        }
        AudioMgr.Instance.PlayAtVolume(SndVoJump, 1);
        if (GameState.Instance.CurrentCharacter == 6)
        {
            AudioMgr.Instance.PlayAtVolume(SndSfxJetpackJump, 1);
        }
        // The cart ride continues after landing because isInMiningCart stays true while the root
        // leaves its parent.
        if (isInMiningCart)
        {
            adventurerTransform.parent = null;
            adventurerTransform.rotation = Quaternion.identity;
            adventurerTransform.position = Vector3.zero;
        }
        FireEventBeginJump();
    }

    void TurnOffRocketBootFlames()
    {
        adventurerMesh.RocketBootLeftFlames.SetActiveRecursively(false);
        adventurerMesh.RocketBootRightFlames.SetActiveRecursively(false);
    }

    /// <summary>
    /// Shrinks the collider and, on a fresh slide, counts it and blends from run into the slide
    /// clips. Sliding again while already sliding only restarts the one-second timer.
    /// </summary>
    void BeginSlide()
    {
        adventurerCollider.center = SlidingColliderCenter;
        adventurerCollider.size = SlidingColliderSize;
        if (movementState != MovementState.Sliding)
        {
            slideCount++;
            adventurerAnimation.Blend(runString, 0, 0.25f);
            if (GameState.Instance.CurrentCharacter == 6)
            {
                // Character 6 has its own entry and slide clips and a jetpack slide sound; other
                // characters blend the left and right slide clips that UpdateAccelerometer
                // weights.
                adventurerAnimation.Blend(slideEnterString, 1);
                adventurerAnimation.Blend(slideString, 1);
                AudioMgr.Instance.PlayAtVolume(SndSfxJetpackSlide, 1);
            }
            else
            {
                adventurerAnimation.Blend(slideRightString, 1);
                adventurerAnimation.Blend(slideLeftString, 1);
                AudioMgr.Instance.PlayAtVolume(SndSfxSlide, 1);
            }
        }
        movementState = MovementState.Sliding;
        FireEventMovementStateChanged(movementState);
        timer = 0;
        CancelInvoke("OnSlidingComplete");
        Invoke("OnSlidingComplete", SlideTime);
    }

    /// <summary>
    /// A slope slide has no end timer; it lasts until an End, Exit or other trigger changes the
    /// state. The looping slide sound starts only for characters other than 6, and BeginRunning
    /// stops it.
    /// </summary>
    public void BeginInclineSlide()
    {
        CancelInvoke("OnSlidingComplete");
        adventurerCollider.center = SlidingColliderCenter;
        adventurerCollider.size = SlidingColliderSize;
        if (movementState != MovementState.InclineSliding && movementState != MovementState.Sliding)
        {
            adventurerAnimation.Blend(runString, 0, 0.25f);
            if (GameState.Instance.CurrentCharacter == 6)
            {
                adventurerAnimation.Blend(slideString, 1);
            }
            else
            {
                adventurerAnimation.Blend(slideRightString, 1);
                adventurerAnimation.Blend(slideLeftString, 1);
                AudioMgr.Instance.PlayAtVolume(SndSfxSlide, 1);
                slideAudioSource.Play();
            }
        }
        movementState = MovementState.InclineSliding;
        FireEventMovementStateChanged(movementState);
        timer = 0;
    }

    public void BeginBaseJump()
    {
        CancelInvoke("OnSlidingComplete");
        isInBasejump = true;
        // Clearing the filtered y makes the dive start level instead of carrying over an old
        // vertical reading.
        lowPassAcceleration.y = 0;
        accelerometerCenter = BaseJumpAccelerometerCenter;
        accelerometerMaxDelta = BaseJumpAccelerometerDelta;
        maxHorizontalOffset = MaxBaseJumpHorizontalOffset;
        adventurerAnimation.Play(baseJumpCenterString, PlayMode.StopAll);
        adventurerAnimation.Blend(baseJumpLeftString, 0);
        adventurerAnimation.Blend(baseJumpRightString, 0);
        adventurerAnimation.Blend(baseJumpForwardString, 0);
        adventurerAnimation.Blend(baseJumpBackwardString, 0);
        movementState = MovementState.BaseJumping;
        FireEventMovementStateChanged(movementState);
        parachuteAudioSource.Play();
        timer = 0;
        Invoke("ShowSpeedLines", 0.25f);
    }
	
	public void ShowSpeedLines()
	{
		SpeedLines.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Boarding sets autorun, so obstacles are ignored for the ride, and hides character items. The
	/// mesh is raised 0.28 so it sits in the cart.
	/// </summary>
	public void BeginMiningCart()
    {
        isInMiningCart = true;
        if (GameState.Instance.CurrentCharacter == 8)
        {
            adventurerMesh.Surfboard.SetActiveRecursively(false);
        }
        movementState = MovementState.MiningCart;
        FireEventMovementStateChanged(movementState);
        cameraAnimation["CameraCrash"].speed = 1.5f;
        cameraAnimation.Play("CameraCrash");
        adventurerAnimation.Stop();
        adventurerAnimation.Play("miningcart");
        isAutorunEnabled = true;
        minecartAudioSource.Play();
        HideItems();
        adventurerTransform.localRotation = Quaternion.identity;
        adventurerTransform.localPosition = Vector3.zero;
        currentMeshTransform.localPosition = new Vector3(0, 0.28f, 0);
    }
    
	/// <summary>
	/// A toboggan ride also sets autorun. It ends at a gully Exit trigger or when the state is
	/// replaced.
	/// </summary>
	public void BeginToboggan()
    {
        isInToboggan = true;
        isAutorunEnabled = true;
        cameraAnimation["CameraCrash"].speed = 1.5f;
        cameraAnimation.Play("CameraCrash");
        adventurerAnimation.Stop();
        adventurerAnimation.Play("tobstand");
        movementState = MovementState.Toboggan;
        FireEventMovementStateChanged(movementState);
        HideItems();
    }

    /// <summary>
    /// Hides character 3's torch, character 4's ice axes or character 6's jetpack while a vehicle
    /// or the water is in use.
    /// </summary>
    void HideItems()
    {
        if (GameState.Instance.CurrentCharacter == 3)
        {
            adventurerMesh.Torch.SetActiveRecursively(false);
        }
        else if (GameState.Instance.CurrentCharacter == 4)
        {
            adventurerMesh.IceAxes[0].SetActiveRecursively(false);
            adventurerMesh.IceAxes[1].SetActiveRecursively(false);
        }
        else if (GameState.Instance.CurrentCharacter == 6)
        {
            StopJetpack();
        }
    }

    public void BeginKayak()
    {
        isInKayak = true;
        movementState = MovementState.Kayak;
        FireEventMovementStateChanged(movementState);
        adventurerAnimation.Stop();
        adventurerAnimation.Play("kayak");
        // movementState was set to Kayak just above, so the paddle is always shown here.
        if (movementState != MovementState.Paragliding)
        {
            adventurerMesh.KayakPaddle.SetActiveRecursively(true);
        }
        if (GameState.Instance.CurrentCharacter == 8)
        {
            adventurerMesh.Surfboard.SetActiveRecursively(false);
        }
        cameraAnimation["CameraCrash"].speed = 1.5f;
        cameraAnimation.Play("CameraCrash");
        HideItems();
    }

    public void BeginRib()
    {
        isInRib = true;
        movementState = MovementState.Rib;
        FireEventMovementStateChanged(movementState);
        adventurerAnimation.Stop();
        adventurerAnimation.Play("boatstraight");
        ribAudioSource.Play();
        if (GameState.Instance.CurrentCharacter == 8)
        {
            adventurerMesh.Surfboard.SetActiveRecursively(false);
        }
        cameraAnimation["CameraCrash"].speed = 1.5f;
        cameraAnimation.Play("CameraCrash");
        HideItems();
    }

    /// <summary>
    /// Blends the swim clip in after stopping all others. Steering then uses the river window set
    /// in OnExitRiverStart.
    /// </summary>
    public void BeginSwimming()
    {
        CancelInvoke("OnSlidingComplete");
        adventurerAnimation.Stop();
        adventurerAnimation.Blend("swim", 1);
        AudioMgr.Instance.PlayAtVolume(SndSfxSlide, 1);
        movementState = MovementState.Swimming;
        FireEventMovementStateChanged(movementState);
        timer = 0;
    }

    /// <summary>
    /// The death sequence runs on a timer: gravity pulls the character down, BeginCrash follows
    /// after 0.35 s, and OnDeath 1 s after that.
    /// </summary>
    public void BeginFall()
    {
        CancelInvoke("OnSlidingComplete");
        CancelInvoke("OnTrippingComplete");
        movementState = MovementState.Falling;
        FireEventMovementStateChanged(movementState);
        adventurerRigidbody.useGravity = true;
        adventurerAnimation.CrossFade("fall", 0.25f, PlayMode.StopAll);
        Invoke("BeginCrash", 0.35f);
        AudioMgr.Instance.PlayAtVolume(SndVoFall, 1);
        FireEventBeginFall();
    }

    /// <summary>
    /// Freezes the run clip, hides the root's first child and shakes the camera. OnDeath follows 1
    /// s later.
    /// </summary>
    public void BeginCrash()
    {
        CancelInvoke("OnSlidingComplete");
        CancelInvoke("OnTrippingComplete");
        movementState = MovementState.Crashing;
        FireEventMovementStateChanged(movementState);
        runAnimationState.speed = 0;
        adventurerTransform.GetChild(0).gameObject.SetActiveRecursively(false);
        cameraAnimation["CameraCrash"].speed = 1;
        cameraAnimation.Play("CameraCrash");
        Invoke("OnDeath", 1);
        AudioMgr.Instance.PlayAtVolume(SndSfxCrash, 1);
        AudioMgr.Instance.PlayAtVolume(SndVoHurt, 1);
        FireEventBeginCrash();
    }
    
    /// <summary>
    /// A stumble: the trip clip plays once, then OnTrippingComplete returns to running or sliding
    /// after tripAnimationLength.
    /// </summary>
    void BeginTrip()
    {
        CancelInvoke("OnSlidingComplete");
        adventurerAnimation.Stop(Adventurer.runString);
        adventurerAnimation.Play("trip");
        movementState = MovementState.Tripping;
        FireEventMovementStateChanged(movementState);
        cameraAnimation["CameraCrash"].speed = 2;
        cameraAnimation.Play("CameraCrash");
        Invoke("OnTrippingComplete", tripAnimationLength);
        AudioMgr.Instance.PlayAtVolume(SndSfxTripBear, 1);
        AudioMgr.Instance.PlayVO(SndVoTrip2);
    }

    /// <summary>
    /// The second trip inside the window. The death piece becomes the nearest platform, because no
    /// collider identifies one here, and OnDeath follows after 1 s.
    /// </summary>
    void BeginTripCrash()
    {
        CancelInvoke("OnSlidingComplete");
        CancelInvoke("OnTrippingComplete");
        movementState = MovementState.Crashing;
        FireEventMovementStateChanged(movementState);
        runAnimationState.speed = 0;
        cameraAnimation["CameraCrash"].speed = 1;
        cameraAnimation.Play("CameraCrash");
        deathPlatformPiece = GameWorld.Instance.GetNearestPlatformToPlayer();
        FireEventBeginEaten();
        Invoke("OnDeath", 1);
        AudioMgr.Instance.PlayAtVolume(SndSfxCrash, 1);
        AudioMgr.Instance.PlayAtVolume(SndVoHurt, 1);
    }
    
    /// <summary>
    /// Invoked by name SlideTime after the last down swipe.
    /// </summary>
    void OnSlidingComplete()
    {
        adventurerCollider.center = NormalColliderCenter;
        adventurerCollider.size = NormalColliderSize;
        BeginRunning();
        slideAudioSource.Stop();
    }

    /// <summary>
    /// A trip that ends on a slope resumes sliding instead of running.
    /// </summary>
    void OnTrippingComplete()
    {
        if (isInIncline)
        {
            BeginInclineSlide();
        }
        else
        {
            BeginRunning();
        }
    }
    
    /// <summary>
    /// Looks the piece up on the collider or its parents, so deathPlatformPiece may be null.
    /// </summary>
    void SetDeathPlatformPiece(Collider otherCollider)
    {
        deathPlatformPiece = GetPlatformPiece(otherCollider);
    }

    /// <summary>
    /// Without a ghost run active, the chopper rescues the character when it is flying over, in zen
    /// mode, or when a flare rolls true. Otherwise GameState's save-me state starts, first flagging
    /// that a spirit can be used when one is in stock outside zen mode and the tutorial.
    /// </summary>
    void OnDeath()
    {
        // The flare roll takes integers 0 to 99, and below 25 succeeds, a 25% chance. flareEnabled
        // fires whenever the roll succeeded and a rescue followed, even if the chopper alone would
        // have rescued.
        bool flareActivated = GameState.Instance.IsGearEquipped(StoreItem.Gear.Flare) && UnityEngine.Random.Range (0,100) < 25;
        if (!isSpiritOfAdventureActive
            && (chopper.CurrentChopperState == Chopper.ChopperState.FlyingOver
                || GameState.Instance.ZenModeActive
                || flareActivated))
        {
            // The rescue resets the character first, then hangs it from the chopper with the
            // collider off until OnChopperStateChange releases it.
            ResetWorldAndCharacterBeforeRescue();
            runAnimationState.speed = 0;
            adventurerTransform.parent = chopper.transform;
            adventurerTransform.localPosition = chopper.HangTransform.localPosition;
            adventurerTransform.localRotation = Quaternion.identity;
            adventurerCollider.enabled = false;
            adventurerAnimation.Stop();
            adventurerAnimation.Play("ropehang");
            chopper.BeginRescue();
            AudioMgr.Instance.PlayAtVolume(SndSfxChopperEnd, 1);
            FireEventDeath();
            movementState = MovementState.Dead;
            FireEventMovementStateChanged(movementState);
			if (flareActivated)
			{
				FireEventFlareEnabled();
			}
        }
        else
        {
            if (!isSpiritOfAdventureActive
                && GameState.Instance.SpiritOfAdventureCount > 0
                && !GameState.Instance.ZenModeActive
                && !GameState.Instance.IsTutorialActive)
            {
                GameState.isHaveUsePrpo = true;
                GameState.IsHaveBackGame = false;
                GameState.EnterSaveMeState();
            }
            else
            {
                GameState.EnterSaveMeState();
            }
        }
    }

    /// <summary>
    /// With no spirit in stock it ends the run. Otherwise it resets the character and gives a ghost
    /// run: controllable, autorun on, ghost material, items hidden, the speed before death restored
    /// and one spirit used. BeginSpiritFade runs 10 s later and BeginCrash at 15 s.
    /// </summary>
    void GameState_UsePrpo()
    {
        if (GameState.Instance.SpiritOfAdventureCount <= 0)
        {
            GameState.EnterSaveMeGameOver();
        }
        else {
            ResetWorldAndCharacterBeforeRescue();
            adventurerTransform.parent = null;
            adventurerTransform.position = Vector3.zero;
            adventurerTransform.rotation = Quaternion.identity;
            adventurerTransform.localScale = new Vector3(1, 1, 1);
            adventurerCollider.enabled = true;
            isControllable = true;
            isAutorunEnabled = true;
            isSpiritOfAdventureActive = true;
            adventurerMesh.GryllsRenderer.material = GhostMaterial;
            adventurerMesh.GryllsRenderer.GetComponent<Animation>().Play();
            if (adventurerMesh.JetpackRenderer != null)
            {
                adventurerMesh.JetpackRenderer.material = GhostMaterial;
                if (adventurerMesh.JetpackRenderer.GetComponent<Animation>() != null)
                    adventurerMesh.JetpackRenderer.GetComponent<Animation>().Play();
            }
            ResetVehiclesAfterRescue();
            FireEventSpiritOfAdventureEnabled();
            if (GameState.Instance.CurrentCharacter == 3)
            {
                adventurerMesh.Torch.SetActiveRecursively(false);
            }
            else if (GameState.Instance.CurrentCharacter == 4)
            {
                adventurerMesh.IceAxes[0].SetActiveRecursively(false);
                adventurerMesh.IceAxes[1].SetActiveRecursively(false);
            }
            else if (GameState.Instance.CurrentCharacter == 8)
            {
                adventurerMesh.Surfboard.SetActiveRecursively(false);
            }
            adventurerMesh.RocketBoots.SetActiveRecursively(false);
            adventurerMesh.MarathonNumber.SetActiveRecursively(false);
            adventurerMesh.GryllsRenderer.material.color = new Color(0.5529412f, 0.8862745f, 1.0f, 1.0f);
            if (adventurerMesh.JetpackRenderer != null)
            {
                adventurerMesh.JetpackRenderer.material.color = new Color(0.5529412f, 0.8862745f, 1.0f, 1.0f);
            }
            if (adventurerMesh.ExtraItem != null)
            {
                adventurerMesh.ExtraItem.SetActiveRecursively(false);
            }
            // For example, a preDeathSpeed of 12 sets the current speed to 12 and the maximum to
            // 12.1. It is then set to -100 so a later rescue does not apply it again.
            if(GameWorld.Instance.preDeathSpeed > 0f )
            {
                GameWorld.Instance.currentSpeed = GameWorld.Instance.preDeathSpeed;
                GameWorld.Instance.currentMaxSpeed = GameWorld.Instance.currentSpeed + 0.1f;
                GameWorld.Instance.preDeathSpeed = -100.0f;
            }
			
            ResetVehiclesAfterRescue();
            GameState.Instance.SpiritOfAdventureCount--;
            GameState.isHaveUsePrpo = false;
            GameState.isSaveMePanel = false;
            // 15 − 15/3 = 10 s, so the 5-second fade tween ends exactly when the crash is invoked.
            Invoke("BeginSpiritFade", 15f - 15f / 3);
            Invoke("BeginCrash", 15f);
        }
    }

    private void HandleSaveMeCanceled()
    {
        GameOver();
    }
    
    /// <summary>
    /// Resumes after the save-me: shows the gameplay panel, resets the character in place, restores
    /// the speed before death and sends the chopper sprinting, then picks the vehicle to resume.
    /// </summary>
    private void HandleSaveMe()
    {
        UIPanelManager.instance.BringIn("GameplayPanel");
        ResetWorldAndCharacterBeforeRescue();
        adventurerTransform.parent = null;
        adventurerTransform.position = Vector3.zero;
        adventurerTransform.rotation = Quaternion.identity;
        adventurerTransform.localScale = new Vector3(1, 1, 1);
        adventurerCollider.enabled = true;
        isControllable = true;
        chopper.BeginSprint();
        if (GameWorld.Instance.preDeathSpeed > 0)
        {
            GameWorld.Instance.currentSpeed = GameWorld.Instance.preDeathSpeed;
            GameWorld.Instance.currentMaxSpeed = GameWorld.Instance.currentSpeed + 0.1f;
            GameWorld.Instance.preDeathSpeed = -100;
        }
        ResetVehiclesAfterRescue();
    }

    /// <summary>
    /// Freezes time, stops every loop, adds this run's jumps and slides to the lifetime totals and
    /// grants any objectives now reached, then fires death and game over and sets the state to
    /// Dead.
    /// </summary>
    void GameOver()
    {
        Time.timeScale = 0;
        GameState gameState = GameState.Instance;
        
        SfxLoopsStop();
        
        gameState.TotalJumps += jumpCount;
        gameState.TotalSlides += slideCount;
        
        float completePercent = (float)gameState.TotalJumps / JumpCountObjective;
        if (completePercent > 1f)
        {
            completePercent = 1;
        }
        // For example, 480 lifetime jumps plus 25 this run gives 505, which is more than 500 and
        // earns the objective; exactly 500 would not.
        if (gameState.TotalJumps > JumpCountObjective)
        {
            gameState.SetIsObjectiveEarned(GameState.SaveKey.Jump, true);
        }
        completePercent = (float)gameState.TotalSlides / SlideCountObjective;
        if (completePercent > 1f)
        {
            completePercent = 1;
        }
        if (gameState.TotalSlides > SlideCountObjective)
        {
            gameState.SetIsObjectiveEarned(GameState.SaveKey.Slide, true);
        }
        completePercent = (float)gameState.DoubleJumpCount / DoubleJumpCountObjective1;
        if (completePercent > 1f)
        {
            completePercent = 1;
        }
        if (gameState.DoubleJumpCount >= DoubleJumpCountObjective1)
        {
            gameState.SetIsObjectiveEarned(GameState.SaveKey.DoubleJump1, true);
        }
        completePercent = (float)gameState.DoubleJumpCount / DoubleJumpCountObjective2;
        if (completePercent > 1f)
        {
            completePercent = 1;
        }
        if (gameState.DoubleJumpCount >= DoubleJumpCountObjective2)
        {
            gameState.SetIsObjectiveEarned(GameState.SaveKey.DoubleJump2, true);
        }
        completePercent = (float)gameState.TotalGatorsJumped / AlligatorJumpCountObjective1;
        if (completePercent > 1f)
        {
            completePercent = 1;
        }
        completePercent = (float)gameState.TotalGatorsJumped / AlligatorJumpCountObjective2;
        if (completePercent > 1f)
        {
            completePercent = 1;
        }
        FireEventDeath();
        GameState.FireEventGameOver();
        movementState = MovementState.Dead;
        FireEventMovementStateChanged(movementState);
    }

    /// <summary>
    /// Same path as a crash timing out.
    /// </summary>
    void OnKeepRunningTimeElapsed()
    {
        OnDeath();
    }

    /// <summary>
    /// Restarts time, which GameOver had stopped, and runs the same chopper hang as the rescue
    /// branch of OnDeath.
    /// </summary>
    void OnKeepRunningVideoWatched()
    {
        Time.timeScale = 1;
        ResetWorldAndCharacterBeforeRescue();
        runAnimationState.speed = 0;
        adventurerTransform.parent = chopper.transform;
        adventurerTransform.localPosition = chopper.HangTransform.localPosition;
        adventurerTransform.localRotation = Quaternion.identity;
        adventurerCollider.enabled = false;
        adventurerAnimation.Stop();
        adventurerAnimation.Play("ropehang");
        chopper.BeginRescue();
        AudioMgr.Instance.PlayAtVolume(SndSfxChopperEnd, 1);
        FireEventDeath();
        movementState = MovementState.Dead;
        FireEventMovementStateChanged(movementState);
    }
    /// <summary>
    /// Tweens the ghost tint's alpha to 0 over 5 s on the mesh and, if present, the jetpack.
    /// </summary>
    void BeginSpiritFade()
    {
        Go.to(adventurerMesh.GryllsRenderer.material, 5, spiritOfAdventureTweenConfig);
        if (adventurerMesh.JetpackRenderer != null)
        {
            Go.to(adventurerMesh.JetpackRenderer.material, 5, spiritOfAdventureTweenConfig);
        }
    }

    /// <summary>
    /// Once the chopper starts refuelling after a rescue, it awards the matching resurrect
    /// objective, drops the character back at the origin controllable, and gives a one-second
    /// boost. Together with the two-second fade, that keeps autorun on for about 3 s before the
    /// vehicle is chosen.
    /// </summary>
    void OnChopperStateChange(Chopper.ChopperState newState)
    {
        if (newState == Chopper.ChopperState.RefuelingAfterRescue)
        {
            if (chopper.IsSuperChopper)
            {
                GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.SuperResurrect, true);
            }
            else
            {
                GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.Resurrect, true);
            }
            MagnetParticleGameObject.SetActiveRecursively(false);
            MagnetTriggerGameObject.SetActiveRecursively(false);
            adventurerTransform.parent = null;
            adventurerTransform.position = Vector3.zero;
            adventurerTransform.rotation = Quaternion.identity;
            adventurerTransform.localScale = new Vector3(1, 1, 1);
            adventurerCollider.enabled = true;
            isControllable = true;
            TurnOnBoost(1, false, false);
            adventurerAnimation.Stop();
            runAnimationState.speed = 1;
            AudioMgr.Instance.PlayAtVolume(SndSfxChopperStart, 1);
            ResetVehiclesAfterRescue();
        }
    }

    /// <summary>
    /// Reorients the world from the death piece, then runs Reset in recovery mode. Run counters,
    /// the slope, river and base-jump flags, and the controller choice are saved around the call
    /// because Reset clears them.
    /// </summary>
    void ResetWorldAndCharacterBeforeRescue()
    {
        GameWorld.Instance.OrientWorldToNextSafePiece(deathPlatformPiece);
        int jumpCount = this.jumpCount;
        int slideCount = this.slideCount;
        bool isInIncline = this.isInIncline;
        bool isUsingController = this.isUsingController;
        bool isInBasejump = this.isInBasejump;
        bool isInRiver = this.isInRiver;
        isResettingAfterRecovery = true;
        Reset();
        this.jumpCount = jumpCount;
        this.slideCount = slideCount;
        this.isInIncline = isInIncline;
        this.isInBasejump = isInBasejump;
        this.isInRiver = isInRiver;
        this.isUsingController = isUsingController;
    }

    /// <summary>
    /// Chooses the state to resume, in priority order: slope (toboggan or slide), river, mining
    /// cart, base jump, then running. After a recovery reset isInMiningCart is false, so only an
    /// EnterCollider child on the death piece brings the cart back; when called from TurnOffBoost
    /// the live flag counts too.
    /// </summary>
    void ResetVehiclesAfterRescue()
    {
        if (isInIncline)
        {
            if (GameWorld.Instance.EnvironmentBeingDisplayed == GameWorld.Environment.Patagonia
                && GameState.Instance.IsGearEquipped(StoreItem.Gear.Toboggan))
            {
                BeginToboggan();
            }
            else
            {
                BeginInclineSlide();
            }
        }
        else if (isInRiver)
        {
            OnExitRiverStart();
            HideItems();
        }
        else if (GameWorld.Instance.EnvironmentBeingDisplayed == GameWorld.Environment.Forest
            && GameState.Instance.IsGearEquipped(StoreItem.Gear.MiningCart)
            && ((isInMiningCart && movementState != MovementState.Paragliding)
                || deathPlatformPiece.transform.FindChild("EnterCollider") != null))
        {
            BeginMiningCart();
        }
        else if (isInBasejump || deathPlatformPiece.tag == "BaseStart")
        {
            adventurerAnimation.Stop();
            BeginBaseJump();
        }
        else
        {
            BeginRunning();
        }
    }

    public void OnGoodVo()
    {
        // The good-job voice line plays on about half of the calls.
        float rand = UnityEngine.Random.Range(0.0f, 1.0f);
        if (rand >= 0.5f)
        {
            AudioMgr.Instance.PlayVO(SndVoGood);
        }
    }

    /// <summary>
    /// A magnet restarts its timer and particles. A boost runs for 4 s plus the fade. A golden grub
    /// adds one or two grubs, and other power-up types only play the collect voice line.
    /// </summary>
    void OnPowerUpCollected(PowerUp.Type type)
    {
        if (type == PowerUp.Type.CoinMagnet)
        {
            MagnetParticleGameObject.SetActiveRecursively(true);
            MagnetTriggerGameObject.SetActiveRecursively(true);
            // Cancelling first makes a new pickup replace the running timer instead of stacking a
            // second one.
            CancelInvoke("TurnOffMagnet");
            isMagnetFading = false;
            for (int i = 0; i < magnetParticleSystems.Length; i++)
            {
                magnetParticleSystems[i].startSize = magnetStartSizes[i];
            }
            // For example, CoinMagnetLevel 4 gives 20 s before TurnOffMagnet starts the shrink.
            float duration = MagnetDurations[GameState.Instance.CoinMagnetLevel];
            Invoke("TurnOffMagnet", duration);
            AudioMgr.Instance.PlayAtVolume(SndSfxMagnetStart, 1);
            magnetAudioSource.Play();
            FireEventMagnetEnabled();
        }
        else if (type == PowerUp.Type.Boost)
        {
            float duration = 2 + 2 * 1;
            TurnOnBoost(duration, false, false);
            float rand = UnityEngine.Random.Range(0.0f, 1.0f);
            if (rand >= 0.5f)
            {
                AudioMgr.Instance.PlayVO(SndVoBoost);
            }
        }
        else if (type == PowerUp.Type.GoldenGrub)
        {
            // PremiumCounterfeit doubles each golden grub to 2.
            GameState.Instance.GrubCount += GameState.Instance.PremiumCounterfeit ? 2 : 1;
            AudioMgr.Instance.PlayVO(SndVoCollect);
        }
        else if (type != PowerUp.Type.Boost)
        {
            AudioMgr.Instance.PlayVO(SndVoCollect);
        }
    }

    /// <summary>
    /// Sets boost and autorun and restarts the off timer for duration seconds. Paraglider boosts
    /// spend one head start, switch to the glider with its 5×3×2 collider and move the mesh onto
    /// the glider seat; other boosts show the boost particles at full opacity.
    /// </summary>
    public void TurnOnBoost(float duration, bool isParaglider, bool isMegaBoost)
    {
        isBoostEnabled = true;
        isAutorunEnabled = true;
        isBoostFading = false;
        CancelInvoke("TurnOffBoost");
        // Stops a slide in progress from ending into running while the boost is on.
        CancelInvoke("OnSlidingComplete");
        Invoke("TurnOffBoost", duration);
        cameraAnimation["CameraCrash"].speed = 1.5f;
        cameraAnimation.Play("CameraCrash");
        if (isParaglider)
        {
            if (isMegaBoost)
            {
                GameState.Instance.SuperHeadStartCount--;
            }
            else
            {
                GameState.Instance.HeadStartCount--;
            }
            movementState = MovementState.Paragliding;
            FireEventMovementStateChanged(movementState);
            adventurerAnimation.Stop();
            adventurerAnimation.Play("sit");
            adventurerTransform.position = Vector3.zero;
            adventurerCollider.center = ParagliderColliderCenter;
            adventurerCollider.size = ParagliderColliderSize;
            ParagliderGameObject.SetActiveRecursively(true);
            ParagliderGameObject.transform.position = Vector3.zero;
            ParagliderGameObject.transform.rotation = Quaternion.identity;
            // The world position is set before reparenting, and assigning a Transform's parent
            // keeps world position, so the mesh stays on the seat.
            currentMeshTransform.position = ParagliderSitTransform.position;
            currentMeshTransform.parent = ParagliderGameObject.transform;
            AudioMgr.Instance.PlayAtVolume(SndSfxGliderStart, 1);
            gliderAudioSource.Play();
            if (GameState.Instance.CurrentCharacter == 6)
            {
                StopJetpack();
            }
        }
        else
        {
            BoostParticleGameObject.SetActiveRecursively(true);
            for (int i = 0; i < boostParticleSystems.Length; i++)
            {
                boostParticleSystems[i].startColor = Color.white;
            }
            AudioMgr.Instance.PlayAtVolume(SndSfxBoostStart, 1);
        }
        FireEventBoostEnabled(isParaglider);
    }

    void TurnOffMagnet()
    {
        isMagnetFading = true;
        magnetFadeTimer = 0;
        AudioMgr.Instance.PlayAtVolume(SndSfxMagnetEnd, 1);
        magnetAudioSource.Stop();
    }

    /// <summary>
    /// Starts the two-second fade that Update finishes. When paragliding, it also puts the mesh
    /// back on the root, hides the glider, and shows boost particles so a fade plays. It then sets
    /// the state to None so ResetVehiclesAfterRescue picks where to resume.
    /// </summary>
    void TurnOffBoost()
    {
        isBoostFading = true;
        boostFadeTimer = 0;
        if (movementState == MovementState.Paragliding)
        {
            currentMeshTransform.parent = adventurerTransform;
            ParagliderGameObject.SetActiveRecursively(false);
            currentMeshTransform.localPosition = Vector3.zero;
            currentMeshTransform.localRotation = Quaternion.identity;
            currentMeshTransform.localScale = new Vector3(1, 1, 1);
            if (GameState.Instance.CurrentCharacter == 6)
            {
                StartJetpack();
            }
            AudioMgr.Instance.PlayAtVolume(SndSfxGliderStop, 1);
            gliderAudioSource.Stop();
            BoostParticleGameObject.SetActiveRecursively(true);
            for (int i = 0; i < boostParticleSystems.Length; i++)
            {
                boostParticleSystems[i].startColor = Color.white;
            }
            adventurerAnimation.Stop("sit");
            movementState = MovementState.None;
            FireEventMovementStateChanged(movementState);
            ResetVehiclesAfterRescue();
        }
        AudioMgr.Instance.PlayAtVolume(SndSfxBoostEnd, 1);
        FireEventBoostFading();
    }

    /// <summary>
    /// Seven looping sources get their clips, loop on, and no auto-play. Slide, river and rib are
    /// halved in volume, and the river loop is pitched down to 0.6.
    /// </summary>
    void SfxLoopsSetup()
    {
        magnetAudioSource.clip = SndSfxMagnetLoop;
        slideAudioSource.clip = SndSfxSlideLoop;
        gliderAudioSource.clip = SndSfxGliderLoop;
        parachuteAudioSource.clip = SndSfxWind;
        riverAudioSource.clip = SndSfxRiverLoop;
        minecartAudioSource.clip = SndSfxMineCartLoop;
        ribAudioSource.clip = SndSfxRibLoop;

        magnetAudioSource.playOnAwake = false;
        slideAudioSource.playOnAwake = false;
        gliderAudioSource.playOnAwake = false;
        parachuteAudioSource.playOnAwake = false;
        riverAudioSource.playOnAwake = false;
        minecartAudioSource.playOnAwake = false;
        ribAudioSource.playOnAwake = false;

        magnetAudioSource.loop = true;
        slideAudioSource.loop = true;
        gliderAudioSource.loop = true;
        parachuteAudioSource.loop = true;
        riverAudioSource.loop = true;
        minecartAudioSource.loop = true;
        ribAudioSource.loop = true;

        slideAudioSource.volume = 0.5f;
        riverAudioSource.volume = 0.5f;
        riverAudioSource.pitch = 0.6f;
        ribAudioSource.volume = 0.5f;
    }

    /// <summary>
    /// Stops all eight looping sources, including the jetpack loop that StartJetpack set up.
    /// </summary>
    void SfxLoopsStop()
    {
        magnetAudioSource.Stop();
        slideAudioSource.Stop();
        gliderAudioSource.Stop();
        jetpackAudioSource.Stop();
        parachuteAudioSource.Stop();
        riverAudioSource.Stop();
        minecartAudioSource.Stop();
        ribAudioSource.Stop();
    }

    /// <summary>
    /// Invoked 1.5 s after the parachute opens. It maps the environment name to a music tag set;
    /// Forest and Patagonia share set 3, and other environments keep the current music.
    /// </summary>
    void MusicChange()
    {
        switch (GameWorld.Instance.EnvironmentBeingDisplayed.ToString())
        {
            case "Forest":
                MusicMgr.Play(MusicMgr.TagSets[3]);
                break;
            case "Sahara":
                MusicMgr.Play(MusicMgr.TagSets[1]);
                break;
            case "Jungle":
                MusicMgr.Play(MusicMgr.TagSets[0]);
                break;
            case "Patagonia":
                MusicMgr.Play(MusicMgr.TagSets[3]);
                break;
            case "Swamp":
                MusicMgr.Play(MusicMgr.TagSets[2]);
                break;
        }
    }

    /// <summary>
    /// Looks for PlatformPiece on the collider itself, then its parents, and logs the collider's
    /// name and returns null when neither has one.
    /// </summary>
    PlatformPiece GetPlatformPiece(Collider otherCollider)
    {
        PlatformPiece platformPiece = otherCollider.GetComponent<PlatformPiece>();
        if (platformPiece == null)
        {
            platformPiece = otherCollider.transform.GetComponentInParent<PlatformPiece>();
        }
        if (platformPiece == null)
        {
            Debug.Log(otherCollider.name);
        }
        return platformPiece;
    }

    public void OnLeftPaddleSplash()
    {
        if (isInKayak)
        {
        }
    }

    public void OnRightPaddleSplash()
    {
       if (isInKayak)
        {
        }
    }
}
