/*
 * Gathers analytics figures for the app session, each run and each coin-store visit in a lazily
 * created singleton. It mostly works by snapshotting GameState values at a start hook and diffing
 * them at the matching end hook. Callers must pair OnSessionStart with OnSessionEnd (or the pause
 * and quit forwarders), OnRunStart with OnRunEnd, and OnCoinStoreEnter with OnCoinStoreLeave,
 * because the derived properties subtract fields that the start hooks set. Reporting methods
 * assemble their figures into label-keyed string dictionaries. UpdateGameFlow keeps a short trail
 * of recent flow pieces, which the store hooks capture.
 */
using UnityEngine;
using System.Collections.Generic;
public class SessionStats
{
	private static SessionStats instance;
	public static SessionStats Instance
	{
		get
		{
			// Created on first access; the constructor is private, so this property is the only
			// way to obtain an instance.
			if(instance == null)
			{
				instance = new SessionStats();
			}
			
			return instance;
		}
	}
	
	//Player stats
	public int PlayerLevel;
	
	//Run Stats
	private int StartingLevel;
	
	/// <summary>
	/// Read live from GameState, so until OnSessionStart sets StartingLevel, LevelsEarned equals
	/// the current level.
	/// </summary>
	private int EndingLevel
	{
		get
		{
			return GameState.Instance.CurrentLevel;
		}
	}
	private int LevelsEarned
	{
		get
		{
			return EndingLevel - StartingLevel;
		}
	}
	public int NumberOfRuns;
	public int LifeTimeNumberOfRuns;
	private float RunStartTime;
	private float RunEndTime;
	/// <summary>
	/// Uses Time.time from OnRunStart and OnRunEnd, so it is scaled game time that stops while
	/// timeScale is 0, unlike the real-time PlayTime; e.g. start 12.5 and end 92.5 give 80.
	/// </summary>
	public float RunTime
	{
		get
		{
			return RunEndTime - RunStartTime;
		}
	}
	private long ScoreEarned;
	private long DistanceRan;
	private long DistanceRanInSession;
	private int CoinsBeforeRun;
	private int CoinsAfterRun;
	/// <summary>
	/// Coin difference across one run, e.g. 120 at OnRunStart and 470 at OnRunEnd gives 350;
	/// spending during the run lowers it and can make it negative.
	/// </summary>
	private int CoinsEarnedOnRun
	{
		get
		{
			return CoinsAfterRun - CoinsBeforeRun;
		}
	}
	private int GrubsBeforeRun;
	private int GrubsAfterRun;
	private int GrubsEarnedOnRun
	{
		get
		{
			return GrubsAfterRun - GrubsBeforeRun;
		}
	}
	public bool UsedNormalParaglider;
	public bool UsedSuperParaglider;
	/// <summary>
	/// True if either paraglider flag is set; the flags are public and OnRunStart does not reset
	/// them.
	/// </summary>
	private bool UsedAParaglider
	{
		get
		{
			return (UsedNormalParaglider || UsedSuperParaglider) ? true : false;
		}
	}
	
	private int NumberOfSoAsBeforeRun;
	private int NumberOfSoAsAfterRun;
	/// <summary>
	/// Count read at OnRunStart minus count read at OnRunEnd. For example, 3 before and 1 after
	/// gives 2.
	/// </summary>
	public int NumberOfSoAsUsed
	{
		get
		{
			return (NumberOfSoAsBeforeRun - NumberOfSoAsAfterRun);
		}
	}
	
	/// <summary>
	/// Same snapshot pattern for every consumable: each count read at OnRunStart minus the count
	/// read at OnRunEnd, e.g. 5 hatchets both times gives 0, and a count that grows during the run
	/// gives a negative value.
	/// </summary>
	private int NumberOfHatchetsBeforeRun;
	private int NumberOfHatchetsAfterRun;
	public int NumberOfHatchetsUsed
	{
		get
		{
			return (NumberOfHatchetsBeforeRun - NumberOfHatchetsAfterRun);
		}
	}
	
	private int NumberOfHerculesBeforeRun;
	private int NumberOfHerculesAfterRun;
	public int NumberOfHerculesUsed
	{
		get
		{
			return (NumberOfHerculesBeforeRun - NumberOfHerculesAfterRun);
		}
	}
	
	/// <summary>
	/// Chopper counts are read from GameState.ResurrectCount at both ends of the run.
	/// </summary>
	private int NumberOfChoppersBeforeRun;
	private int NumberOfChoppersAfterRun;
	public int NumberOfChoppersUsed
	{
		get
		{
			return (NumberOfChoppersBeforeRun - NumberOfChoppersAfterRun);
		}
	}
	
	private int NumberOfSuperChoppersBeforeRun;
	private int NumberOfSuperChoppersAfterRun;
	public int NumberOfSuperChoppersUsed
	{
		get
		{
			return (NumberOfSuperChoppersBeforeRun - NumberOfSuperChoppersAfterRun);
		}
	}
	
	private int NumberOfConsumablesUsedThisSession;
	
	private string GearSlot1;
	private string GearSlot2;
	/// <summary>
	/// Both slots are stringified at OnRunStart; e.g. slots X and Y give "X, Y", and before any run
	/// the null slots concatenate as empty, giving ", ".
	/// </summary>
	private string GearCombo
	{
		get
		{
			return GearSlot1 + ", " + GearSlot2;
		}
	}
	
	//Session Stats
	private float SessionOpenTime;
	
	// Current amount of seconds this session has been played for
	public float PlayTime
	{
		get
		{
			// Real time since the last OnSessionStart, which a resume also calls, so after a pause
			// it counts only the current stretch.
			return Time.realtimeSinceStartup - SessionOpenTime;
		}
	}
	
	// After the session ends, add the playtime to the total playtime and update the local variable
	public float LifeTimePlayTime;
	
	// Current amount of coins earned during the session
	public long CoinsEarned
	{
		get
		{
			return GameState.Instance.CoinsEarned;
		}
	}
	public long GrubsEarned
	{
		get
		{
			return GameState.Instance.GrubsEarned;
		}
	}
	
	// Lifetime value of how many coins have been earned
	private long LifeTimeCoinsEarned
	{
		get
		{
			return GameState.Instance.TotalCoins;
		}
	}
	private int LifeTimeGrubsEarned
	{
		get
		{
			return GameState.Instance.TotalGrubs;
		}
	}
	
	// Current number of coins spent during the session
	public long CoinsSpent
	{
		get
		{
			return GameState.Instance.CoinsSpent;
		}
	}
	public long GrubsSpent
	{
		get
		{
			return GameState.Instance.GrubsSpent;
		}
	}
	
	// Lifetime value of how many coins have been spent
	private long LifeTimeCoinsSpent
	{
		get
		{
			// Spending is inferred as lifetime earnings minus the current balance, e.g. 10000
			// earned in total and 2500 held gives 7500.
			return GameState.Instance.TotalCoins - GameState.Instance.Coins;
		}
	}
	private int LifeTimeGrubsSpent
	{
		get
		{
			return GameState.Instance.TotalGrubs - GameState.Instance.GrubCount;
		}
	}
	
	//coin/grub store
	//***time in store
	private float CoinStoreEnterTime;
	private float TimeSpentInCoinStore;
	
	//***amount of IAPs made duing the current time in the store
	private int IAPsMadeBeforeStoreEnter;
	
	private int SherpaUsed;
	private int SupplyDropUsed;
	
	private string CurrencySlotReward;
	private string ItemSlotReward;
	
	//***List that contains the full game flow
	//***Game flow that lead to store
	private string MoreCoinsScreenFlow;
	private string LastFlowPiece
	{
		get
		{
			// GameFlowList must hold at least one entry; on an empty list the index is -1 and the
			// List indexer throws ArgumentOutOfRangeException, which also makes GameFlow throw.
			return GameFlowList[GameFlowList.Count - 1];
		}
	}
	private string GameFlow
	{
		get
		{
			// Joins the trail with arrows, e.g. ["Menu", "Run", "Results"] becomes "Menu -> Run ->
			// Results"; all but the last piece get a trailing arrow, then LastFlowPiece is
			// appended.
			string FinalFlow = string.Empty;
			for(int i = 0; i < GameFlowList.Count - 1; i++)
			{
				FinalFlow += GameFlowList[i] + " -> ";
			}
			
			FinalFlow += LastFlowPiece;
			
			return FinalFlow;
		}
	}
	private List<string> GameFlowList = new List<string>();
	
	//{misc
	public float AmountSpentOnCoins;
	public float AmountSpentOnGrubs;
	public float AmountSpentInStore
	{
		get
		{
			return AmountSpentOnCoins + AmountSpentOnGrubs;
		}
	}
	
	//***Individual event results
			// **IAP
			public bool PurchasedCoins;
			public bool PurchasedGrubs;
	
	
	private SessionStats(){}
	
	#region Session
	public void OnSessionStart()
	{
		// Real time is used so the session clock keeps running while timeScale is 0.
		SessionOpenTime = Time.realtimeSinceStartup;
		
		StartingLevel = GameState.Instance.CurrentLevel;
		
		SherpaUsed = GameState.Instance.TotalSherpasUsed;
		SupplyDropUsed = GameState.Instance.SupplyDropsBought;
	}
	
	public void OnSessionEnd()
	{
		//For Singular Play Time Analytics
		GameState.Instance.TotalPlayTime += PlayTime;
		// Read only after the current stretch has been added, so LifeTimePlayTime and
		// LogLifetimeStats include it; e.g. 3600 stored plus 300 played gives 3900.
		LifeTimePlayTime = GameState.Instance.TotalPlayTime;
		
		SherpaUsed -= GameState.Instance.TotalSherpasUsed;
		SupplyDropUsed -= GameState.Instance.SupplyDropsBought;
		
		Dictionary<string, string> CustomEventExample = new Dictionary<string, string>();
		// Dictionary.Add throws ArgumentException on a repeated key, so each label in a report
		// must be unique, including labels added by AddGenericStats and AddWealthStats.
		CustomEventExample.Add("Session Play Time: ", PlayTime.ToString());		
		CustomEventExample.Add("Total Play Time: ", LifeTimePlayTime.ToString());
		
		CustomEventExample.Add("Player Level", EndingLevel.ToString());
		
		CustomEventExample.Add("Runs This Session", NumberOfRuns.ToString());
		
		CustomEventExample.Add("Coins Earned", CoinsEarned.ToString());
		CustomEventExample.Add("Coins Spent", CoinsSpent.ToString());
		CustomEventExample.Add("Grubs Earned", GrubsEarned.ToString());
		CustomEventExample.Add("Grubs Spent", GrubsSpent.ToString());
		
		// Runs last, after TotalPlayTime and LifeTimePlayTime are updated.
		LogLifetimeStats();
	}
	
	/// <summary>
	/// SessionStats is not a MonoBehaviour, so Unity does not call this method or OnApplicationQuit
	/// itself; a component must forward them. Pausing closes the session and resuming opens a new
	/// one, which resets the session clock and StartingLevel.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			OnSessionEnd();
		}
		else
		{
			OnSessionStart();
		}
	}
	
	public void OnApplicationQuit()
	{
		OnSessionEnd();
	}
	#endregion
	
	#region Run/Game
	public void OnRunStart()
	{
		RunStartTime = Time.time;
		
		NumberOfRuns++;
		
		// NumberOfRuns counts this session only, while the GameState total persists and is copied
		// into LifeTimeNumberOfRuns.
		GameState.Instance.TotalNumberOfRuns++;
		LifeTimeNumberOfRuns = GameState.Instance.TotalNumberOfRuns;
		
		CoinsBeforeRun = GameState.Instance.CurrentCoins;
		GrubsBeforeRun = GameState.Instance.GrubCount;
		
		GearSlot1 = GameState.Instance.GetGearAtIndex(0).ToString();
		GearSlot2 = GameState.Instance.GetGearAtIndex(1).ToString();
		
		NumberOfHerculesBeforeRun = GameState.Instance.HerculesCount;
		NumberOfHatchetsBeforeRun = GameState.Instance.HatchetCount;
		NumberOfSoAsBeforeRun = GameState.Instance.SpiritOfAdventureCount;
		NumberOfSuperChoppersBeforeRun = GameState.Instance.SuperChopperCount;
		NumberOfChoppersBeforeRun = GameState.Instance.ResurrectCount;
		
	}	
	
	public void OnRunEnd()
	{
		// All after-values are read together here; reading them later would also count anything
		// earned or used after the run ended.
		RunEndTime = Time.time;
		
		CoinsAfterRun = GameState.Instance.CurrentCoins;
		GrubsAfterRun = GameState.Instance.GrubCount;
		
		DistanceRan = GameState.Instance.CurrentDistance;
		ScoreEarned = GameState.Instance.CurrentScore;
		
		NumberOfHerculesAfterRun = GameState.Instance.HerculesCount;
		NumberOfHatchetsAfterRun = GameState.Instance.HatchetCount;
		NumberOfSoAsAfterRun = GameState.Instance.SpiritOfAdventureCount;
		NumberOfSuperChoppersAfterRun = GameState.Instance.SuperChopperCount;
		NumberOfChoppersAfterRun = GameState.Instance.ResurrectCount;
		
		// Adds this run's consumable total to the session sum, with each paraglider flag counting
		// as one; e.g. 1 hatchet, 2 choppers and the normal paraglider add 4.
		NumberOfConsumablesUsedThisSession += NumberOfHerculesUsed + NumberOfSoAsUsed + NumberOfHatchetsUsed + NumberOfChoppersUsed + NumberOfSuperChoppersUsed + (UsedNormalParaglider ? 1 : 0) + (UsedSuperParaglider ? 1 : 0);
		
		Dictionary<string, string> CustomEventExample = new Dictionary<string, string>();
		CustomEventExample.Add("Player Level", GameState.Instance.CurrentLevel.ToString());
		CustomEventExample.Add("Run Time", RunTime.ToString());
		// The location is whatever GameWorld is displaying when OnRunEnd is called, written as
		// environment and stage joined by a space.
		CustomEventExample.Add("Died In", GameWorld.Instance.EnvironmentBeingDisplayed.ToString() + " " + GameWorld.Instance.StageBeingDisplayed.ToString());
		CustomEventExample.Add("Score", ScoreEarned.ToString());
		CustomEventExample.Add("Distance", DistanceRan.ToString());
		CustomEventExample.Add("Coins Earned", CoinsEarnedOnRun.ToString());
		CustomEventExample.Add("Slot 1 Gear", GearSlot1);
		CustomEventExample.Add("Slot 2 Gear", GearSlot2);
		
		Dictionary<string, string> PlayerLevelMarker = new Dictionary<string, string>();
		PlayerLevelMarker.Add("Player Level", GameState.Instance.CurrentLevel.ToString());
		PlayerLevelMarker.Add("Score", ScoreEarned.ToString());
		PlayerLevelMarker.Add("Distance", DistanceRan.ToString());
		PlayerLevelMarker.Add("Used Paraglider", UsedNormalParaglider ? "Yes" : "No");
		PlayerLevelMarker.Add("Used Super Paraglider", UsedSuperParaglider ? "Yes" : "No");
		PlayerLevelMarker.Add("Spirit of Adventure Used", NumberOfSoAsUsed.ToString());
		PlayerLevelMarker.Add("Hercules Used", NumberOfHerculesUsed.ToString());
		PlayerLevelMarker.Add("Hatchets Used", NumberOfHatchetsUsed.ToString());
		PlayerLevelMarker.Add("Choppers Used", NumberOfChoppersUsed.ToString());
		PlayerLevelMarker.Add("Super Choppers Used", NumberOfSuperChoppersUsed.ToString());
	}
	#endregion
	
	#region Store Open
	public void OnCoinStoreEnter()
	{
		// Entry time and IAP total are the baselines that OnCoinStoreLeave and OnCoinStorePurchase
		// measure against.
		CoinStoreEnterTime = Time.realtimeSinceStartup;
		IAPsMadeBeforeStoreEnter = GameState.Instance.TotalIAPs;
		// The flow is copied as a string, so later UpdateGameFlow calls don't change the recorded
		// path to the store.
		MoreCoinsScreenFlow = GameFlow;
	}
	
	public void OnCoinStoreLeave()
	{
		TimeSpentInCoinStore = Time.realtimeSinceStartup - CoinStoreEnterTime;
		
		Dictionary<string, string> CustomEventExample = new Dictionary<string, string>();
		CustomEventExample.Add("Path to Store", MoreCoinsScreenFlow);
		CustomEventExample.Add("Time in Store", TimeSpentInCoinStore.ToString());
		CustomEventExample.Add("Player Level", GameState.Instance.CurrentLevel.ToString());
		// Purchases during this visit, e.g. 7 IAPs at entry and 9 now gives 2.
		CustomEventExample.Add("Purchases Made", (GameState.Instance.TotalIAPs - IAPsMadeBeforeStoreEnter).ToString());
		CustomEventExample.Add("Total Purchases", GameState.Instance.TotalIAPs.ToString());
		
		AddWealthStats(CustomEventExample);
	}
	#endregion
	
	#region Purchase
	public void OnCoinStorePurchase(string purchaseID)
	{
		Dictionary<string, string> CustomEventExample = new Dictionary<string, string>();
		CustomEventExample.Add("Product Bought", purchaseID);
		CustomEventExample.Add("Total IAPs", GameState.Instance.TotalIAPs.ToString());
		// Relies on CoinStoreEnterTime from OnCoinStoreEnter; if no visit has started it is still
		// 0, and this equals the time since startup.
		CustomEventExample.Add("Time in Store Before Purchase", (Time.realtimeSinceStartup - CoinStoreEnterTime).ToString());
		CustomEventExample.Add("Time since Session Start", (Time.realtimeSinceStartup - SessionOpenTime).ToString());
		CustomEventExample.Add("Player Level", GameState.Instance.CurrentLevel.ToString());
		CustomEventExample.Add("Runs Before Purchase", NumberOfRuns.ToString());
		CustomEventExample.Add("Total Number of Runs Before Purchase", GameState.Instance.TotalNumberOfRuns.ToString());
		
		AddWealthStats(CustomEventExample);
		
		CustomEventExample.Add("Path to Screen", MoreCoinsScreenFlow);
	}
	#endregion
	
	#region Analytics
	public void OnSherpaUsed()
	{
		Dictionary<string, string> CustomEventExample = new Dictionary<string, string>();
		
		AddGenericStats(CustomEventExample);
		
		AddWealthStats(CustomEventExample);
	}
	
	public void OnTweetDone()
	{
		Dictionary<string, string> CustomEventExample = new Dictionary<string, string>();
		CustomEventExample.Add("Session Play Time: ", PlayTime.ToString());	
						
		CustomEventExample.Add("Total Play Time: ", LifeTimePlayTime.ToString());
		
		CustomEventExample.Add("Player Level", EndingLevel.ToString());
		
		CustomEventExample.Add("Runs This Session", NumberOfRuns.ToString());
	}
		
	/// <summary>
	/// Collects the two slot rewards in either order and reports once both are present. A second
	/// value for the same slot overwrites the first if it arrives before the other slot's value,
	/// and other item types are ignored.
	/// </summary>
	public void GotSupplyDropReward(SupplyDropSlotItem.ItemType SlotType, string SlotReward)
	{
		if(SlotType == SupplyDropSlotItem.ItemType.Currency)
		{
			CurrencySlotReward = SlotReward;
		}
		else if(SlotType == SupplyDropSlotItem.ItemType.StoreItem)
		{
			ItemSlotReward = SlotReward;
		}
		
		if(CurrencySlotReward != null && ItemSlotReward != null)
		{
			OnSupplyDropBought();
			// Cleared only after OnSupplyDropBought has read both fields, so the next drop starts
			// from empty slots.
			CurrencySlotReward = null;
			ItemSlotReward = null;
		}
	}
	
	private void OnSupplyDropBought()
	{
		Dictionary<string, string> CustomEventExample = new Dictionary<string, string>();		
		CustomEventExample.Add("Currency Reward: ", CurrencySlotReward);
		CustomEventExample.Add("Item Reward: ", ItemSlotReward);
		
		AddGenericStats(CustomEventExample);
		AddWealthStats(CustomEventExample);
	}
	#endregion
	
	private void AddGenericStats(Dictionary<string, string> _dictionary)
	{
		_dictionary.Add("Current Session Play Time: ", PlayTime.ToString());		
		// TotalPlayTime gains the current stretch only at OnSessionEnd, so it is added here to
		// give an up-to-date figure.
		_dictionary.Add("Total Play Time: ", (GameState.Instance.TotalPlayTime + PlayTime).ToString());
		
		_dictionary.Add("Player Level", EndingLevel.ToString());
		_dictionary.Add("Total Sherpa Uses", GameState.Instance.TotalSherpasUsed.ToString());
		_dictionary.Add("Total Supply Drops Bought", GameState.Instance.SupplyDropsBought.ToString());
		_dictionary.Add("Total Runs", LifeTimeNumberOfRuns.ToString());
	}
	
	private void AddWealthStats(Dictionary<string, string> _dictionary)
	{
		_dictionary.Add("Total Coins Spent", LifeTimeCoinsSpent.ToString());
		_dictionary.Add("Total Grubs Spent", LifeTimeGrubsSpent.ToString());
	}
	
	#region Metrics Logging
	/// <summary>
	/// Run and grub figures keep one- and two-digit values exact, while the three coin figures are
	/// always rounded to their leading digit.
	/// </summary>
	public void LogLifetimeStats()
	{
		Dictionary<string, string> CustomEventExample = new Dictionary<string, string>();
		
		CustomEventExample.Add("Lifetime Sherpa Uses", GameState.Instance.TotalSherpasUsed.ToString());
		CustomEventExample.Add("Lifetime Runs", estimateRange(LifeTimeNumberOfRuns, true));
		
		CustomEventExample.Add("Lifetime Coins", estimateRange(LifeTimeCoinsEarned, false));
		CustomEventExample.Add("Lifetime Coins Spent", estimateRange(LifeTimeCoinsSpent, false));
		CustomEventExample.Add("Current Coins", estimateRange(GameState.Instance.Coins, false));
		
		CustomEventExample.Add("Lifetime Grubs", estimateRange(LifeTimeGrubsEarned, true));
		CustomEventExample.Add("Lifetime Grubs Spent", estimateRange(LifeTimeGrubsSpent, true));
		CustomEventExample.Add("Current Grubs", estimateRange(GameState.Instance.GrubCount, true));
		
		CustomEventExample.Add("Lifetime Play Time in Minutes: ", estimateTime(LifeTimePlayTime));
	}
	
	#region Game Flow for Store Opens
	public void ResetGameFlow()
	{
		GameFlowList.Clear();
	}
	
	public void UpdateGameFlow(string _FlowPiece)
	{
		GameFlowList.Add(_FlowPiece);
		
		// Keeps at most the five newest pieces; adding a sixth drops the oldest.
		if(GameFlowList.Count > 5)
		{
			GameFlowList.RemoveAt(0);
		}	
	}
	#endregion
	
	#region Logging Stuff
	private void TraceStringDictionary(Dictionary<string, string> _dictionary)
	{
	}
	
	/// <summary>
	/// Buckets seconds into labels: under 16, under 31 and under 61 get fixed ranges, over 29700
	/// gets an open range, and the rest get whole-minute bands; e.g. 60.5 gives "31s to 1m" and 125
	/// gives "2m to 3m".
	/// </summary>
	public string estimateTime(float _seconds)
	{
		if(_seconds < 16)
		{
			return "0s-15s";
		}
		else if(_seconds < 31)
		{
			return "16s-30s";
		}
		else if(_seconds < 61)
		{
			return "31s to 1m";
		}
		else if(_seconds > 495.0f*60.0f)	//8.25 hours or 29700 seconds
		{
			return "495m to ?";
		}
		
		float _minutes = Mathf.Floor(_seconds/60);
		return ((int)_minutes) + "m to " + (((int)_minutes) + 1) + "m";
	}
	
	/// <summary>
	/// Keeps only the leading digit and zeroes the rest, e.g. 4732 gives 4000 and 57 gives 50; with
	/// keepSmallValuesPrecise, one- and two-digit values come back unchanged, so 57 stays 57.
	/// </summary>
	public string estimateRange(long _value, bool keepSmallValuesPrecise = false)
	{		
		//Find the order of magnitude of this number
		int numDigits = _value.ToString().Length-1;		//1 == tens, 2 == hundreds, 3 ==  (rinse) = (repeat)
		
		// If we've been told to keep small values precise
		// and this is a small number, we're done here
		if (keepSmallValuesPrecise && numDigits <= 1)
			return _value.ToString();
		
		int roundFactor = (int)Mathf.Pow(10, numDigits);		
		// _value / roundFactor is integer division on a long, so the fraction is already dropped
		// before the float cast and Floor.
		return (((int)Mathf.Floor( (float)(_value / roundFactor))) * roundFactor).ToString();
	}
	#endregion
	#endregion
}
