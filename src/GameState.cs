/*
 * Keeps the player's saved progress and the state of the current run behind one singleton that is
 * created on first access, and relays game-flow events between gameplay and the UI panels.
 * Persistent values go through PreviewLabs.PlayerPrefs under the decimal text of their SaveKey
 * ordinal, so CurrentLevel, for example, is read and written under key "52". Several properties
 * cache the stored value in a field that holds a sentinel (-1 or 0) until the first read, while
 * the score, distance and coins of the current run live only in memory and are zeroed by
 * FireEventStartNewGame. Objectives are 32 flags in an array whose slots map onto two separate
 * SaveKey ranges through GetObjectiveOffset. The static Fire and Enter methods invoke the static
 * events and then open panels through UIPanelManager, and the static gift bag methods show or hide
 * three GiftBagPopup instances that are assigned from outside.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//please don't modify SaveKey enum if you want sava data to work on new version
// please don't to add new enum, unless you want older save data to be corrupt
public class GameState
{
    public const string CurrentVersion = "1.3.0";
    public const string RC4Pass = "4823475";
	public delegate void GameStateEventHandler();
	
	/// <summary>
	/// Each member's integer value, turned into text, is its storage key, so the order of members
	/// is the on-disk layout. Inserting or removing a member in the middle shifts every later
	/// number, and saved values would then be read back under the wrong members. The objective
	/// index math (FirstObjectiveIndex, GetObjectiveOffset) and the character key math
	/// (GetCharacterSaveKey) also depend on these exact positions.
	/// </summary>
	public enum SaveKey
	{
		Coins,
		Multiplier,
		ObjectivesCompleted,
		HighestScore,
		LongestRun,
		MostCoins,
		TotalGames,
		TotalDistance,
		TotalCoins,
		TotalJumps,
		TotalSlides,
		CurrentCharacter,
		MegaCoinLevel,
		CoinMagnetLevel,
		BoostLevel,
		CoinValueLevel,
		ResurrectCount,
		HeadStartCount,
		SuperHeadStartCount,
		/// <summary>
		/// Character0 through Character6 take values 19 to 25, and GetCharacterSaveKey adds the
		/// character index to Character0 for indices 0 to 6.
		/// </summary>
		Character0,
		Character1,
		Character2,
		Character3,
		Character4,
		Character5,
		Character6,
		Wallpaper0,
		Wallpaper1,
		Wallpaper2,
		/// <summary>
		/// SingleScore0 (29) through SuperHeadStart (51) is the first contiguous objective block,
		/// and it fills objective slots 0 to 22 (key minus FirstObjectiveIndex).
		/// </summary>
		SingleScore0,
		SingleScore1,
		SingleScore2,
		SingleScore3,
		SingleScore4,
		SingleScore5,
		SingleScore6,
		NoPowerUp0,
		NoPowerUp1,
		TotalScore0,
		TotalScore1,
		TotalCoins0,
		TotalCoins1,
		TotalCoins2,
		TotalCoins3,
		Upgrade0,
		Upgrade1,
		Jump,
		Slide,
		AllEnvironments,
		Resurrect,
		HeadStart,
		SuperHeadStart,
		/// <summary>
		/// CurrentLevel has the value 52, which is the first value past the regular objective block
		/// and equals LastObjectiveIndex + 1.
		/// </summary>
		CurrentLevel,
		DistanceInCurrentLevel,
		MusicVolume,
		SoundVolume,
		IsTutorialActive,
		AreFriendMarkersActive,
		IsLikedOnFacebook,
		TotalScore,
		ObjectiveNone,
		Version,
		LaunchCount,
		TargetLaunchCountForRate,
		Wallpaper3,
		ZenModeActive,
		CurrentGear0,
		CurrentGear1,
		GearCoinCounter,
		GearConstructionHat,
		GearHikingBoots,
		GearToboggan,
		GearFlare,
		GearGPS,
		GearMiningCart,
		GearKayak,
		GearTreasureMap,
		GearMarathonNumber,
		GearRocketShoes,
		GearSquirrelSuit,
		SpiritOfAdventureCount,
		HerculesCount,
		HatchetCount,
		SuperChopperCount,
		/// <summary>
		/// The flag members double as stored values: CurrentFlag persists the ordinal of one of
		/// these members, such as 84 for FlagDefault.
		/// </summary>
		FlagDefault,
		FlagAustralia,
		FlagCanada,
		FlagChina,
		FlagDenmark,
		FlagFrance,
		FlagGermany,
		FlagGreece,
		FlagIreland,
		FlagItaly,
		FlagMexico,
		FlagNewZealand,
		FlagRussia,
		FlagSpain,
		FlagSwitzerland,
		FlagUK,
		FlagUSA,
		CurrentFlag,
		/// <summary>
		/// Character7 has the value 102, so characters 7 to 12 occupy 102 to 107, apart from the
		/// first block at 19 to 25.
		/// </summary>
		Character7,
		Character8,
		Character9,
		Character10,
		Character11,
		Character12,
		Sensitivity,
		LikedLanvaDexOnFacebook,
		GrubCount,
		SupplyDropsBought,
		TotalGrubs,
		StoreEntrances,
		CharacterChanges,
		AppStarts,
		DaysSinceLastFacebookNotification,
		TotalGearBought,
		GrubNotificationDisplayed,
		TotalPlayTime,
		TotalNumberOfRuns,
		TotalIAPs,
		TotalSherpasUsed,
		SoAsBought,
		HerculesUsed,
		TotalDoubleJumps,
		AlligatorPitsJumped,
		/// <summary>
		/// Consumables1 (127) through GearBought2 (135) is the second objective block.
		/// GetObjectiveOffset subtracts a further 75 for keys from here on, so 127 - 29 - 75 = 23
		/// and this block fills slots 23 to 31.
		/// </summary>
		Consumables1,
		Consumables2,
		SuperResurrect,
		DoubleJump1,
		DoubleJump2,
		AlligatorJump1,
		AlligatorJump2,
		GearBought1,
		GearBought2,
		LastTimeExited,
		FSRef,
		FSPercentage,
		FSPremiumCurrency,
		FSSoldOut,
		FSPopupDisplayed,
		FSTimeSlot,
		FSIAP,
		FSStartTime,
		FSEndTime,
		FSReserve4,
		CoinCounterfeit,
		PremiumCounterfeit,
		DRLastRewardTime,
		DRConsecutiveRewards,
		DRNextRewardRef,
		/// <summary>
		/// DailyReward has the value 152, and SetDailyRewardRecord builds its keys from the same
		/// text "152" followed by the day number.
		/// </summary>
		DailyReward,
		FirstCheckinTime,
		DaysLeftInCheckinYear,
		GearRib,
		IsDrawGreen,
		IsDrawLimitCoin,
		IsDrawOverflow,
        IsDrawLocalTyrant,
        IsBuyDoubleCoin,
        IsBuyDoubleGrubs,
        AreNotificationsEnabled,
        PopupBuyTime,
        IsExChange
		
	}

    /// <summary>
    /// Pairs a start and an end value; nothing else in this class reads or creates it.
    /// </summary>
    public struct ObjectiveRange
    {
        public int RangeStart;
        public int RangeEnd;
        public ObjectiveRange(int _rangeStart, int _rangeEnd)
        {
            RangeStart = _rangeStart;
            RangeEnd = _rangeEnd;
        }
    }

    /// <summary>
    /// Values are passed to DisplayInGameNotification, which forwards them to the
    /// InGameNotification component through PopupQueue.
    /// </summary>
    public enum GameNotification
    {
        None,
        UpdateNote,
        SherpaNote,
        GearNote,
        CharacterNote,
        SupplyDropNote,
        IAPErrorNote,
        IAPPurchaseSuccessNote,
        IAPPurchaseFailNote,
        MaxVideosWatchedNote,
        VideoUnavailableNote,
        MogaControllerDisconnected,
    }

    /// <summary>
    /// Equals the ordinal of SaveKey.SingleScore0, and it is subtracted from a key to get its slot
    /// in the objective arrays.
    /// </summary>
    public const int FirstObjectiveIndex = 29;
    /// <summary>
    /// Equals the ordinal of SaveKey.SuperHeadStart, which is the last key of the first objective
    /// block.
    /// </summary>
    public const int LastObjectiveIndex = 51;

    /// <summary>
    /// Sizes objectivesEarned and the three static objective arrays: 23 regular slots plus 9 slots
    /// from the Consumables1 block.
    /// </summary>
    public const int MaxObjectiveCount = 32;
    /// <summary>
    /// Apart from its own meaning, GetObjectiveOffset uses this as the gap between the two
    /// objective blocks. 127 - 29 - 23 = 75, so Consumables1 lands right after slot 22.
    /// </summary>
    public const int MaxLevel = 75;

    /// <summary>
    /// Set only by the Instance getter, and never cleared in this class, so the constructor runs
    /// once per process.
    /// </summary>
    private static GameState instance;
	/// <summary>
	/// currentScore, currentDistance and currentCoins are per-run values that are never written to
	/// storage. FireEventStartNewGame zeroes them.
	/// </summary>
	private long currentScore = 0;
	private long currentDistance = 0;
	private int currentCoins = 0;
	/// <summary>
	/// -1 marks a level as not yet read from storage. The matching property loads it on first get
	/// and caches it.
	/// </summary>
	private int megaCoinLevel = -1;
	private int coinMagnetLevel = -1;
	private int boostLevel = -1;
	private int coinValueLevel = -1;
	/// <summary>
	/// Here 0 is the not-loaded sentinel. CurrentLevel's getter turns a stored 0 into 1, so a fresh
	/// save starts at level 1.
	/// </summary>
	private int currentLevel = 0;
	private long longestRun = -1;
	
	/// <summary>
	/// Loaded once in the constructor. After that the getters return only these fields, and the
	/// setters keep the fields and storage in step.
	/// </summary>
	private bool isTutorialActive = true;
	private bool zenModeActive = false;

	/// <summary>
	/// Session tallies fed by the Coins and GrubCount setters. They start at zero for each process
	/// and are not saved in this class.
	/// </summary>
	public long CoinsEarned;
	public long CoinsSpent;
	public int GrubsEarned;
	public int GrubsSpent;

	//-1 means data not fetched
	private int currentCharacter = -1;
	/// <summary>
	/// Two equipped gear slots, loaded from CurrentGear0 and CurrentGear1 in the constructor.
	/// SetGearAtIndex keeps the array and storage in step.
	/// </summary>
	private StoreItem.Gear[] currentGear = new StoreItem.Gear[2];
    /// <summary>
    /// Held only in memory, so it is true again after every restart.
    /// </summary>
    private bool isRibBuyable = true;

    //Objectives
	private bool[] objectivesEarned = new bool[MaxObjectiveCount];
	/// <summary>
	/// Collects objectives that switched from not earned to earned since the last
	/// FireEventStartNewGame. FireEventGameOver shows the earned panel when it is not empty.
	/// </summary>
	private List<SaveKey> objectivesLastEarned = new List<SaveKey>();
	
	/// <summary>
	/// These hold localization keys rather than display text. The getters resolve them through
	/// Localization.instance at call time. Because the arrays are static, every construction
	/// refills the same arrays.
	/// </summary>
	private static string[] objectiveTitles = new string[MaxObjectiveCount];
	private static string[] objectiveDescriptions = new string[MaxObjectiveCount];
	private static int[] objectiveIconIndices = new int[MaxObjectiveCount];
	
	/// <summary>
	/// Static events are invoked only through the Fire and Enter methods below, and each one is
	/// checked for null before invoking, so having no subscribers is allowed.
	/// </summary>
	public static event GameStateEventHandler StartNewGame;
	public static event GameStateEventHandler OnMenuEntered;
	public static event GameStateEventHandler SaveMe;
    public static event GameStateEventHandler SaveMeCanceled;
    public static event GameStateEventHandler EnterSaveMe;
    public static event GameStateEventHandler UsePrpo;
    public static event GameStateEventHandler GameOver;

    /// <summary>
    /// Flags shared by the save-me and game-over flow. EnterSaveMeGameOver puts the first three
    /// back to their starting values.
    /// </summary>
    public static bool isSaveMePanel = true;
    public static bool isHaveUsePrpo = false;
    public static bool IsHaveBackGame = true;
    public static bool IsGameOver = false;
    public static bool IsHaveGameOverPanel = false;
    
    /// <summary>
    ///store gift bag
    /// </summary>
    public static GiftBagPopup greenGiftBag;
    public static GiftBagPopup overflowGiftBag;
    public static GiftBagPopup localTyrantGiftBag;


    /// <summary>
    /// Steps run in order on first access. It loads the localization scene when needed, sets
    /// Character0 and FlagDefault as owned, caches the tutorial, zen and gear values, and migrates
    /// when the stored Version differs. It then caches the notification component, fills the
    /// objective tables, and increments AppStarts, so AppStarts counts singleton creations, which
    /// is one per process.
    /// </summary>
    private GameState()
    {
       // Application.targetFrameRate is set here, so the first access to Instance also sets the
       // frame rate cap.
       Application.targetFrameRate = 60;
        
        //自定义中文本地化
		if (ObjectLocalizer.instance == null)
			Application.LoadLevelAdditive ("ChineseLocalization");
		
		// Written on every start, so character 0 and the default flag stay owned even on an empty
		// save.
		SetBool(SaveKey.Character0, true);

		SetBool(SaveKey.FlagDefault,true);

		isTutorialActive = GetBool(SaveKey.IsTutorialActive,true);
		zenModeActive = GetBool(SaveKey.ZenModeActive,false);
		currentGear[0] = (StoreItem.Gear)GetInt(SaveKey.CurrentGear0);
		currentGear[1] = (StoreItem.Gear)GetInt(SaveKey.CurrentGear1);
		
		// A save with no stored version also differs from CurrentVersion, so fresh installs go
		// through this branch too and get the version stamped.
		if(Version != CurrentVersion)
		{
			// Grants the GearBought2 objective when 10 or more gear purchases were already
			// recorded. SetIsObjectiveEarned also adds it to ObjectivesLastEarned.
			if(TotalGearBought >= 10 && !GetIsObjectiveEarned(SaveKey.GearBought2))
				SetIsObjectiveEarned(SaveKey.GearBought2, true);

			Version = CurrentVersion;
		}
		
		// Caches the InGameNotification component if a tagged object exists now.
		// DisplayInGameNotification searches again later if it does not.
		GetInGameNotification();
		
		InitializeObjectives();
		
		Application.runInBackground = true;
		
		// A read followed by a write of the stored count. For example, a stored value of 4 becomes
		// 5.
		AppStarts++;

		UmengGameAnalytics.Instance.ProfileSignInApp ();
		UmengGameAnalytics.Instance.ProfileSignOffApp ();
    }
	
	/// <summary>
	/// Creates the singleton on first read, which runs every side effect of the constructor,
	/// including storage writes and scene loading.
	/// </summary>
	public static GameState Instance
	{
		get
		{
			if (instance == null)
				instance = new GameState();

			return instance;
		}
	}
	
	/// <summary>
	/// Resets the per-run counters and the list of newly earned objectives before invoking
	/// StartNewGame, so subscribers already see zeros. GC.Collect runs only after every handler
	/// returns.
	/// </summary>
	public static void FireEventStartNewGame()
	{
		Instance.CurrentScore = 0;
		Instance.CurrentDistance = 0;
		Instance.CurrentCoins = 0;
		Instance.ObjectivesLastEarned.Clear();

		PopupQueue.clearQueue();

		if (StartNewGame != null)
			StartNewGame();

		GC.Collect();
	}
	
	public static void FireEventMenuEntered()
	{
		if (OnMenuEntered != null)
			OnMenuEntered();
	}
	
	public static void FireEventSaveMe()
	{
		if (SaveMe != null)
			SaveMe();
	}
    public static void FireEventSaveMeCanceled()
    {
        if (SaveMeCanceled != null)
            SaveMeCanceled();
    }
    /// <summary>
    /// Notifies EnterSaveMe subscribers first. When isSaveMePanel has been cleared, it skips the
    /// save-me panel and goes straight to game over. Otherwise it opens SaveMePanel and passes the
    /// current isHaveUsePrpo value.
    /// </summary>
    public static void EnterSaveMeState()
    {
        if (EnterSaveMe != null)
        {
            EnterSaveMe();
        }
        if (!isSaveMePanel)
        {
            EnterSaveMeGameOver();
        }
        else
        {
            UIPanelManager.instance.BringIn("SaveMePanel", isHaveUsePrpo);
        }
    }
    /// <summary>
    /// Restores the three save-me flags to their starting values before FireEventSaveMeCanceled.
    /// Because isHaveUsePrpo is reset first, BringIn here always receives false.
    /// </summary>
    public static void EnterSaveMeGameOver()
    {
        isSaveMePanel = true;
        isHaveUsePrpo = false;
        IsHaveBackGame = true;
        FireEventSaveMeCanceled();
        UIPanelManager.instance.BringIn("GameOverPanel", isHaveUsePrpo);
        IsGameOver = true;
    }
	/// <summary>
	/// Reports only whether UsePrpo has at least one subscriber. It does not invoke anything.
	/// </summary>
	public static bool GetUsePrpo()
	{
		if (UsePrpo==null)
		return false;
		else
		return true;;
	}

    public static void FireEventUseProp()
    {
        if (UsePrpo != null)
           UsePrpo();
    }
	
	/// <summary>
	/// Order matters. Subscribers run first, then the main camera object is deactivated, then a
	/// panel is chosen, then the save is flushed. Newly earned objectives take priority and show
	/// ObjectivesEarnedPanel. Otherwise GameOverPanel is opened only when IsHaveGameOverPanel was
	/// already true from an earlier call, so the first call with nothing earned opens no panel
	/// here.
	/// </summary>
	public static void FireEventGameOver()
	{
		if (GameOver != null)
			GameOver();
		
		if (Camera.main != null && Camera.main.gameObject != null)
			Camera.main.gameObject.SetActiveRecursively(false);
		
		if (Instance.ObjectivesLastEarned.Count > 0)
			UIPanelManager.instance.BringIn("ObjectivesEarnedPanel");
        else
        {
            if (IsHaveGameOverPanel)
            {
                UIPanelManager.instance.DismissImmediate();
                UIPanelManager.instance.BringIn("GameOverPanel");
            }
        }
        IsHaveGameOverPanel = true;
		
		Instance.WriteSaveDataToMemCard();
	}

	// --------------- Data properties --------------- //
	
	public long Coins
	{
		// Splits each change into the session tallies by comparing with the stored balance. Stored
		// 1200, set 1000: earned is -200, so CoinsSpent grows by 200. Stored 1000, set 1500:
		// CoinsEarned grows by 500.
		set	
		{
			long earned = value - GetLong(SaveKey.Coins);
			
			if (earned >= 0)
				CoinsEarned += earned;
			else
				CoinsSpent += -earned;
			
			SetLong(SaveKey.Coins, value);
		}
		get	{ return GetLong(SaveKey.Coins); }
	}

	public int ObjectivesCompleted
	{
		set	{ SetInt(SaveKey.ObjectivesCompleted, value); }
		get	{ return GetInt(SaveKey.ObjectivesCompleted); }
	}
	
	public long HighestScore
	{
		set	{ SetLong(SaveKey.HighestScore, value); }
		get	{ return GetLong(SaveKey.HighestScore); }
	}
	
	/// <summary>
	/// Cached after the first read. Use the setter rather than writing the key directly, or the
	/// cached value will stay out of date.
	/// </summary>
	public long LongestRun
	{
		set
		{ 
			longestRun = value;
			SetLong(SaveKey.LongestRun, value);
		}
		get
		{ 
			if(longestRun == -1)
				longestRun = GetLong(SaveKey.LongestRun);
			return longestRun;
		}
	}
	
	public long MostCoins
	{
		set { SetLong(SaveKey.MostCoins, value); }
		get	{ return GetLong(SaveKey.MostCoins); }
		
	}
	
	public int TotalGames
	{
		set
		{
			SetInt(SaveKey.TotalGames, value);
		}
		get	{ return GetInt(SaveKey.TotalGames); }
	}
	
	public long TotalDistance
	{
		set	{ SetLong(SaveKey.TotalDistance, value); }
		get { return GetLong(SaveKey.TotalDistance); }
	}
	
	public long TotalCoins
	{
		set	{ SetLong(SaveKey.TotalCoins, value); }
		get { return GetLong(SaveKey.TotalCoins); }
	}
	
	public int TotalJumps
	{
		set { SetInt(SaveKey.TotalJumps, value); }
		get	{ return GetInt(SaveKey.TotalJumps); }
	}
	
	/// <summary>
	/// The cached value is loaded on first read. Every set counts as a character change, even if
	/// the same character is set again. The notification is queued only when the count reaches
	/// exactly 3, so it appears once unless CharacterChanges is reset.
	/// </summary>
	public int CurrentCharacter
	{
		set
		{	
			currentCharacter = value;
			SetInt(SaveKey.CurrentCharacter, value);

			CharacterChanges++;
			if(CharacterChanges == 3)
				DisplayInGameNotification(GameNotification.CharacterNote);
		}
		get
		{
			if(currentCharacter == -1)
				currentCharacter = GetInt(SaveKey.CurrentCharacter);
			return currentCharacter;
		}
	}

	/// <summary>
	/// Indices 0-6 map to key 19 + index (index 3 gives 22). Above 6, the index maps to 102 + index
	/// - 7 (index 7 gives 102, Character7). This must stay the inverse of GetCharacterIndex.
	/// </summary>
	public static SaveKey GetCharacterSaveKey(int index)
	{
		// Worked cases: index 3 gives 19 + 3 = 22 (Character3), and index 9 gives 102 + 9 - 7 =
		// 104 (Character9).
		int key;
		
		if(index > 6)
			key = ((int)SaveKey.Character7 + index - 7);
		else
			key = ((int)SaveKey.Character0 + index);//characer index(0-6) -- znumber(19-25)

		return (GameState.SaveKey)key;
	}
	
	/// <summary>
	/// Inverse of GetCharacterSaveKey. Key 22 gives 22 - 19 = 3, and key 104 gives 7 + 104 - 102 =
	/// 9. Keys below Character0 would give negative indices.
	/// </summary>
	public static int GetCharacterIndex(SaveKey saveKey)
	{
		int index;
		
		int key = (int)saveKey;

        if (key <= (int)SaveKey.Character6)
            index = (int)saveKey - (int)SaveKey.Character0;
        else
            //key102 - index7 - 102 .....Key108 - index13 - 108
            index = (7 + (int)saveKey - (int)SaveKey.Character7);
		
		return index;
	}
	
	public int TotalSlides
	{
		set { SetInt(SaveKey.TotalSlides, value); }
		get { return GetInt(SaveKey.TotalSlides); }
	}

	public long TotalScore
	{
		set { SetLong(SaveKey.TotalScore, value); }
		get { return GetLong(SaveKey.TotalScore); }
	}
	
	public long CurrentScore
	{
		set { currentScore = value; }
		get { return currentScore; }
	}
	
	public long CurrentDistance
	{
		set { currentDistance = value; }
		get { return currentDistance; }
	}
	
	public int CurrentCoins
	{
		set { currentCoins = value; }
		get { return currentCoins; }
	}
	
	public int MegaCoinLevel
	{
		set
		{
			megaCoinLevel = value;
			SetInt(SaveKey.MegaCoinLevel, value);
		}
		get
		{
			if(megaCoinLevel == -1)
				megaCoinLevel = GetInt(SaveKey.MegaCoinLevel);
			return megaCoinLevel;
		}
	}		
	
	public int CoinMagnetLevel
	{
		set
		{
			coinMagnetLevel = value;
			SetInt(SaveKey.CoinMagnetLevel, value);
		}
		get
		{
			if(coinMagnetLevel == -1)
				coinMagnetLevel = GetInt(SaveKey.CoinMagnetLevel);
			return coinMagnetLevel;
		}
	}
			
	public int BoostLevel
	{
		set
		{
			boostLevel = value;
			SetInt(SaveKey.BoostLevel, value);
		}
		get
		{
			if(boostLevel == -1)
				boostLevel = GetInt(SaveKey.BoostLevel);
			return boostLevel;
		}
	}		
	
	public int CoinValueLevel
	{
		set
		{
			coinValueLevel = value;
			SetInt(SaveKey.CoinValueLevel, value);
		}
		get
		{
			if(coinValueLevel == -1)
				coinValueLevel = GetInt(SaveKey.CoinValueLevel);
			return coinValueLevel;
		}
	}
	
	/// <summary>
	/// When storage also holds 0, 1 is cached in memory without being written back. A later set
	/// persists the real value.
	/// </summary>
	public int CurrentLevel
	{
		set
		{
			currentLevel = value;
			SetInt(SaveKey.CurrentLevel, value);
		}
		get
		{		
			if(currentLevel == 0)
			{				
				currentLevel = GetInt(SaveKey.CurrentLevel);				
				if(currentLevel == 0)
				{
					currentLevel = 1;
				}			
			}			
			return currentLevel;
		}
	}
	
	public int ResurrectCount
	{
		set { SetInt(SaveKey.ResurrectCount, value); }
		get { return GetInt(SaveKey.ResurrectCount); }
	}
	
	public int SuperChopperCount
	{
		set { SetInt(SaveKey.SuperChopperCount, value); }
		get { return GetInt(SaveKey.SuperChopperCount); }
	}
	
	public int HeadStartCount
	{
		set { SetInt(SaveKey.HeadStartCount, value); }
		get { return GetInt(SaveKey.HeadStartCount); }
	}
	
	public int SuperHeadStartCount
	{
		set { SetInt(SaveKey.SuperHeadStartCount, value); }
		get { return GetInt(SaveKey.SuperHeadStartCount); }
	}
	
	public long DistanceInCurrentLevel
	{
		set { SetLong(SaveKey.DistanceInCurrentLevel, value); }
		get { return GetLong(SaveKey.DistanceInCurrentLevel); }
	}		
	
	public float MusicVolume
	{
		set { SetFloat(SaveKey.MusicVolume, value); }
		get { return GetFloat(SaveKey.MusicVolume,1f); }
	}
	
	public float SoundVolume
	{
		set { SetFloat(SaveKey.SoundVolume, value); }
		get { return GetFloat(SaveKey.SoundVolume,1f); }
	}
	
	public float Sensitivity
	{
		set { SetFloat(SaveKey.Sensitivity, value); }
		get { return GetFloat(SaveKey.Sensitivity,0.5f); }
	}
	
	public int HatchetCount
	{
		set { SetInt(SaveKey.HatchetCount, value); }
		get { return GetInt(SaveKey.HatchetCount); }
	}	
	
	public int HerculesCount
	{
		set { SetInt(SaveKey.HerculesCount, value); }
		get { return GetInt(SaveKey.HerculesCount); }
	}
	
	public int SpiritOfAdventureCount
	{
		set { SetInt(SaveKey.SpiritOfAdventureCount, value); }
		get { return GetInt(SaveKey.SpiritOfAdventureCount); }
	}
	
	public bool IsTutorialActive
	{
		set
		{ 
			isTutorialActive = value;
			SetBool(SaveKey.IsTutorialActive, value);
		}
		get { return isTutorialActive; }
	}
		
	public bool ZenModeActive
	{
		set
		{ 
			zenModeActive = value;
			SetBool(SaveKey.ZenModeActive, value);
		}
		get { return zenModeActive; }
	}
	
	/// <summary>
	/// Stored as a string. The constructor compares it with CurrentVersion to decide whether to
	/// migrate.
	/// </summary>
	public string Version
	{
		set { SetString(SaveKey.Version, value); }
		get { return GetString(SaveKey.Version); }
	}
	
	public int LaunchCount
	{
		set { SetInt(SaveKey.LaunchCount, value); }
		get { return GetInt(SaveKey.LaunchCount); }
	}
	
	public int TargetLaunchCountForRate
	{
		set { SetInt(SaveKey.TargetLaunchCountForRate, value); }
		// The stored value is used when present, and 3 when the key has never been written.
		get { return GetInt(SaveKey.TargetLaunchCountForRate, 3); }
		
	}
	
	/// <summary>
	/// Persists the ordinal of a flag SaveKey and casts it back on read. When nothing is stored, it
	/// reads FlagDefault (84).
	/// </summary>
	public SaveKey CurrentFlag
	{
		set { SetInt(SaveKey.CurrentFlag, (int)value); }
		get { return (SaveKey)GetInt(SaveKey.CurrentFlag, (int)SaveKey.FlagDefault); }
	}
	
	public int GrubCount
	{
		set
		{
			// The difference is taken against the stored count before the write. Only positive
			// changes raise TotalGrubs and GrubsEarned. A zero or negative change goes to
			// GrubsSpent. For example, from 5 to 3 adds 2 to GrubsSpent.
			int earned = value - GrubCount;
			
			if(earned > 0)
			{
				TotalGrubs += earned;
				GrubsEarned += earned;
			}
			else
				GrubsSpent += -earned;
			
			SetInt(SaveKey.GrubCount, value);
		}
		get { return GetInt(SaveKey.GrubCount); }
	}
	
	public int SupplyDropsBought
	{
		set { SetInt(SaveKey.SupplyDropsBought, value); }
		get { return GetInt(SaveKey.SupplyDropsBought); }
	}
	
	public int TotalGrubs
	{
		set { SetInt(SaveKey.TotalGrubs, value); }
		get { return GetInt(SaveKey.TotalGrubs); }
	}
	
	public int StoreEntrances
	{
		set { SetInt(SaveKey.StoreEntrances, value); }
		get { return GetInt(SaveKey.StoreEntrances); }
	}
	
	public int CharacterChanges
	{
		set { SetInt(SaveKey.CharacterChanges, value); }
		get { return GetInt(SaveKey.CharacterChanges); }
	}

	public int AppStarts
	{
		set { SetInt(SaveKey.AppStarts, value); }
		get { return GetInt(SaveKey.AppStarts); }
	}
	
	public int TotalGearBought
	{
		set { SetInt(SaveKey.TotalGearBought, value); }
		get { return GetInt(SaveKey.TotalGearBought); }
	}
	
	
	public bool GrubNotificationDisplayed
	{
		set { SetBool(SaveKey.GrubNotificationDisplayed, value); }
		get { return GetBool(SaveKey.GrubNotificationDisplayed); }
	}
	
	public float TotalPlayTime
	{
		set { SetFloat(SaveKey.TotalPlayTime, value); }
		get { return GetFloat(SaveKey.TotalPlayTime); }
	}
	
	public int TotalNumberOfRuns
	{
		set { SetInt(SaveKey.TotalNumberOfRuns, value); }
		get { return GetInt(SaveKey.TotalNumberOfRuns); }
	}
	
	public int TotalIAPs
	{
		set { SetInt(SaveKey.TotalIAPs, value); }
		get { return GetInt(SaveKey.TotalIAPs); }
	}	
	
	public int TotalSherpasUsed
	{
		set { SetInt(SaveKey.TotalSherpasUsed, value); }
		get { return GetInt(SaveKey.TotalSherpasUsed); }
	}
	
	/// <summary>
	/// The property names here differ from their storage keys (TotalDoubleJumps, SoAsBought,
	/// HerculesUsed, AlligatorPitsJumped), so match on the key when looking for the data.
	/// </summary>
	public int DoubleJumpCount
	{
		set { SetInt(SaveKey.TotalDoubleJumps, value); }
		get { return GetInt(SaveKey.TotalDoubleJumps); }
	}	
	
	public int TotalSoAsBought
	{
		set { SetInt(SaveKey.SoAsBought, value); }
		get { return GetInt(SaveKey.SoAsBought); }
	}	
	
	public int TotalHerculesUsed
	{
		set { SetInt(SaveKey.HerculesUsed, value); }
		get { return GetInt(SaveKey.HerculesUsed); }
	}
	
	public int TotalGatorsJumped
	{
		set { SetInt(SaveKey.AlligatorPitsJumped, value); }
		get { return GetInt(SaveKey.AlligatorPitsJumped); }
	}
	
	public string FSReferenceString
	{
		set { SetString(SaveKey.FSRef, value); }
		get { return GetString(SaveKey.FSRef); }
	}
	
	public float FSPercentage
	{
		set { SetFloat(SaveKey.FSPercentage, value); }
		get { return GetFloat(SaveKey.FSPercentage); }
	}
	
	public bool FSPremiumCurrency
	{
		set { SetBool(SaveKey.FSPremiumCurrency, value); }
		get { return GetBool(SaveKey.FSPremiumCurrency); }
	}
	
	public bool FSSoldOut
	{
		set { SetBool(SaveKey.FSSoldOut, value); }
		get { return GetBool(SaveKey.FSSoldOut); }
	}	
	
	public bool FSPopupDisplayed
	{
		set { SetBool(SaveKey.FSPopupDisplayed, value); }
		get { return GetBool(SaveKey.FSPopupDisplayed); }
	}
	
	public int FSTimeSlot
	{
		set { SetInt(SaveKey.FSTimeSlot, value); }
		get { return GetInt(SaveKey.FSTimeSlot); }
	}
	
	public bool FSIAP
	{
		set { SetBool(SaveKey.FSIAP, value); }
		get { return GetBool(SaveKey.FSIAP); }
	}
	
	public string FSStartTime
	{
		set { SetString(SaveKey.FSStartTime, value); }
		get { return GetString(SaveKey.FSStartTime); }
	}
	
	
	public bool CoinCounterfeit
	{
		set { SetBool(SaveKey.CoinCounterfeit, value); }
		get { return GetBool(SaveKey.CoinCounterfeit); }
	}
	
	public bool PremiumCounterfeit
	{
		set { SetBool(SaveKey.PremiumCounterfeit, value); }
		get { return GetBool(SaveKey.PremiumCounterfeit); }		
	}
    /// <summary>
    /// Not backed by storage, unlike the nearby properties.
    /// </summary>
    public bool IsRibBuyable
    {
        set { isRibBuyable = value; }
        get { return isRibBuyable; }
    }
	public string FirstCheckinTime
	{
		set { SetString(SaveKey.FirstCheckinTime, value); }
		get { return GetString(SaveKey.FirstCheckinTime); }
	}
	
	public int DaysLeftInCheckinYear
	{
		set { SetInt(SaveKey.DaysLeftInCheckinYear, value); }
		get { return GetInt(SaveKey.DaysLeftInCheckinYear); }
	}
	
	public string DRLastRewardTime
	{
		set { SetString(SaveKey.DRLastRewardTime, value); }
		get { return GetString(SaveKey.DRLastRewardTime); }
	}
	
	public int DRConsecutiveRewards
	{
		set { SetInt(SaveKey.DRConsecutiveRewards, value); }
		get { return GetInt(SaveKey.DRConsecutiveRewards); }
	}
	
	public string DRNextRewardReference
	{
		set { SetString(SaveKey.DRNextRewardRef, value); }
		get { return GetString(SaveKey.DRNextRewardRef); }
	}
	
    /// <summary>
    /// buy iap,country change,buy chinamobile item
    /// </summary>
    public string PopupBuyTime
    {
		set { SetString(SaveKey.PopupBuyTime, value); }
		get { return GetString(SaveKey.PopupBuyTime); }
	}

    /// <summary>
    /// trigger iap  after buyit
    /// </summary>
    public bool IsExChange
    {
        set { SetBool(SaveKey.IsExChange, value); }
        get { return GetBool(SaveKey.IsExChange); }
    }
    /// <summary>
    /// The key is the text "152" with the day appended, so day 3 uses "1523". This bypasses the
    /// SaveKey helpers.
    /// </summary>
    public void SetDailyRewardRecord(int day)
    {
        PreviewLabs.PlayerPrefs.SetBool("152" + day.ToString(), true);      
    }
    public bool GetDailyRewardRecord(int day)
    {
        return PreviewLabs.PlayerPrefs.GetBool("152"+day.ToString(), false);
    }
    public bool AreNotificationsEnabled
    {
        set { SetBool(SaveKey.AreNotificationsEnabled, value); }
        get { return GetBool(SaveKey.AreNotificationsEnabled, true); }
    }
    
	// --------------- Objectives --------------- //
	
	public List<SaveKey> ObjectivesLastEarned
	{
		get { return objectivesLastEarned; }
	}
	
	/// <summary>
	/// Maps the key to a slot with key - 29, and removes another 75 for keys from Consumables1 on.
	/// SingleScore2 (31) maps to slot 2, and GearBought2 (135) to slot 31. Keys outside the two
	/// objective blocks map outside 0 to 31 and throw IndexOutOfRangeException.
	/// </summary>
	public bool GetIsObjectiveEarned(SaveKey saveKey)
	{
		return (objectivesEarned[(int)(saveKey) - FirstObjectiveIndex - GetObjectiveOffset(saveKey)]);	
	}
	
	/// <summary>
	/// Adds the key to ObjectivesLastEarned only on a change from false to true, so earning an
	/// objective twice does not add it twice. Clearing a flag does not remove it from the list. The
	/// flag is written to the array and to storage, but not flushed.
	/// </summary>
	public void SetIsObjectiveEarned(SaveKey saveKey, bool isEarned)
	{
		if(isEarned && !GetIsObjectiveEarned(saveKey))
			objectivesLastEarned.Add(saveKey);
		
		objectivesEarned[(int)(saveKey) - FirstObjectiveIndex - GetObjectiveOffset(saveKey)] = isEarned;
		SetBool(saveKey, isEarned);
	}
	
	/// <summary>
	/// Returns 75 for any key at or past Consumables1, including keys that are not objectives.
	/// </summary>
	public int GetObjectiveOffset(SaveKey saveKey)
	{
		int offset = 0;
		
		if((int)saveKey >= (int)SaveKey.Consumables1)
			offset = MaxLevel;
		
		return offset;
	}
	
	public string GetObjectiveTitle(SaveKey saveKey)
	{
		return Localization.instance.Get(objectiveTitles[(int)saveKey - FirstObjectiveIndex - GetObjectiveOffset(saveKey)]);
	}
	
	public string GetObjectiveDescription(SaveKey saveKey)
	{
		return Localization.instance.Get(objectiveDescriptions[(int)saveKey - FirstObjectiveIndex - GetObjectiveOffset(saveKey)]);
	}
	
	public int GetObjectiveIconIndex(SaveKey saveKey)
	{
		return objectiveIconIndices[(int)saveKey - FirstObjectiveIndex - GetObjectiveOffset(saveKey)];
	}
	
	/// <summary>
	/// Walks the slots in order and rebuilds each key. For i = 23 it gives 29 + 75 + 23 = 127
	/// (Consumables1). Returns ObjectiveNone (60) when all 32 are earned.
	/// </summary>
	public SaveKey GetNextObjective()
	{
		for(int i = 0; i < MaxObjectiveCount; ++i)
		{
			SaveKey saveKey = (SaveKey) (FirstObjectiveIndex + (i < 23 ? 0 : GetObjectiveOffset(SaveKey.Consumables1)) + i);
			
			if(!GetIsObjectiveEarned(saveKey))
				return saveKey;
		}
		
		return SaveKey.ObjectiveNone;
	}

	/// <summary>
	/// Only indices 0 and 1 exist. Any other index throws before SetGearAtIndex would write to
	/// storage.
	/// </summary>
	public StoreItem.Gear GetGearAtIndex(int index)
	{
		return currentGear[index];
	}

	public void SetGearAtIndex(int index, StoreItem.Gear gearType)
	{
		currentGear[index] = gearType;
		
		// Enum arithmetic: index 1 gives CurrentGear1 (67).
		SaveKey saveKey = SaveKey.CurrentGear0 + index;
		SetInt(saveKey, (int)gearType);
	}

	public bool IsGearEquipped(StoreItem.Gear gearType)
	{
		if(currentGear[0] == gearType || currentGear[1] == gearType)
			return true;
		
		return false;
	}
	
    public bool IsDrawGreen
    {
        set { SetBool(SaveKey.IsDrawGreen, value); }
        get { return GetBool(SaveKey.IsDrawGreen); }
    }
	
	public bool IsDrawLimitCoin
	{
		set { SetBool(SaveKey.IsDrawLimitCoin, value); }
		get { return GetBool(SaveKey.IsDrawLimitCoin); }
	}
    public bool IsDrawOverflow
    {
        set { SetBool(SaveKey.IsDrawOverflow, value); }
        get { return GetBool(SaveKey.IsDrawOverflow); }
    }
    public bool IsDrawLocalTyrant
    {
        set { SetBool(SaveKey.IsDrawLocalTyrant, value); }
        get { return GetBool(SaveKey.IsDrawLocalTyrant); }
    }
    
	
	/// <summary>
	/// Skipped when notifications are disabled. The rewards add up: each threshold from the second
	/// one on is checked on its own, after scaling by 0.996. With 100 hours away, 100 exceeds
	/// 47.808 and 95.616 but not 143.424, so the player gets 500 and then 1000 coins and nothing
	/// else. Clearing LastTimeExited afterwards means one stored exit time pays out only once.
	/// </summary>
	public void CheckForNotification()
	{
        if (!AreNotificationsEnabled)
            return;

		string timestampString = GetString(SaveKey.LastTimeExited);
		
		if(timestampString != null && timestampString != string.Empty)
		{
			// DateTime.Parse throws FormatException if the stored text is not a date it can parse
			// in the current culture.
			DateTime timestamp = DateTime.Parse(timestampString);
			
			TimeSpan span = DateTime.Now - timestamp;

			double[] timeReward = new double[]
			{
				12, 
				48, 
				96, 
				144, 
				216, 
				288, 

			};
			for (int i = 0; i < timeReward.Length; i++)
			{
				timeReward[i] *= 0.996;
			}

			double hours = span.TotalHours;
			if(hours > timeReward[1])
			{
				// Goes through the Coins setter, so the reward is also counted in CoinsEarned.
				Instance.Coins += 500;
			}
			
			if(hours > timeReward[2])
			{
				Instance.Coins += 1000;
			}
			
			if(hours > timeReward[3])
			{
				Instance.HatchetCount ++;
			}
			
			if(hours > timeReward[4])
			{
				Instance.ResurrectCount ++;
			}
			
			if(hours > timeReward[5])
			{
				Instance.GrubCount ++;
			}
			
			SetString(SaveKey.LastTimeExited, string.Empty);
			
			WriteSaveDataToMemCard();
		}
	}
	
    /// <summary>
    /// store gift bag
    /// </summary>
    public static bool IsHavePopup
    {
        // True only when none of the three bags has been drawn and none is currently active. All
        // three bags must be assigned before this is read. A bag's gameObject is read only when
        // its own draw flag is false, because of short-circuit evaluation.
        get
        {
            if (GameState.Instance.IsDrawGreen || GameState.greenGiftBag.gameObject.activeSelf)
            {
                return false;
            }
            if (GameState.Instance.IsDrawOverflow || GameState.overflowGiftBag.gameObject.activeSelf)
            {
                return false;
            }
            if (GameState.Instance.IsDrawLocalTyrant || GameState.localTyrantGiftBag.gameObject.activeSelf)
            {
                return false;
            }
         return true;

        }
    }
    /// <summary>
    /// Shows the bag only when it exists, is inactive and has not yet been drawn. It places the bag
    /// at (0, 7, z), with z defaulting to -21.
    /// </summary>
    public static void PopupGreenGiftBag(float z = -21)
    {
        if (GameState.greenGiftBag != null &&
            !GameState.greenGiftBag.gameObject.activeSelf )
        {
            if (GameState.Instance.IsDrawGreen)
            {
                return;
            }
            GameState.greenGiftBag.transform.localPosition = new Vector3(0, 7, z);
            GameState.greenGiftBag.gameObject.SetActiveRecursively(true);
        }
    }

    /// <summary>
    /// Each active bag is moved to (1000, 1000, -1000) and then deactivated. Inactive or unassigned
    /// bags are left alone.
    /// </summary>
    public static void CancelAllGiftBag()
    {
        if (GameState.greenGiftBag != null &&
           GameState.greenGiftBag.gameObject.activeSelf)
        {
            GameState.greenGiftBag.transform.localPosition = new Vector3(
                1000, 1000, -1000);
            GameState.greenGiftBag.gameObject.SetActiveRecursively(false);

        }
        if (GameState.overflowGiftBag != null &&
           GameState.overflowGiftBag.gameObject.activeSelf)
        {
            GameState.overflowGiftBag.transform.localPosition = new Vector3(
                1000, 1000, -1000);
            GameState.overflowGiftBag.gameObject.SetActiveRecursively(false);
        }
        if (GameState.localTyrantGiftBag != null &&
           GameState.localTyrantGiftBag.gameObject.activeSelf)
        {        
         
            GameState.localTyrantGiftBag.transform.localPosition = new Vector3(
                1000, 1000, -1000);
            GameState.localTyrantGiftBag.gameObject.SetActiveRecursively(false);
        }
    }
    public static void PopupOverflowGiftBag(float z = -21)
    {
        if (GameState.overflowGiftBag != null &&
            !GameState.overflowGiftBag.gameObject.activeSelf)
        {
            if (GameState.Instance.IsDrawOverflow)
            {
                return;
            }
            GameState.overflowGiftBag.transform.localPosition = new Vector3(0, 7, z);
            GameState.overflowGiftBag.gameObject.SetActiveRecursively(true);
        }
    }
    public static void PopupLocalTyrant(float z = -21)
    {
        if (GameState.localTyrantGiftBag != null &&
            !GameState.localTyrantGiftBag.gameObject.activeSelf)
        {
            if (GameState.Instance.IsDrawLocalTyrant)
            {
                return;
            }
            GameState.localTyrantGiftBag.transform.localPosition = new Vector3(0, 7, z);
            GameState.localTyrantGiftBag.gameObject.SetActiveRecursively(true);
        }
    }
	public bool hasPlayed
	{
		// Based only on the lifetime coin total, so a player with runs but zero collected coins
		// counts as not having played.
		get	{ return (TotalCoins > 0); }
	}
	
	/// <summary>
	/// Every Get and Set helper converts the enum to its ordinal text before calling
	/// PreviewLabs.PlayerPrefs. The long overloads cast to long, but that produces the same text.
	/// </summary>
	public float GetFloat(SaveKey key)
	{
		return PreviewLabs.PlayerPrefs.GetFloat(((int)key).ToString());
	}
	
	public float GetFloat(SaveKey key, float defaultValue)
	{
		return PreviewLabs.PlayerPrefs.GetFloat(((int)key).ToString(), defaultValue);
	}
    
    //Made this to support save data manager
    public float GetFloat(int key)
    {
        return PreviewLabs.PlayerPrefs.GetFloat(key.ToString());
    }
	
	public int GetInt(SaveKey key)
	{
		return PreviewLabs.PlayerPrefs.GetInt(((int)key).ToString());
	}
	
	public int GetInt(SaveKey key, int defaultValue)
	{
		return PreviewLabs.PlayerPrefs.GetInt(((int)key).ToString(), defaultValue);
	}
	
	public long GetLong(SaveKey key)
	{
		return PreviewLabs.PlayerPrefs.GetLong(((long)key).ToString());
	}
	
	public string GetString(SaveKey key)
	{
		return PreviewLabs.PlayerPrefs.GetString(((int)key).ToString());
	}
	
	public bool GetBool(SaveKey key)
	{
		return PreviewLabs.PlayerPrefs.GetBool(((int)key).ToString());
	}

	public bool GetBool(SaveKey key, bool defaultValue)
	{
		return PreviewLabs.PlayerPrefs.GetBool(((int)key).ToString(), defaultValue);
	}	
	
	public void SetFloat(SaveKey key, float value)
	{
		PreviewLabs.PlayerPrefs.SetFloat(((int)key).ToString(), value);
	}
	
    //Made this to support save data manager
    public void SetFloat(int key, float value)
    {
        PreviewLabs.PlayerPrefs.SetFloat(key.ToString(), value);
    }
    
	public void SetInt(SaveKey key, int value)
	{
		PreviewLabs.PlayerPrefs.SetInt(((int)key).ToString(), value);
	}
	
	public void SetLong(SaveKey key, long value)
	{
		PreviewLabs.PlayerPrefs.SetLong(((long)key).ToString(), value);
	}
	
	public void SetString(SaveKey key, string value)
	{
		PreviewLabs.PlayerPrefs.SetString(((int)key).ToString(), value);
	}
	
	public void SetBool(SaveKey key, bool value)
	{
		PreviewLabs.PlayerPrefs.SetBool(((int)key).ToString(), value);
	}

	/// <summary>
	/// Flushes PreviewLabs.PlayerPrefs so the values set through the helpers above are written out.
	/// Game over and the offline reward path call this after changing values.
	/// </summary>
	public void WriteSaveDataToMemCard()
	{
		PreviewLabs.PlayerPrefs.Flush();

	}
	
	/// <summary>
	/// The first loop reads keys 29 to 51 into slots 0 to 22. The second reads keys 127 to 135 (29
	/// + 75 + i) into slots 23 to 31. The calls after the loops fill the static title, description
	/// and icon tables through the same slot mapping.
	/// </summary>
	private void InitializeObjectives()
	{
		//Regular
		for(int i = 0; i < 23; ++i)
			objectivesEarned[i] = GetBool((SaveKey) (FirstObjectiveIndex + i));

		//PowerUp (23-31)
		for(int i = 23; i < MaxObjectiveCount; ++i)
			objectivesEarned[i] = GetBool((SaveKey) (FirstObjectiveIndex + GetObjectiveOffset(SaveKey.Consumables1) + i));


		InitializeObjective(SaveKey.SingleScore0,
			1,
			"ObjectivesPanel.SingleScore0.Title",
			"ObjectivesPanel.SingleScore0.Description");


		InitializeObjective(SaveKey.SingleScore1,
			1,
			"ObjectivesPanel.SingleScore1.Title",
			"ObjectivesPanel.SingleScore1.Description");


		InitializeObjective(SaveKey.SingleScore2,
			2,
			"ObjectivesPanel.SingleScore2.Title",
			"ObjectivesPanel.SingleScore2.Description");


		InitializeObjective(SaveKey.SingleScore3,
			2,
			"ObjectivesPanel.SingleScore3.Title",
			"ObjectivesPanel.SingleScore3.Description");


		InitializeObjective(SaveKey.SingleScore4,
			2,
			"ObjectivesPanel.SingleScore4.Title",
			"ObjectivesPanel.SingleScore4.Description");


		InitializeObjective(SaveKey.SingleScore5,
			3,
			"ObjectivesPanel.SingleScore5.Title",
			"ObjectivesPanel.SingleScore5.Description");

		InitializeObjective(SaveKey.SingleScore6,
			3,
			"ObjectivesPanel.SingleScore6.Title",
			"ObjectivesPanel.SingleScore6.Description");


		InitializeObjective(SaveKey.NoPowerUp0,
			2,
			"ObjectivesPanel.NoPowerUp0.Title",
			"ObjectivesPanel.NoPowerUp0.Description");


		InitializeObjective(SaveKey.NoPowerUp1,
			3,
			"ObjectivesPanel.NoPowerUp1.Title",
			"ObjectivesPanel.NoPowerUp1.Description");


		InitializeObjective(SaveKey.TotalScore0,
			1,
			"ObjectivesPanel.TotalScore0.Title",
			"ObjectivesPanel.TotalScore0.Description");


		InitializeObjective(SaveKey.TotalScore1,
			1,
			"ObjectivesPanel.TotalScore1.Title",
			"ObjectivesPanel.TotalScore1.Description");


		InitializeObjective(SaveKey.TotalCoins0,
			2,
			"ObjectivesPanel.TotalCoins0.Title",
			"ObjectivesPanel.TotalCoins0.Description");
		
		
		InitializeObjective(SaveKey.TotalCoins1,
			2,
			"ObjectivesPanel.TotalCoins1.Title",
			"ObjectivesPanel.TotalCoins1.Description");


		InitializeObjective(SaveKey.TotalCoins2,
			3,
			"ObjectivesPanel.TotalCoins2.Title",
			"ObjectivesPanel.TotalCoins2.Description");


		InitializeObjective(SaveKey.TotalCoins3,
			3,
			"ObjectivesPanel.TotalCoins3.Title",
			"ObjectivesPanel.TotalCoins3.Description");


		InitializeObjective(SaveKey.Upgrade0,
			2,
			"ObjectivesPanel.Upgrade0.Title",
			"ObjectivesPanel.Upgrade0.Description");


		InitializeObjective(SaveKey.Upgrade1,
			3,
			"ObjectivesPanel.Upgrade1.Title",
			"ObjectivesPanel.Upgrade1.Description");


		InitializeObjective(SaveKey.Jump,
			3,
			"ObjectivesPanel.Jump.Title",
			"ObjectivesPanel.Jump.Description");


		InitializeObjective(SaveKey.Slide,
			3,
			"ObjectivesPanel.Slide.Title",
			"ObjectivesPanel.Slide.Description");


		InitializeObjective(SaveKey.AllEnvironments,
			3,
			"ObjectivesPanel.AllEnvironments.Title",
			"ObjectivesPanel.AllEnvironments.Description");


		InitializeObjective(SaveKey.Resurrect,
			3,
			"ObjectivesPanel.Resurrect.Title",
			"ObjectivesPanel.Resurrect.Description");


		InitializeObjective(SaveKey.HeadStart,
			2,
			"ObjectivesPanel.HeadStart.Title",
			"ObjectivesPanel.HeadStart.Description");


		InitializeObjective(SaveKey.SuperHeadStart,
			3,
			"ObjectivesPanel.SuperHeadStart.Title",
			"ObjectivesPanel.SuperHeadStart.Description");


		InitializeObjective(SaveKey.Consumables1,
			3,
			"ObjectivesPanel.Consumables1.Title",
			"ObjectivesPanel.Consumables1.Description");



		InitializeObjective(SaveKey.Consumables2,
			3,
			"ObjectivesPanel.Consumables2.Title",
			"ObjectivesPanel.Consumables2.Description");

		InitializeObjective(SaveKey.SuperResurrect,
			3,
			"ObjectivesPanel.SuperResurrect.Title",
			"ObjectivesPanel.SuperResurrect.Description");

		InitializeObjective(SaveKey.DoubleJump1,
			2,
			"ObjectivesPanel.DoubleJump1.Title",
			"ObjectivesPanel.DoubleJump1.Description");

		InitializeObjective(SaveKey.DoubleJump2,
			3,
			"ObjectivesPanel.DoubleJump2.Title",
			"ObjectivesPanel.DoubleJump2.Description");

		InitializeObjective(SaveKey.GearBought1,
			2,
			"ObjectivesPanel.GearBought1.Title",
			"ObjectivesPanel.GearBought1.Description");

		InitializeObjective(SaveKey.GearBought2,
			3,
			"ObjectivesPanel.GearBought2.Title",
			"ObjectivesPanel.GearBought2.Description");
			    
	}
	
	/// <summary>
	/// Uses the same slot mapping as GetIsObjectiveEarned, so Consumables1 lands in slot 23.
	/// </summary>
	private void InitializeObjective(SaveKey saveKey, int iconIndex, string title, string description)
	{
		int index = (int)saveKey - FirstObjectiveIndex - GetObjectiveOffset(saveKey);
		objectiveTitles[index] = title;
		objectiveDescriptions[index] = description;
		objectiveIconIndices[index] = iconIndex;
	}
	
	/// <summary>
	/// If no component is cached, it tries to find one first. When none exists, the notification is
	/// dropped. Otherwise it is queued through PopupQueue, which calls ShowNotification on the
	/// component.
	/// </summary>
	public void DisplayInGameNotification(GameNotification _notification)
	{
		if(!_inGameNotification && !GetInGameNotification())
			return;
		
		PopupQueue.addToQueue(_inGameNotification, "ShowNotification", _notification);
	}
	
	private bool GetInGameNotification()
	{
		// Looks up by tag each time. When nothing is found, the previously cached component is
		// kept.
		GameObject inGameNotification = GameObject.FindGameObjectWithTag("InGameNotification");
		
		if(inGameNotification)
		{
			_inGameNotification = inGameNotification.GetComponent<InGameNotification>();
			return true;
		}
		
		return false;
	}
	
	private InGameNotification _inGameNotification;

    private bool isOuya()
    {
        return false;
   }

    /// <summary>
    /// Returns true only when BuildAndroid.MODEL equals one of these five model strings exactly.
    /// </summary>
    private bool isNook()
    {
        string model = BuildAndroid.MODEL;

        if(model == "BNRV200" || model == "BNTV250" || model == "BNTV250A" || model == "BNTV600" || model == "BNTV400")
            return true;

        return false;
    }
	
	public static bool NOOK = false;
	public static bool AMAZON = false;
	public static bool OUYA = false;
	public static bool ANDROID_FORTUMO_BILLING = false;
	public static bool IsPopupLongin = false;
	public static bool IsPrpoDraw = false;

    public static int DailyRewardsCheckCount = 0;
    public static int LevelSelectSeenMark = 0;
    public static int GameOverSeenMark = 0;
}
