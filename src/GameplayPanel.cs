/*
 * Drives the in-run HUD: score, coin count, the radial coin meter, the tutorial slides and arrows,
 * distance markers, boost buttons, helicopter and utility icons, pause, and an in-run purchase
 * prompt. OnEnable subscribes handlers to static events from GameState, GameWorld, Adventurer,
 * Chopper, InputManager and the PaySdk callbacks, and OnDisable removes the same set.
 * OnStartNewGame resets per-run state and schedules OnIntroComplete. From there, coin and power-up
 * events flow through AddCoinCount into gameState's score and coin totals, and OnGameOver commits
 * the run's coins, distances and objectives. OnPausePressed is a toggle keyed on isPaused: it
 * stops time and audio when called unpaused and, when called paused, restarts them after a 3-2-1
 * countdown.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameplayPanel : MonoBehaviour
{
    /// <summary>
    /// Number of meter tiers; meterLevel is capped at MeterLevelCount - 1 (3) in AddCoinCount, and
    /// UpdateMeterLevelImages shows the tier whose index equals meterLevel.
    /// </summary>
    private const int MeterLevelCount = 4;
    /// <summary>
    /// Coins needed to fill the meter once; OnStartNewGame halves it to 50 when the CoinCounter
    /// gear is equipped.
    /// </summary>
    private const int CoinCountPerMeter = 100;
    private const float ScoreUpdatesPerSecond = 15.0f;
    /// <summary>
    /// Seconds between score-text refreshes in Update: 1 / 15 ≈ 0.0667 s.
    /// </summary>
    private const float ScoreUpdateTime = 1.0f / ScoreUpdatesPerSecond;
    /// <summary>
    /// Base bonus per meter fill, indexed by meterLevel after it is incremented in AddCoinCount, so
    /// entry 0 is not reached there; fills award 600, 750, then 1000 (capped) times the player
    /// level.
    /// </summary>
    private static int[] MeterFillValues = new int[MeterLevelCount] { 0, 100, 250, 500 };
    /// <summary>
    /// Distance past which coins are worth double, indexed by gameState.CoinValueLevel (0–10);
    /// level 0 holds Infinity, so it never doubles.
    /// </summary>
    private static float[] DoubleCoinValueDistances = new float[11] { Mathf.Infinity, 1500.0f, 1400.0f, 1300.0f, 1200.0f, 1000.0f, 1000.0f, 1000.0f, 1000.0f, 1000.0f, 1000.0f };
    /// <summary>
    /// Distance past which coins are worth triple, indexed like the double table; levels 0–5 hold
    /// Infinity, so only levels 6–10 can triple, e.g. level 6 at 3000.
    /// </summary>
    private static float[] TripleCoinValueDistances = new float[11] { Mathf.Infinity, Mathf.Infinity, Mathf.Infinity, Mathf.Infinity, Mathf.Infinity, Mathf.Infinity, 3000.0f, 2750.0f, 2500.0f, 2250.0f, 2000.0f };
    /// <summary>
    /// Coins added by one MegaCoin power-up, indexed by gameState.MegaCoinLevel; AddCoinCount adds
    /// these without the coin multipliers.
    /// </summary>
    private static int[] MegaCoinValues = new int[11] { 25, 25, 50, 75, 100, 125, 150, 175, 200, 225, 250 };
    private const int TutorialSlideCount = 4;
    public GameObject[] MeterLevelGameObjects;
	
	public GameObject[] ObjSnd3d;
	
	
    public SpriteText ScoreText;
    public SpriteText CoinText;
    public SpriteText LevelText;
    public GameObject LevelTextBG;
    public GameObject[] TutorialGameObjects;
    public GameObject TutorialArrow;
    public Transform DistanceMarkerTransform;
    public SpriteText DistanceMarkerText;
    public ParticleSystem MeterParticles;
    public GameObject RadialMeterGameObject;
    public Animation MaskAnimation;
    public GameObject HelicopterIcon;
    public GameObject HelicopterPlusIcon;
    public GameObject HelicopterPulse;
    public GameObject SuperBoost;
    public GameObject MegaBoost;
    public GameObject IconRun;
    public GameObject IconSlide;
    public GameObject IconJump;
    public GameObject IconDeath;
    public Chopper chopper;
    public GameObject WorldCameraGameObject;
    public Camera GUICamera;
    public SpriteText PauseCountdownText;
    public GameObject PauseButton;
    public GameObject ZenModeGameObject;
    public GameObject coinCounterBG;
    public GameObject HatchetIcon;
    public GameObject SoAIcon;
    public GameObject HerculesIcon;
    public GameObject TreasureArrowLeft;
    public GameObject TreasureArrowRight;
    public GameObject GPSArrowLeft;
    public GameObject GPSArrowRight;
    public SpriteText ItemUsedTitleText;
    public SpriteText ItemUsedText;
	
	public GameObject IsBuyCoins;
	public GameObject IsBuyGrubs;
    /// <summary>
    /// Score thresholds for the single-run objectives; index i maps to SaveKey.SingleScore0 + i in
    /// OnGameOver, so those keys are expected to be consecutive.
    /// </summary>
    private static long[] SingleRunObjectiveScores = new long[7]
	{ 
		10000,
		50000,
		100000,
		500000,
		1000000,
		5000000,
		10000000
	};
    /// <summary>
    /// Lifetime coin thresholds; index i maps to SaveKey.TotalCoins0 + i in OnGameOver.
    /// </summary>
    private static long[] TotalCoinsObjectives = new long[4] { 1000, 10000, 100000, 500000 };
    /// <summary>
    /// Three utility-icon slots captured in Start from the editor positions of the Hatchet, SoA and
    /// Hercules icons, in that order; UpdateUtilityPositions packs visible icons into them.
    /// </summary>
    private Vector3[] UtilityIconPositions;
    /// <summary>
    /// The "Mask" clip state, held at speed 0 so its normalizedTime acts as the meter's fill
    /// fraction.
    /// </summary>
    private AnimationState maskAnimationState;
    private float initialDistanceMarkerY;

    /// <summary>
    /// The per-coin value is coinValueMultiplier * coinMagnetMultiplier * counterfeitMultiplier;
    /// all three are reset or re-derived in OnStartNewGame.
    /// </summary>
    int coinValueMultiplier = 1;
    int coinMagnetMultiplier = 1;
    int counterfeitMultiplier = 1;
    long currentCoinCount;
    int currentCoinCountPerMeter;
    int currentStageCoinCount;
    int meterLevel;
    private int tutorialIndex = 0;
    private int arrowIndex = 0;
    private bool wasPowerUpCollected = false;
    private float scoreTimer = 0;
    private int pauseCountdownNumber;
    public AudioSource[] GameSource;
    public AudioSource[] Sounds3d;
    public AudioSource SndWaterfall;
    public MusicManager MusicMgr;
    /// <summary>
    /// Records which GameSource entries were playing when paused, so that resume restarts only
    /// those; sized to GameSource in OnEnable.
    /// </summary>
    private bool[] bSourcesWerePlaying;
    public AudioClip SfxMeterParticles;
    public AudioClip SfxDistanceMark;
    public AudioClip SfxObjective;
    public AudioClip SfxTutorialEcho;
    public AudioClip VoLetsDoIt;
    private GameState gameState;
    private bool isPaused = false;
    private Vector3 pauseCountdownTextInitialPosition;

    /// <summary>
    /// Every subscription here has a matching removal in OnDisable; adding one without the other
    /// leaves a handler bound to a disabled or destroyed panel.
    /// </summary>
    void OnEnable()
    {
        Collectible.collected += OnCoinCollected;
        PowerUp.Collected += OnPowerUpCollected;
        GameState.StartNewGame += OnStartNewGame;
        GameWorld.startTutorialStage += ShowTutorial;
        GameWorld.DistanceMarkerHit += ShowDistanceMarker;
        GameWorld.enterLeftTreasure += OnEnterLeftTreasure;
        GameWorld.enterRightTreasure += OnEnterRightTreasure;
        GameState.GameOver += OnGameOver;
        Adventurer.beginTrip += ResetMeter;
        Adventurer.magnetDisabled += TurnOffMagnet;
        Adventurer.death += OnDeath;
        Adventurer.movementStateChanged += OnMovementStateChanged;
        Adventurer.utilityUpdated += OnUtilityUpdated;
        Adventurer.enterTurnTrigger += OnEnterTurnTrigger;
        Adventurer.flareEnabled += OnFlareEnabled;
        Adventurer.spiritOfAdventureEnabled += OnSpiritOfAdventureEnabled;
        Chopper.StateChange += OnChopperStateChange;
        InputManager.startButtonPressed += OnStartButtonPressed;;
        GameState.EnterSaveMe += HandleEnterSaveMe;
        GameState.SaveMe += HandleSaveMe;
        SessionStats.Instance.UpdateGameFlow(this.name);
		
		// Audio sources are looked up by tag on each enable; the pause and save-me paths index
		// both arrays with the same i, so bSourcesWerePlaying is resized to match.
		GameSource = GameObject.FindGameObjectWithTag("Player").GetComponents<AudioSource>();
		MusicMgr = GameObject.FindGameObjectWithTag ("AudioListener").GetComponent<MusicManager>();
		bSourcesWerePlaying = new bool[GameSource.Length];
		
        // The screen point at the GUI camera's right pixel edge is turned into world space, then
        // the pause button is offset down on y and flattened to z = 0.
        Vector3 rightEdgeScreenPos = new Vector3(GUICamera.pixelRect.x + GUICamera.pixelRect.width, 0, 0);
        Vector3 pauseBtnPos = GUICamera.ScreenToWorldPoint(rightEdgeScreenPos);
        pauseBtnPos.y -= 6.375025f;
        pauseBtnPos.z = 0;
        PauseButton.transform.localPosition = pauseBtnPos;
		
		// PaySdk reports purchase results through these delegates; PayCode, set by BuyCoinYes or
		// BuyGrubYes, tells the success handler what was bought.
		PaySdk.Instance.callPlayBackSuccessFunDelegate += this.Instance_callBackSuccessFunDelegate;
		PaySdk.Instance.callPlayBackFailFunDelegate += this.Instance_callBackFailFunDelegate;
    }

    /// <summary>
    /// Called when save-me resolves; it re-shows the meter hidden by HandleEnterSaveMe and restores
    /// its fill from the stage count, e.g. 30 of 100 coins gives 0.3.
    /// </summary>
    private void HandleSaveMe()
    {
        RadialMeterGameObject.SetActiveRecursively(true);
        maskAnimationState.normalizedTime = ((float)currentStageCoinCount) / currentCoinCountPerMeter;
    }

    /// <summary>
    /// Pauses audio the same way OnPausePressed does, but leaves Time.timeScale alone. It records
    /// playing states and stores the tagged 3D sources in ObjSnd3d so a later resume in
    /// OnPausePressed can restart them.
    /// </summary>
    private void HandleEnterSaveMe()
    {
		
		for(int i = 0; i < GameSource.Length; i++)
		{
			bSourcesWerePlaying[i] = GameSource[i].isPlaying;
			GameSource[i].Pause();
		}
		AudioMgr.Instance.getVoSource.Pause();
		MusicMgr.Pause();
		
		ObjSnd3d = GameObject.FindGameObjectsWithTag("Sound3d");
		foreach(GameObject go in ObjSnd3d)
		{
			AudioSource source = go.GetComponent<AudioSource>();
			if(source != null)
			{
				source.Pause();
			}
		}
        RadialMeterGameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Mirrors OnEnable one for one.
    /// </summary>
    void OnDisable()
    {
        Collectible.collected -= OnCoinCollected;
        PowerUp.Collected -= OnPowerUpCollected;
        GameState.StartNewGame -= OnStartNewGame;
        GameWorld.startTutorialStage -= ShowTutorial;
        GameWorld.DistanceMarkerHit -= ShowDistanceMarker;
        GameWorld.enterLeftTreasure -= OnEnterLeftTreasure;
        GameWorld.enterRightTreasure -= OnEnterRightTreasure;
        GameState.GameOver -= OnGameOver;
        Adventurer.beginTrip -= ResetMeter;
        Adventurer.magnetDisabled -= TurnOffMagnet;
        Adventurer.death -= OnDeath;
        Adventurer.movementStateChanged -= OnMovementStateChanged;
        Adventurer.utilityUpdated -= OnUtilityUpdated;
        Adventurer.enterTurnTrigger -= OnEnterTurnTrigger;
        Adventurer.flareEnabled -= OnFlareEnabled;
        Adventurer.spiritOfAdventureEnabled -= OnSpiritOfAdventureEnabled;
        Chopper.StateChange -= OnChopperStateChange;
        InputManager.startButtonPressed -= OnStartButtonPressed;
        GameState.EnterSaveMe -= HandleEnterSaveMe;
        GameState.SaveMe -= HandleSaveMe;
		PaySdk.Instance.callPlayBackSuccessFunDelegate -= this.Instance_callBackSuccessFunDelegate;
		PaySdk.Instance.callPlayBackFailFunDelegate -= this.Instance_callBackFailFunDelegate;
    }

    /// <summary>
    /// Resets every per-run HUD value and multiplier before the intro plays. It uses gameState, so
    /// it depends on Start having run.
    /// </summary>
    public void OnStartNewGame()
    {
		WorldCameraGameObject.active = true;
		
        GameState.IsHaveGameOverPanel = true;
        this.PauseButton.SetActiveRecursively(true);
        ScoreText.Text = "0";
        currentCoinCount = 0;
        // The meter size is chosen per run: 100 coins, or 50 with the CoinCounter gear.
        currentCoinCountPerMeter = GameplayPanel.CoinCountPerMeter;
        if (gameState.IsGearEquipped(StoreItem.Gear.CoinCounter))
        {
            currentCoinCountPerMeter /= 2;
        }
        CoinText.Text = "0";
        LevelText.Text = GameState.Instance.CurrentLevel.ToString();
        // y = 10 is the marker's hidden position, the same target HideDistanceMarker tweens to.
        Vector3 distanceMarkerPos = DistanceMarkerTransform.localPosition;
        distanceMarkerPos.y = 10;
        DistanceMarkerTransform.localPosition = distanceMarkerPos;
        // Moving the countdown text to (1000, 1000, 1000) hides it without deactivating it; resume
        // moves it back to pauseCountdownTextInitialPosition.
        PauseCountdownText.transform.localPosition = new Vector3(1000, 1000, 1000);
        RadialMeterGameObject.SetActiveRecursively(true);
        ResetMeter();
        coinValueMultiplier = 1;
        coinMagnetMultiplier = 1;
        // The counterfeit purchase doubles every normal coin for the whole run.
        counterfeitMultiplier = GameState.Instance.CoinCounterfeit ? 2 : 1;
        LevelText.gameObject.SetActiveRecursively(true);
        LevelTextBG.SetActiveRecursively(true);
        scoreTimer = 0;
        pauseCountdownNumber = 3;
        foreach (GameObject tutorialGameObject in TutorialGameObjects)
        {
            tutorialGameObject.SetActiveRecursively(false);
        }
        TutorialArrow.SetActiveRecursively(false);
        tutorialIndex = 0;
        arrowIndex = 0;
        wasPowerUpCollected = false;
        isPaused = false;
        SuperBoost.SetActiveRecursively(false);
        MegaBoost.SetActiveRecursively(false);
        // Clears any timers left over from a previous run before OnIntroComplete is scheduled at
        // the end of this method.
        CancelInvoke();
        ZenModeGameObject.SetActiveRecursively(gameState.ZenModeActive);
        coinCounterBG.SetActiveRecursively(!gameState.ZenModeActive);
        // In zen mode the banner shrinks to zero after a 3.25 s delay, over 0.25 s, which is done
        // by 3.5 s; OnIntroComplete at 4.25 s then deactivates it and spells the mode name into
        // ScoreText.
        if (gameState.ZenModeActive)
        {
            CoinText.Text = String.Empty;
            ScoreText.Text = String.Empty;
            ZenModeGameObject.transform.localScale = new Vector3(1, 1, 1);
            iTween.ScaleTo(ZenModeGameObject, iTween.Hash("scale", Vector3.zero, "time", 0.25f, "easetype", iTween.EaseType.easeInCubic, "delay", 3.25f));
        }
        HatchetIcon.SetActiveRecursively(false);
        HerculesIcon.SetActiveRecursively(false);
        SoAIcon.SetActiveRecursively(false);
        HideTreasureArrows();
        HideGPSArrows();
        ItemUsedTitleText.gameObject.SetActiveRecursively(false);
        ItemUsedText.gameObject.SetActiveRecursively(false);

        // 4.25 s matches the intro length assumed by the zen banner timing above.
        Invoke("OnIntroComplete", 4.25f);
        SessionStats.Instance.OnRunStart();
    }

    /// <summary>
    /// Runs once per run after the intro. In zen mode it starts spelling the mode name; outside the
    /// tutorial it offers head starts, refuels the chopper and refreshes the utility icons. The
    /// tutorial path does the same refresh in OnHideTutorialComplete after the last slide.
    /// </summary>
    private void OnIntroComplete()
    {
        if (gameState.ZenModeActive)
        {
            ScoreText.Text = String.Empty;
            ZenModeGameObject.SetActiveRecursively(false);
            // ScoreText is cleared first because SpellOutZenMode appends one character at a time
            // based on its current length.
            InvokeRepeating("SpellOutZenMode", 0.075f, 0.075f);
        }
        if (!gameState.IsTutorialActive)
        {
            // With both head-start kinds owned, the buttons sit side by side at x = -2 and 2; with
            // one, it is centred at x = 0. Zen mode offers none.
            if (gameState.HeadStartCount > 0 && gameState.SuperHeadStartCount > 0 && !gameState.ZenModeActive)
            {
                SuperBoost.SetActiveRecursively(true);
                MegaBoost.SetActiveRecursively(true);
                SuperBoost.transform.position = new Vector3(-2, 10, 0.0f);
                MegaBoost.transform.position = new Vector3(2, 10, 0.0f);
                Adventurer.Instance.hasParagliderAvailable = true;
                Adventurer.Instance.hasSuperParagliderAvailable = true;
            }
            else if (gameState.HeadStartCount > 0 && !gameState.ZenModeActive)
            {
                SuperBoost.SetActiveRecursively(true);
                SuperBoost.transform.position = new Vector3(0, 10, 0.0f);
                Adventurer.Instance.hasParagliderAvailable = true;
            }
            else if (gameState.SuperHeadStartCount > 0 && !gameState.ZenModeActive)
            {
                MegaBoost.SetActiveRecursively(true);
                MegaBoost.transform.position = new Vector3(0, 10, 0.0f);
                Adventurer.Instance.hasSuperParagliderAvailable = true;
            }
            // Any head start not taken within 5 s is withdrawn, and the Adventurer availability
            // flags are cleared.
            Invoke("HideBoostButtons", 5);
            chopper.OnRefuelComplete();
            OnUtilityUpdated(StoreItem.Utility.Hatchet);
            OnUtilityUpdated(StoreItem.Utility.Hercules);
            OnUtilityUpdated(StoreItem.Utility.SpiritOfAdventure);
        }
    }

    /// <summary>
    /// Appends the next character each 0.075 s tick, e.g. an 8-character localized string finishes
    /// after 8 ticks (about 0.6 s), then cancels its own repeat. Update skips ScoreText in zen
    /// mode, so it does not overwrite the text.
    /// </summary>
    void SpellOutZenMode()
    {
        char[] zenChars = Localization.instance.Get("Generic.TrainingMode").ToCharArray();
        if (ScoreText.Text.Length < zenChars.Length)
        {
            ScoreText.Text += zenChars[ScoreText.Text.Length];
        }
        if (ScoreText.Text.Length == zenChars.Length)
        {
            CancelInvoke("SpellOutZenMode");
        }
    }

    /// <summary>
    /// Triggered by GameWorld for each tutorial stage; tutorialIndex moves forward only in
    /// OnHideTutorialComplete. Each slide scales in from zero and schedules its hide and its arrow
    /// flashes relative to when it appears.
    /// </summary>
    private void ShowTutorial()
    {
        // The echo sound plays for slides 0–3; when tutorialIndex equals TutorialSlideCount (4),
        // the voice line plays instead.
        if (tutorialIndex == GameplayPanel.TutorialSlideCount) AudioMgr.Instance.PlayAtVolume( VoLetsDoIt);
        else AudioMgr.Instance.PlayAtVolume(SfxTutorialEcho);
        TutorialGameObjects[tutorialIndex].SetActiveRecursively(true);
        TutorialGameObjects[tutorialIndex].transform.localScale = new Vector3(1, 1, 1);
        iTween.ScaleFrom(TutorialGameObjects[tutorialIndex], iTween.Hash("scale", Vector3.zero, "time", 0.25f, "easetype", iTween.EaseType.easeInCubic));
        // Slides 0, 1 and 2 schedule 4, 2 and 2 arrows, so arrowIndex runs 0–3, 4–5 and 6–7, which
        // ShowArrow maps to right, left, up and down rotations.
        if (tutorialIndex == 0)
        {
            Invoke("HideTutorial", 3.0f);
            Invoke("ShowArrow", 4.4f);
            Invoke("ShowArrow", 8.2f);
            Invoke("ShowArrow", 11.8f);
            Invoke("ShowArrow", 15.0f);
        }
        else if (tutorialIndex == 1)
        {
            Invoke("HideTutorial", 2.5f);
            Invoke("ShowArrow", 3.5f);
            Invoke("ShowArrow", 5.3f);
        }
        else if (tutorialIndex == 2)
        {
            Invoke("HideTutorial", 1.8f);
            Invoke("ShowArrow", 2.3f);
            Invoke("ShowArrow", 4.0f);
        }
        else if (tutorialIndex == 3)
        {
            Invoke("HideTutorial", 2.0f);
            // The last counted slide ends tutorial mode, so later OnIntroComplete calls take the
            // normal head-start path.
            gameState.IsTutorialActive = false;
        }
        else
        {
            Invoke("HideTutorial", 3.0f);
        }
    }

    /// <summary>
    /// Scales the current slide out over 0.25 s; OnHideTutorialComplete follows 0.5 s later to
    /// deactivate it and advance the index.
    /// </summary>
    private void HideTutorial()
    {
        iTween.ScaleTo(TutorialGameObjects[tutorialIndex], iTween.Hash("scale", Vector3.zero, "time", 0.25f, "easetype", iTween.EaseType.easeInCubic));
        Invoke("OnHideTutorialComplete", 0.5f);
    }

    /// <summary>
    /// Flashes the tutorial arrow from the centre, sliding 3 units along its rotated x over 0.5 s,
    /// then hides it through HideArrow. The direction comes from arrowIndex: 0–1 → 0°, 2–3 → 180°,
    /// 4–5 → 90°, 6–8 → -90°.
    /// </summary>
    private void ShowArrow()
    {
        TutorialArrow.SetActiveRecursively(true);
        TutorialArrow.transform.localPosition = Vector3.zero;
        float rotation = 0.0f;
        // rotation stays 0 for arrowIndex 9 and above.
        if (arrowIndex < 2)
        {
            rotation = 0.0f;
        }
        else if (arrowIndex < 4)
        {
            rotation = 180.0f;
        }
        else if (arrowIndex < 6)
        {
            rotation = 90.0f;
        }
        else if (arrowIndex < 9)
        {
            rotation = -90.0f;
        }
        TutorialArrow.transform.localRotation = Quaternion.Euler(0, 0, rotation);
        Vector3 amountToMove = new Vector3(3.0f, 0, 0);
        // oncompletetarget points the callback at this panel, not the arrow, so HideArrow resolves
        // here.
        iTween.MoveBy(TutorialArrow, iTween.Hash("amount", amountToMove, "time", 0.5f, "easetype", iTween.EaseType.easeInCubic, "oncompletetarget", gameObject, "oncomplete", "HideArrow"));
        arrowIndex++;
    }

    private void HideArrow()
    {
        TutorialArrow.SetActiveRecursively(false);
    }

    /// <summary>
    /// The slide is deactivated before tutorialIndex advances, because HideTutorial and this method
    /// both index the current slide.
    /// </summary>
    private void OnHideTutorialComplete()
    {
        TutorialGameObjects[tutorialIndex].SetActiveRecursively(false);
        tutorialIndex++;
        // After the last slide this does the post-intro setup that OnIntroComplete skips while the
        // tutorial is active.
        if (tutorialIndex == GameplayPanel.TutorialSlideCount)
        {
            chopper.OnRefuelComplete();
            if (gameState.ZenModeActive)
            {
                ScoreText.Text = Localization.instance.Get("Generic.TrainingMode");
            }
            OnUtilityUpdated(StoreItem.Utility.Hatchet);
            OnUtilityUpdated(StoreItem.Utility.Hercules);
            OnUtilityUpdated(StoreItem.Utility.SpiritOfAdventure);
        }
    }

    /// <summary>
    /// Empties the meter for a new trip: it returns to tier 0 and the mask is frozen at zero fill.
    /// </summary>
    public void ResetMeter()
    {
        // CancelInvoke with no arguments cancels every pending Invoke on this component, including
        // tutorial, distance-marker, treasure-arrow and boost-button timers.
        this.CancelInvoke();
        currentStageCoinCount = 0;
        meterLevel = 0;
        MaskAnimation.Play();
        // Playing and then setting speed 0 keeps the animation state live but still, so
        // AddCoinCount can set its normalizedTime directly as a fill fraction.
        maskAnimationState.speed = 0;
        maskAnimationState.normalizedTime = 0;
        UpdateMeterLevelImages();
    }

    /// <summary>
    /// Caches references and starting positions. OnEnable runs before Start on first activation, so
    /// handlers that use gameState, maskAnimationState or the tween configs depend on Start having
    /// run.
    /// </summary>
    private void Start()
    {
        gameState = GameState.Instance;
        initialDistanceMarkerY = DistanceMarkerTransform.localPosition.y;
        maskAnimationState = MaskAnimation["Mask"];
        pauseCountdownTextInitialPosition = PauseCountdownText.transform.localPosition;
        // Slot order is Hatchet, SoA, Hercules, the same order UpdateUtilityPositions fills.
        UtilityIconPositions = new Vector3[3] { HatchetIcon.transform.localPosition, SoAIcon.transform.localPosition, HerculesIcon.transform.localPosition };
        itemUsedInTweenConfig = new TweenConfig().scale(1, false).setEaseType(EaseType.CubicOut);
        itemUsedOutTweenConfig = new TweenConfig().scale(0, false).setEaseType(EaseType.CubicOut);
    }

    /// <summary>
    /// Throttles HUD work to about 15 updates per second instead of every frame.
    /// </summary>
    void Update()
    {
        scoreTimer += Time.deltaTime;
        if (scoreTimer > GameplayPanel.ScoreUpdateTime)
        {
            // Subtracting keeps the leftover time, so ticks stay on the 1/15 s grid even when
            // frames are uneven. The coin multiplier checks that follow only raise the value: once
            // past a threshold it stays until OnStartNewGame resets it to 1.
            scoreTimer -= GameplayPanel.ScoreUpdateTime;
            // Update coin and scoring multiplier
            if (gameState.CurrentDistance > TripleCoinValueDistances[gameState.CoinValueLevel])
            {
                coinValueMultiplier = 3;
                CollectibleSpawner.CurrentColorCount = 3;
            }
            else if (gameState.CurrentDistance > DoubleCoinValueDistances[gameState.CoinValueLevel])
            {
                coinValueMultiplier = 2;
                CollectibleSpawner.CurrentColorCount = 2;
            }
            if (!gameState.ZenModeActive)
            {
                ScoreText.Text = gameState.CurrentScore.ToString("n0");
            }
            // The no-power-up objectives are earned the first time the score passes 500,000, and
            // 1,000,000 for the second, while wasPowerUpCollected is still false.
            if (!wasPowerUpCollected && gameState.CurrentScore > 500000)
            {
                gameState.SetIsObjectiveEarned(GameState.SaveKey.NoPowerUp0, true);
                if (gameState.CurrentScore > 1000000)
                {
                    gameState.SetIsObjectiveEarned(GameState.SaveKey.NoPowerUp1, true);
                }
            }
        }
    }
	/// <summary>
	/// Forcing isPaused to true makes the OnPausePressed toggle take its resume branch, with the
	/// countdown.
	/// </summary>
	public void ResumeGameplayWithCountdown()
	{
		this.isPaused = true;
		OnPausePressed();
	}
	
    /// <summary>
    /// When not paused this pauses and opens PausePanel; when paused it only toggles, so it
    /// resumes.
    /// </summary>
    private void OnBackPressed()
    {
        if(!isPaused)
		{
			this.OnPausePressed();
			UIPanelManager.instance.BringIn("PausePanel");
		}
		else
		{
			this.OnPausePressed();
		}
    }

    /// <summary>
    /// A toggle: each call flips isPaused. Any countdown tween named "pause" is stopped first, so
    /// pausing mid-countdown does not later fire OnPauseCountdownComplete and restore time.
    /// </summary>
    private void OnPausePressed()
    {
        iTween.StopByName(gameObject, "pause");
        if (!isPaused)
        {
			
			// The runtime garbage collector is run while gameplay is frozen.
			System.GC.Collect();
            isPaused = true;
            // A timeScale of 0 freezes time-scaled gameplay, which is why the resume countdown
            // tween sets ignoretimescale.
            Time.timeScale = 0;
            RadialMeterGameObject.SetActiveRecursively(false);
			
			// Records which player sources were playing before pausing them, so resume restarts
			// only those.
			for(int i = 0; i < GameSource.Length; i++)
			{
				bSourcesWerePlaying[i] = GameSource[i].isPlaying;
				GameSource[i].Pause();
			}
			AudioMgr.Instance.getVoSource.Pause();
			MusicMgr.Pause();
			
			
			// The tagged 3D sources are found at pause time and kept in ObjSnd3d so the resume
			// branch restarts that same set.
			ObjSnd3d = GameObject.FindGameObjectsWithTag("Sound3d");
			foreach(GameObject go in ObjSnd3d)
			{
				AudioSource source = go.GetComponent<AudioSource>();
				if(source)
				{
					source.Pause();
				}
			}
        }
        else
        {
        	
			
            // The resume branch shows GameplayPanel again but keeps Time.timeScale at 0;
            // OnPauseCountdownComplete sets it back to 1.
            UIPanelManager.instance.BringIn("GameplayPanel");
            isPaused = false;
            PauseCountdownText.transform.localPosition = pauseCountdownTextInitialPosition;
            pauseCountdownNumber = 3;
            PauseCountdownText.Text = "3";
            // Counts 3.9 down to 1.1 over 2.75 s; OnPauseCountdownUpdate truncates to int, giving
            // 3, 2, then 1, so each digit stays on screen for about a third of the time.
            iTween.ValueTo(gameObject, iTween.Hash("name", "pause", "from", 3.9f, "to", 1.1f, "time", 2.75f, "ignoretimescale", true, "onupdate", "OnPauseCountdownUpdate",
                "oncomplete", "OnPauseCountdownComplete", "easetype", iTween.EaseType.linear));
            RadialMeterGameObject.SetActiveRecursively(true);
           // Restores the meter fill hidden while paused, e.g. 45 of 50 coins gives 0.9.
           maskAnimationState.normalizedTime = ((float)currentStageCoinCount) / currentCoinCountPerMeter;
				
		
			// Audio restarts now, while gameplay time stays frozen until the countdown ends.
			for(int i = 0; i < GameSource.Length; i++)
			{
				if( bSourcesWerePlaying[i]) GameSource[i].Play();
			}
			AudioMgr.Instance.getVoSource.Play();
			MusicMgr.Play(MusicMgr.audioTag);
			
			// ObjSnd3d is null if resume comes without a prior pause or save-me that filled it, so
			// an empty array stands in for that case.
			foreach(GameObject go in ObjSnd3d ?? new GameObject[0])
			{
				AudioSource source = go.GetComponent<AudioSource>();
				if(source)
				{
					source.Play();
				}
			}
			// Clearing the list keeps a later resume from replaying these same sources.
			ObjSnd3d = null;
			
		}
    }

    /// <summary>
    /// Updates the text only when the truncated digit changes, e.g. 2.97 → 2 after 3.
    /// </summary>
    private void OnPauseCountdownUpdate(float newValue)
    {
        if ((int)newValue != pauseCountdownNumber)
        {
            pauseCountdownNumber = (int)newValue;
            PauseCountdownText.Text = pauseCountdownNumber.ToString();
        }
    }

    /// <summary>
    /// Unfreezes gameplay and moves the countdown text off screen to (1000, 1000, 1000).
    /// </summary>
    private void OnPauseCountdownComplete()
    {
        Time.timeScale = 1;
        PauseCountdownText.transform.localPosition = new Vector3(1000, 1000, 1000);
    }

    private void OnCoinCollected(GameObject collectibleGameObject)
    {
        AddCoinCount(1);
    }

    /// <summary>
    /// Any power-up, including a MegaCoin, blocks the no-power-up objectives in Update for the rest
    /// of the run.
    /// </summary>
    private void OnPowerUpCollected(PowerUp.Type type)
    {
        wasPowerUpCollected = true;
        if (type == PowerUp.Type.MegaCoin)
        {
            AddCoinCount(GameplayPanel.MegaCoinValues[gameState.MegaCoinLevel]);
        }
        else if (type == PowerUp.Type.CoinMagnet)
        {
            // The magnet multiplier depends on magnet level: 10 gives ×3, 5–9 gives ×2, 0–4 gives
            // ×1. TurnOffMagnet resets it to 1.
            if (gameState.CoinMagnetLevel == 10)
            {
                coinMagnetMultiplier = 3;
            }
            else if (gameState.CoinMagnetLevel > 4)
            {
                coinMagnetMultiplier = 2;
            }
            else
            {
                coinMagnetMultiplier = 1;
            }
        }
    }

    /// <summary>
    /// Credits coins to the run count, gameState coins and score, then advances the meter. A count
    /// of 1 is a normal pickup and gets all multipliers; any other count, e.g. a MegaCoin's 25–250,
    /// is added as-is.
    /// </summary>
    private void AddCoinCount(int coinCount)
    {
        int actualCoinCount = 0;
        // With all three multipliers at 2, one pickup is worth 8 coins.
        if (coinCount == 1)
        {
            actualCoinCount = coinValueMultiplier * coinMagnetMultiplier * counterfeitMultiplier;
        }
        else
        {
            actualCoinCount = coinCount;
        }
        currentCoinCount += actualCoinCount;
        gameState.CurrentCoins += actualCoinCount;
        // Each coin adds 5 points times the player level, e.g. 8 coins at level 3 = 120.
        gameState.CurrentScore += actualCoinCount * 5 * getPlayerLevel();
        currentStageCoinCount += actualCoinCount;
        // A loop so that a large add can fill the meter more than once. E.g. meter size 100, stage
        // at 95, add 8: the stage goes to 103, one fill leaves 3 and meterLevel goes 0 → 1.
        while (currentStageCoinCount >= currentCoinCountPerMeter)
        {
            currentStageCoinCount -= currentCoinCountPerMeter;
            meterLevel++;
            // At the cap the tier stays 3, but each further fill still pays (500 + 500) × level
            // and plays the particles.
            if (meterLevel >= GameplayPanel.MeterLevelCount)
            {
                meterLevel = GameplayPanel.MeterLevelCount - 1;
            }
            UpdateMeterLevelImages();
            // The first fill pays (100 + 500) × level, e.g. 1200 at level 2.
            gameState.CurrentScore += (GameplayPanel.MeterFillValues[meterLevel] + 500) * getPlayerLevel();
            MeterParticles.Play();
            AudioMgr.Instance.PlayAtVolume(SfxMeterParticles);
        }
        if (!gameState.ZenModeActive)
        {
            CoinText.Text = currentCoinCount.ToString("n0");
        }
        else
        {
            CoinText.Text = String.Empty;
        }
        // Fill fraction of the current meter, e.g. 3 / 100 = 0.03.
        maskAnimationState.normalizedTime = ((float)currentStageCoinCount) / currentCoinCountPerMeter;
    }

    private void TurnOffMagnet()
    {
        coinMagnetMultiplier = 1;
    }

    /// <summary>
    /// Commits the run to persistent stats and objectives. Zen-mode runs only hide the meter and
    /// return, so their coins, distances and objectives are not recorded.
    /// </summary>
    private void OnGameOver()
    {
        // This early return also leaves the pause button active.
        if (gameState.ZenModeActive)
        {
            RadialMeterGameObject.SetActiveRecursively(false);
            return;
        }
        long finalScore = gameState.CurrentScore;
        // Every threshold reached is marked, not only the highest, e.g. a score of 750,000 earns
        // indices 0–3.
        for (int i = SingleRunObjectiveScores.Length - 1; i >= 0; i--)
        {
            if (finalScore >= SingleRunObjectiveScores[i])
            {
                // The objective key is the base key plus the threshold index.
                GameState.SaveKey nextScoreKey = (GameState.SaveKey)((int)GameState.SaveKey.SingleScore0 + i);
                gameState.SetIsObjectiveEarned(nextScoreKey, true);
            }
        }

        // currentCoinCount already includes multipliers and MegaCoin values, so these totals count
        // coins as credited in AddCoinCount.
        gameState.Coins += currentCoinCount;
        gameState.TotalCoins += currentCoinCount;
        if (currentCoinCount > gameState.MostCoins)
        {
            gameState.MostCoins = currentCoinCount;
        }
        if (gameState.CurrentDistance > gameState.LongestRun)
        {
            gameState.LongestRun = gameState.CurrentDistance;
        }
        gameState.TotalDistance += gameState.CurrentDistance;
        // Same pattern for lifetime coins: each TotalCoins objective whose threshold the new total
        // reaches is marked.
        for (int i = TotalCoinsObjectives.Length - 1; i >= 0; i--)
        {
            if (gameState.TotalCoins >= TotalCoinsObjectives[i])
            {
                GameState.SaveKey totalCoinsKey = (GameState.SaveKey)((int)GameState.SaveKey.TotalCoins0 + i);
                gameState.SetIsObjectiveEarned(totalCoinsKey, true);
            }
            else
            {
                float nextTotalCoinPercent = gameState.TotalCoins / (float)TotalCoinsObjectives[i];
                if (nextTotalCoinPercent > 1)
                {
                    nextTotalCoinPercent = 1;
                }
            }
        }
        RadialMeterGameObject.SetActiveRecursively(false);
        this.PauseButton.SetActiveRecursively(false);
    }

    /// <summary>
    /// Handles each distance marker GameWorld reports: it can add a MarathonNumber bonus, may show
    /// the once-a-day purchase prompt at 1000, then slides the marker in and schedules its exit.
    /// Zen mode skips all of it.
    /// </summary>
    public void ShowDistanceMarker(float value)
    {
        if (gameState.ZenModeActive)
        {
            return;
        }
        // The bonus is 3 points per metre of the marker value, e.g. 1000 → 3000 points.
        if (gameState.IsGearEquipped(StoreItem.Gear.MarathonNumber))
        {
            float distanceBonus = 3.0f * value;
            gameState.CurrentScore += (long)distanceBonus;
            ShowItemUsedText(distanceBonus.ToString("n0") + " POINTS");
            ItemUsedTitleText.gameObject.SetActiveRecursively(true);
        }
		// The prompt is tied to the marker value of exactly 1000 and skipped on the Telecom
		// platform. PopupBuyTime stores the date it was last shown, so it appears at most once per
		// calendar day.
		if(value == 1000 && PaySdk.Instance.GetPlatform != Platform.Telecom)
		{
				DateTime today = System.DateTime.Today;
				// The date is saved before checking ownership, so a day uses up its prompt even
				// when both items are already owned.
				if(GameState.Instance.PopupBuyTime != today.ToShortDateString())
				{
					GameState.Instance.PopupBuyTime = today.ToShortDateString();
					if(!GameState.Instance.CoinCounterfeit)
					{
						OnPausePressed();
						// z = -12 at the origin brings the popup on screen; the handlers move it
						// to (1000, 1000, -12) to hide it. The coin offer comes first, and the
						// grub offer only once coins are owned.
						IsBuyCoins.transform.localPosition = new Vector3(0,0,-12);
					}else if(!GameState.Instance.PremiumCounterfeit)
					{
						OnPausePressed();
						IsBuyGrubs.transform.localPosition = new Vector3(0,0,-12);
					}
				}
		}
        // The marker slides in to its initial y over 0.5 s and slides back out to y = 10 three
        // seconds later.
        DistanceMarkerText.Text = value.ToString("n0") + "m";
        AudioMgr.Instance.PlayAtVolume(SfxDistanceMark);
        Adventurer.Instance.OnGoodVo();
        // initialDistanceMarkerY was captured in Start, before OnStartNewGame moved the marker to
        // the hidden y = 10.
        iTween.MoveTo(DistanceMarkerTransform.gameObject, iTween.Hash("y", initialDistanceMarkerY, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInCubic));
        Invoke("HideDistanceMarker", 3.0f);
    }

    private void HideDistanceMarker()
    {
        iTween.MoveTo(DistanceMarkerTransform.gameObject, iTween.Hash("y", 10, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInCubic));
    }

    /// <summary>
    /// Head-start button: marks the HeadStart objective and boosts for 40/3 ≈ 13.3 s.
    /// </summary>
    private void OnSuperBoostPressed()
    {
        GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.HeadStart, true);
        // The mega version uses 100/3 ≈ 33.3 s and true as the last TurnOnBoost argument.
        float boostTime = 40.0f / 3.0f;
        Adventurer.Instance.TurnOnBoost(boostTime, true, false);
        HideBoostButtons();
    }

    private void OnMegaBoostPressed()
    {
        GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.SuperHeadStart, true);
        float boostTime = 100.0f / 3.0f;
        Adventurer.Instance.TurnOnBoost(boostTime, true, true);
        HideBoostButtons();
    }

    /// <summary>
    /// Used after a choice, on death, and by the 5 s timeout from OnIntroComplete; calling it again
    /// is harmless.
    /// </summary>
    private void HideBoostButtons()
    {
        Adventurer.Instance.hasParagliderAvailable = false;
        Adventurer.Instance.hasSuperParagliderAvailable = false;
        SuperBoost.SetActiveRecursively(false);
        MegaBoost.SetActiveRecursively(false);
    }

    /// <summary>
    /// ReadyForCall shows the icon (the plus version for a super chopper) without the pulse.
    /// FlyingOver shows it with the pulse, and every other state hides all three. Zen mode always
    /// hides them.
    /// </summary>
    private void OnChopperStateChange(Chopper.ChopperState newState)
    {
        if (gameState.ZenModeActive)
        {
            HelicopterIcon.SetActiveRecursively(false);
            HelicopterPlusIcon.SetActiveRecursively(false);
            HelicopterPulse.SetActiveRecursively(false);
            return;
        }
        // These branches turn one icon variant on but do not turn the other off.
        if (newState == Chopper.ChopperState.ReadyForCall)
        {
            if (chopper.IsSuperChopper)
            {
                HelicopterPlusIcon.SetActiveRecursively(true);
            }
            else
            {
                HelicopterIcon.SetActiveRecursively(true);
            }
            HelicopterPulse.SetActiveRecursively(false);
        }
        else if (newState == Chopper.ChopperState.FlyingOver)
        {
            if (chopper.IsSuperChopper)
            {
                HelicopterPlusIcon.SetActiveRecursively(true);
            }
            else
            {
                HelicopterIcon.SetActiveRecursively(true);
            }
            HelicopterPulse.SetActiveRecursively(true);
        }
        else
        {
            HelicopterIcon.SetActiveRecursively(false);
            HelicopterPlusIcon.SetActiveRecursively(false);
            HelicopterPulse.SetActiveRecursively(false);
        }
    }

    private void OnDeath()
    {
        HideBoostButtons();
    }

    /// <summary>
    /// Exactly one action icon is lit for the states handled here; any other movement state leaves
    /// them as they were.
    /// </summary>
    public void OnMovementStateChanged(Adventurer.MovementState movementState)
    {
        if (movementState == Adventurer.MovementState.Running || movementState == Adventurer.MovementState.Paragliding)
        {
            IconRun.active = true;
            IconJump.active = false;
            IconSlide.active = false;
            IconDeath.active = false;
        }
        else if (movementState == Adventurer.MovementState.Jumping)
        {
            IconRun.active = false;
            IconJump.active = true;
            IconSlide.active = false;
            IconDeath.active = false;
        }
        else if (movementState == Adventurer.MovementState.Dead)
        {
            IconRun.active = false;
            IconJump.active = false;
            IconSlide.active = false;
            IconDeath.active = true;
        }
        else if (movementState == Adventurer.MovementState.Sliding || movementState == Adventurer.MovementState.InclineSliding)
        {
            IconRun.active = false;
            IconJump.active = false;
            IconSlide.active = true;
            IconDeath.active = false;
        }
    }

    /// <summary>
    /// Exactly one tier image is active, the one whose index equals meterLevel.
    /// </summary>
    private void UpdateMeterLevelImages()
    {
        for (int i = 0; i < MeterLevelGameObjects.Length; i++)
        {
            if (i == meterLevel)
            {
                MeterLevelGameObjects[i].SetActiveRecursively(true);
            }
            else
            {
                MeterLevelGameObjects[i].SetActiveRecursively(false);
            }
        }
    }

    /// <summary>
    /// From GameplayPanel this opens PausePanel and toggles pause. From ReviveMePanel it only
    /// toggles, with no panel change; other panels ignore it.
    /// </summary>
    private void OnStartButtonPressed()
    {
        if (UIPanelManager.instance.CurrentPanel.index == GameWorld.PanelName.GameplayPanel)
        {
            UIPanelManager.instance.BringIn("PausePanel");
            OnPausePressed();
        }
        else if (UIPanelManager.instance.CurrentPanel.index == GameWorld.PanelName.ReviveMePanel)
        {
            OnPausePressed();
        }
    }
    private TweenConfig itemUsedInTweenConfig;
    private TweenConfig itemUsedOutTweenConfig;

    /// <summary>
    /// Shows or hides one utility icon by its count (hidden in zen mode), then repacks all icon
    /// positions.
    /// </summary>
    private void OnUtilityUpdated(StoreItem.Utility utility)
    {
        switch (utility)
        {
            case StoreItem.Utility.Hatchet:

                if (gameState.HatchetCount > 0 && !GameState.Instance.ZenModeActive)
                {
                    HatchetIcon.SetActiveRecursively(true);
                }
                else
                {
                    HatchetIcon.SetActiveRecursively(false);
                }
                break;
            case StoreItem.Utility.Hercules:
                if (gameState.HerculesCount > 0 && !GameState.Instance.ZenModeActive)
                {
                    HerculesIcon.SetActiveRecursively(true);
                }
                else
                {
                    HerculesIcon.SetActiveRecursively(false);
                }
                break;
            case StoreItem.Utility.SpiritOfAdventure:
                if (gameState.SpiritOfAdventureCount > 0 && !GameState.Instance.ZenModeActive)
                {
                    SoAIcon.SetActiveRecursively(true);
                }
                else
                {
                    SoAIcon.SetActiveRecursively(false);
                }
                break;
        }
        UpdateUtilityPositions();
    }

    /// <summary>
    /// Packs icons with a positive count into slots in the order Hatchet, SoA, Hercules, e.g. no
    /// hatchet with SoA and Hercules puts SoA in slot 0 and Hercules in slot 1. It checks counts
    /// only, so zen mode moves icons but does not show them.
    /// </summary>
    private void UpdateUtilityPositions()
    {
        int activeIconCount = 0;
        if (gameState.HatchetCount > 0)
        {
            HatchetIcon.transform.localPosition = UtilityIconPositions[activeIconCount];
            activeIconCount++;
        }
        if (gameState.SpiritOfAdventureCount > 0)
        {
            SoAIcon.transform.localPosition = UtilityIconPositions[activeIconCount];
            activeIconCount++;
        }
        if (gameState.HerculesCount > 0)
        {
            HerculesIcon.transform.localPosition = UtilityIconPositions[activeIconCount];
            activeIconCount++;
        }
    }

    /// <summary>
    /// Treasure arrows flash for 0.75 s; HideTreasureArrows hides both sides.
    /// </summary>
    private void OnEnterLeftTreasure()
    {
        TreasureArrowLeft.SetActiveRecursively(true);
        Invoke("HideTreasureArrows", 0.75f);
    }

    private void OnEnterRightTreasure()
    {
        TreasureArrowRight.SetActiveRecursively(true);
        Invoke("HideTreasureArrows", 0.75f);
    }

    private void HideTreasureArrows()
    {
        TreasureArrowLeft.SetActiveRecursively(false);
        TreasureArrowRight.SetActiveRecursively(false);
    }

    private void HideGPSArrows()
    {
        GPSArrowLeft.SetActiveRecursively(false);
        GPSArrowRight.SetActiveRecursively(false);
    }

    /// <summary>
    /// With GPS gear and no active boost, the arrow for the upcoming turn is shown; an intersection
    /// shows both. Each arrow slides by (-2, 0, 0) over 0.5 s, and the completion callback hides
    /// both GPS arrows.
    /// </summary>
    private void OnEnterTurnTrigger(PlatformPiece platform)
    {
        if (gameState.IsGearEquipped(StoreItem.Gear.GPS) && !Adventurer.Instance.IsBoostEnabled)
        {
            Vector3 shiftAmount = new Vector3(-2.0f, 0, 0);
            if (platform.PieceType == PlatformPiece.PlatformType.CornerLeft || platform.PieceType == PlatformPiece.PlatformType.Intersection)
            {
                GPSArrowLeft.SetActiveRecursively(true);
                GPSArrowLeft.transform.localPosition = Vector3.zero;
                iTween.MoveBy(GPSArrowLeft, iTween.Hash("amount", shiftAmount, "time", 0.5f, "easetype", iTween.EaseType.easeOutCubic, "oncompletetarget", gameObject, "oncomplete", "HideGPSArrows"));
            }
            if (platform.PieceType == PlatformPiece.PlatformType.CornerRight || platform.PieceType == PlatformPiece.PlatformType.Intersection)
            {
                GPSArrowRight.SetActiveRecursively(true);
                GPSArrowRight.transform.localPosition = Vector3.zero;
                iTween.MoveBy(GPSArrowRight, iTween.Hash("amount", shiftAmount, "time", 0.5f, "easetype", iTween.EaseType.easeOutCubic, "oncompletetarget", gameObject, "oncomplete", "HideGPSArrows"));
            }
        }
    }

    private void OnSpiritOfAdventureEnabled()
    {
        ShowItemUsedText("SPIRIT OF ADVENTURE!");
    }

    private void OnFlareEnabled()
    {
        ShowItemUsedText("FLARE ACTIVATED!");
    }

    /// <summary>
    /// The message scales from 0 to 1 over 0.25 s, holds 1 s, then scales back to 0 over 0.25 s,
    /// 1.5 s in all. The tween configs come from Start.
    /// </summary>
    private void ShowItemUsedText(string message)
    {
        ItemUsedText.Text = message;
        ItemUsedText.gameObject.SetActiveRecursively(true);
        ItemUsedText.transform.localScale = Vector3.zero;
        Tween inTween = new Tween(ItemUsedText.transform, 0.25f, itemUsedInTweenConfig);
        Tween outTween = new Tween(ItemUsedText.transform, 0.25f, itemUsedOutTweenConfig);
        TweenChain tweenChain = new TweenChain();
        tweenChain.append(inTween).appendDelay(1.0f).append(outTween);
        tweenChain.play();
        // The title is hidden here, which is why ShowDistanceMarker turns it on only after calling
        // this method.
        ItemUsedTitleText.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// The current level multiplies every coin and meter score award.
    /// </summary>
    private int getPlayerLevel()
    {
        return gameState.CurrentLevel;
    }
	/// <summary>
	/// Records which product a pending purchase is for; the PaySdk callbacks read it and set it
	/// back to EnumPay.Null.
	/// </summary>
	public EnumPay PayCode{get;set;}
	
	
	/// <summary>
	/// Sets PayCode before asking PaySdk for the fee, so the success callback knows which product
	/// to grant.
	/// </summary>
	public void BuyCoinYes()
	{
		
		PayCode = EnumPay.CounterfeiterCoins;
		PaySdk.Instance.GetFee(PayCode,"RecvAndroidMessagePlay");
	}
	
	public void BuyGrubYes()
	{
		
		PayCode = EnumPay.CounterfeiterGrubs;
		PaySdk.Instance.GetFee(PayCode,"RecvAndroidMessagePlay");
	}
	
	/// <summary>
	/// The decline buttons force isPaused to true so OnPausePressed resumes with the countdown,
	/// then move the popup off screen.
	/// </summary>
	public void BuyCoinNo()
	{
		isPaused = true;
		OnPausePressed();
		IsBuyCoins.transform.localPosition = new Vector3(1000,1000,-12);
	}
	
	public void BuyGrubNo()
	{
		isPaused = true;
		OnPausePressed();
		IsBuyGrubs.transform.localPosition = new Vector3(1000,1000,-12);
	}
	
	/// <summary>
	/// Grants the item named by PayCode, hides its popup, resumes play with the countdown and
	/// reports the payment amount. Any other PayCode grants nothing and reports 0.
	/// </summary>
	void Instance_callBackSuccessFunDelegate ()
	{
		isPaused = true;
		float money = 0;
		switch(PayCode)
		{
			case EnumPay.CounterfeiterCoins:
				GameState.Instance.SetBool(GameState.SaveKey.CoinCounterfeit, true);
	        	GameState.Instance.CoinCounterfeit = true;
				// Applies the coin doubling to the current run at once, not only from the next
				// OnStartNewGame.
				counterfeitMultiplier = 2;
				IsBuyCoins.transform.localPosition = new Vector3(1000,1000,-12);
				money = 20f;
				break;
			case EnumPay.CounterfeiterGrubs:
				GameState.Instance.SetBool(GameState.SaveKey.PremiumCounterfeit, true);
				GameState.Instance.PremiumCounterfeit = true;
				IsBuyGrubs.transform.localPosition = new Vector3(1000,1000,-12);
				money = 20f;
				break;
			default:
				break;
		}
		
        OnPausePressed();		
		// On Telecom the reported amount is capped at 20.
		if(PaySdk.Instance.GetPlatform == Platform.Telecom)
		{
			money = money > 20f ? 20f : money;
		}
		// StartCoroutine runs PayAdd up to its first yield before returning, so PayAdd copies
		// PayCode before the next line clears it.
		StartCoroutine(PayAdd(money));
		PayCode = EnumPay.Null;
	}
	/// <summary>
	/// Sends the analytics payment event one frame later, using the product code copied at start.
	/// </summary>
	IEnumerator PayAdd(float money)
	{
		EnumPay payCode = PayCode;
		yield return null;
		UmengGameAnalytics.Instance.PayApp((double)money,PaySdk.Instance.GetPrpoName(payCode),1,(double)money);
	}
	
	/// <summary>
	/// Clears the pending product, resumes play, hides both popups and shows the in-app purchase
	/// error notice.
	/// </summary>
	void Instance_callBackFailFunDelegate ()
	{
		PayCode = EnumPay.Null;
		isPaused = true;
		OnPausePressed();
		IsBuyCoins.transform.localPosition = new Vector3(1000,1000,-12);
		IsBuyGrubs.transform.localPosition = new Vector3(1000,1000,-12);
        GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPErrorNote);
	}
	

}
