/*
 * Shows the end-of-run summary and adds the run to the shared GameState. Start caches GameState
 * and subscribes OnGameOver to the GameOver event, which plays the panel music. OnEnable then
 * updates the high and total scores, fills the text fields, folds the run distance into level
 * progress and starts the meter. The meter is a chain of iTween value tweens along a hill path:
 * BeginMeterMove drives OnMeterMoveUpdate, and OnMeterMoveComplete restarts the tween once for
 * each level gained. Because gameState is set in Start, an OnEnable that runs before Start only
 * builds the path points and returns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameOverPanel : MonoBehaviour
{
	public SpriteText CurrentScoreText;
	public SpriteText CurrentDistanceText;
	public SpriteText NextLevelDistanceText;
	public SpriteText LevelText;
	public SpriteText CurrentCoinsText;
	public SpriteText TotalCoinsText;
	public GameObject GryllsGameObject;
	public GameObject LevelMeterMask;
	public GameObject GreenHillGameObject;
	public iTweenPath HillPath;
	public AudioSource PanelSource;
	public AudioSource GameSource;
	public MusicManager MusicMgr;
	public ParticleSystem MeterParticles;
	public AudioMenuMusicLoop MenuMusicLoop;
	
	/// <summary>
	/// Shared by every instance and filled once, on the first enable, from the iTween path in world
	/// space. LocalPathPoints holds the same points in the hill's local space.
	/// </summary>
	public static Vector3[] PathPoints;
	public static Vector3[] LocalPathPoints;
	
	GameState gameState;
	/// <summary>
	/// levelCounter is the number of meter passes still owed, one for each level gained in this
	/// run. startingLevel is the level shown while those passes play.
	/// </summary>
	int levelCounter;
	int startingLevel;
	/// <summary>
	/// Meter positions as fractions of the current level's goal, from 0 to 1. fromT is where a pass
	/// starts, toT is where it stops, and finalT is where the last pass stops.
	/// </summary>
	float fromT;
	float toT;
	float finalT;
	private long currentGoalDistance;
	
	//audio clips
	public AudioClip SfxLevelUp;
	public AudioClip SfxMeterIncrement;
	public AudioClip[] VoRecapGood;
	public AudioClip[] VoRecapBad;
	public AudioSource VoRecapSource;
	
	public bool bSndGoodJob;
	
	public GameObject TwitterButton;
	
	private void OnEnable ()
	{
		if (PathPoints == null)
		{
			HillPath.Awake ();
			PathPoints = iTweenPath.GetPath (HillPath.pathName);
			LocalPathPoints = new Vector3[PathPoints.Length];
			Matrix4x4 toLocal = GreenHillGameObject.transform.worldToLocalMatrix;
			for (int i = 0; i < LocalPathPoints.Length; i++)
			{
				LocalPathPoints[i] = toLocal.MultiplyPoint3x4 (PathPoints[i]);
			}
		}
		
		if (gameState == null)
		{
			return;
		}
		
		bSndGoodJob = false;
		// The AudioSource is added the first time the panel is enabled.
		if (VoRecapSource == null)
			VoRecapSource = gameObject.AddComponent<AudioSource>();
		
		long currentScore = gameState.CurrentScore;
		if (currentScore > gameState.HighestScore)
		{
			gameState.HighestScore = currentScore;
			bSndGoodJob = true;
		}
		
		// TotalScore adds up across runs. Passing 100,000,000 earns TotalScore0, and passing
		// 500,000,000 also earns TotalScore1.
		gameState.TotalScore += currentScore;
		
		if (gameState.TotalScore > 100000000L) // 1亿
		{
			GameState.Instance.SetIsObjectiveEarned (GameState.SaveKey.TotalScore0, true);
			
			if (gameState.TotalScore > 500000000L) // 5亿
			{
				GameState.Instance.SetIsObjectiveEarned (GameState.SaveKey.TotalScore1, true);
			}
			else
			{
				float per = gameState.TotalScore / 500000000f;
				
				if (per > 1.0f)
				{
					per = 1.0f;
				}
			}
		}
		else
		{
			float per = gameState.TotalScore / 100000000f; // 1亿
			
			if (per > 1.0f)
			{
				per = 1.0f;
			}
		}
		
		CurrentScoreText.Text = currentScore.ToString("n0");
		CurrentDistanceText.Text = gameState.CurrentDistance.ToString("n0") + " m";
		string _level = gameState.CurrentLevel.ToString();
		if (gameState.CurrentLevel == GameState.MaxLevel)
		{
			_level += " MAX";
		}
		LevelText.Text = _level;
		
		CurrentCoinsText.Text = gameState.CurrentCoins.ToString("n0");
		
		TotalCoinsText.Text = gameState.Coins.ToString("n0");
		
		LevelMeterMask.SetActiveRecursively (true);
		int maskLayer = LayerMask.NameToLayer ("Mask");
		LevelMeterMask.layer = maskLayer;
		GreenHillGameObject.layer = maskLayer;
		
		// The goal for level L is L³ + 500·L, so level 2 needs 8 + 1000 = 1008 m. The field keeps
		// the starting level's goal for the first meter pass, while the local variable follows the
		// loop.
		long currentGoalDistance = gameState.CurrentLevel * gameState.CurrentLevel * gameState.CurrentLevel + 500 * gameState.CurrentLevel;
		this.currentGoalDistance = currentGoalDistance;
		fromT = (float) gameState.DistanceInCurrentLevel / (float) currentGoalDistance;
		NextLevelDistanceText.Text = (currentGoalDistance - gameState.DistanceInCurrentLevel).ToString () + " m";
		
		gameState.DistanceInCurrentLevel += gameState.CurrentDistance;
		startingLevel = gameState.CurrentLevel;
		levelCounter = 0;
		// Carries surplus distance up through the levels until it falls short of the next goal or
		// the level reaches MaxLevel. For example, at level 1 the goal is 501; holding 400 m plus
		// a 700 m run gives 1100, which leaves level 2 with 599 of 1008. That sets levelCounter to
		// 1 and finalT to about 0.59.
		while (gameState.DistanceInCurrentLevel >= currentGoalDistance && gameState.CurrentLevel < GameState.MaxLevel)
		{
			gameState.DistanceInCurrentLevel -= currentGoalDistance;
			gameState.CurrentLevel = gameState.CurrentLevel + 1;
			levelCounter++;
			currentGoalDistance = gameState.CurrentLevel * gameState.CurrentLevel * gameState.CurrentLevel + 500 * gameState.CurrentLevel;
		}
		
		finalT = (float) gameState.DistanceInCurrentLevel / (float) currentGoalDistance;
		
		// After a level-up, the first pass fills the meter to the end; otherwise it stops at
		// finalT.
		if (levelCounter > 0)
		{
			toT = 1.0f;
		}
		else
		{
			toT = finalT;
		}
		
		VoRecap ();
		
		// At MaxLevel the marker is placed at a fixed spot and no tween runs.
		if (gameState.CurrentLevel == GameState.MaxLevel)
		{
			GryllsGameObject.transform.localPosition = new Vector3 (-1.745866f, -1.90726f, -0.5f);
			NextLevelDistanceText.Text = "";
			LevelText.Text = "75 " + Localization.instance.Get ("Generic.Max");
		}
		else
		{
			BeginMeterMove ();
		}
		
		// Runs as a coroutine so the analytics calls happen one frame later.
		StartCoroutine (SetUserLevelApp ());
		
		SessionStats.Instance.UpdateGameFlow (this.name);
		SessionStats.Instance.OnRunEnd ();
		GameState.Instance.WriteSaveDataToMemCard ();
		
		System.GC.Collect ();
		
		if (PaySdk.Instance.GetPlatform == Platform.Telecom)
		{
			TwitterButton.transform.localPosition = new Vector3 (100, 100, 100);
		}
	}
	
	private IEnumerator SetUserLevelApp ()
	{
		yield return null;
		
		UmengGameAnalytics.Instance.SetUserLevelApp (gameState.CurrentLevel);
		UmengGameAnalytics.Instance.BonusApp (gameState.CurrentCoins);
	}
	
	private void Start ()
	{
		gameState = GameState.Instance;
		
		GameState.GameOver += OnGameOver;
	}
	
	public void OnGameOver ()
	{
		GameState.Instance.TotalGames++;
		
		// Fetches the AudioSource and MusicManager again on each game over, then stops the game
		// music before the panel source plays.
		PanelSource = gameObject.GetComponent <AudioSource> ();
		MusicMgr = GameObject.FindGameObjectWithTag ("AudioListener").GetComponent <MusicManager> ();
		MusicMgr.Stop ();
		PanelSource.playOnAwake = false;
		PanelSource.volume = 2f * 0.2f * gameState.MusicVolume; // 0.4f
		PanelSource.Play ();
		
		// GameOverSeenMark is set to 2 after the check, so the gift bag is skipped only on the
		// first game over while GameOverSeenMark is still 1 or less.
		if (GameState.GameOverSeenMark > 1 && PaySdk.Instance.GetPlatform == Platform.Link)
		{
			GameState.PopupGreenGiftBag (-21f);
		}
		GameState.GameOverSeenMark = 2;
	}

	void BeginMeterMove ()
	{
        // Because the tween ignores timescale, the meter keeps moving while time is scaled. iTween
        // calls the named update and complete methods on this object, and it is speed rather than
        // a set time that fixes how long a pass lasts.
        iTween.ValueTo (gameObject, iTween.Hash ("from", fromT, "to", toT, "speed", 0.5f, "ignoretimescale", true, "easetype", iTween.EaseType.linear, "onupdate", "OnMeterMoveUpdate", "oncomplete", "OnMeterMoveComplete"));
	}

	void OnMeterMoveUpdate (float t)
	{
		// t is the meter fraction, so the marker sits at that fraction of the way along the
		// world-space hill path.
		GryllsGameObject.transform.position = iTween.PointOnPath (PathPoints, t);
		
		AspectRatioScaler aspectRatioScaler = (AspectRatioScaler) GryllsGameObject.GetComponent (typeof (AspectRatioScaler));
		if (aspectRatioScaler)
		{
			aspectRatioScaler.ApplyModifications ();
		}

		// Shows the remaining distance as goal × (1 − t); for example, 1008 × 0.75 = 756 m at t =
		// 0.25.
		NextLevelDistanceText.Text = ((int) (currentGoalDistance - t * currentGoalDistance)).ToString () + " m";
        
        AudioMgr.Instance.PlayAtVolume (SfxMeterIncrement, 0.2f);
	}

	void OnMeterMoveComplete ()
	{
		// Each finished pass while levels are still owed raises the shown level and restarts the
		// meter from 0. With levelCounter at 2, the passes run fromT→1, then 0→1, then 0→finalT.
		if (levelCounter > 0)
		{
			levelCounter--;
			fromT = 0.0f;
			AudioMgr.Instance.PlayAtVolume (SfxLevelUp, 1.0f);
			if (levelCounter == 0)
			{
				toT = finalT;
			}
			else
			{
				toT = 1.0f;
			}
			startingLevel++;
			
			string _level = startingLevel.ToString ();
			LevelText.Text = _level;
			currentGoalDistance = startingLevel * startingLevel * startingLevel + 500 * startingLevel;
			BeginMeterMove ();
		}
		else
		{
			// By this point startingLevel equals the saved level, so the goal matches
			// DistanceInCurrentLevel and the text shows the exact remainder.
			NextLevelDistanceText.Text = (currentGoalDistance - gameState.DistanceInCurrentLevel).ToString () + " m";
		}
	}
	
	void VoRecap ()
	{
		VoRecapSource.playOnAwake = false;
		
		// A new high score plays a good clip half of the time and never plays a bad one.
		if (this.bSndGoodJob)
		{
			float sndProb = UnityEngine.Random.Range (0.0f, 1.0f);
			if (sndProb >= 0.5f)
			{
				VoRecapSource.clip = VoRecapGood [UnityEngine.Random.Range (0, VoRecapGood.Length)];
				VoRecapSource.Play ();
			}
			
			return;
		}
		
		// Progress under a tenth of a level always plays a bad clip. Only finalT and fromT are
		// compared, so in the earlier trace (fromT 400/501 ≈ 0.80, finalT ≈ 0.59) the run lands
		// here even though it gained a level.
		if (finalT - fromT < 0.1f)
		{
			VoRecapSource.clip = VoRecapBad [UnityEngine.Random.Range (0, VoRecapBad.Length)];
			VoRecapSource.Play ();
		}
		else
		{
			float sndProb = UnityEngine.Random.Range (0.0f, 1.0f);
			if (sndProb >= 0.5f)
			{
				VoRecapSource.clip = VoRecapGood [UnityEngine.Random.Range (0, VoRecapGood.Length)];
				VoRecapSource.Play ();
			}
		}
	}
	
	/// <summary>
	/// Each button handler brings in its own panel and restarts the menu music loop.
	/// </summary>
	void OnBackPressed ()
	{
		MenuMusicLoop.PlayMenuMusic ();
		UIPanelManager.instance.BringIn ("LevelSelectPanel");
	}
	
	void OnFreeCoinsPressed ()
	{
		UIPanelManager.instance.BringIn ("MoreCoinsPanel");
		MenuMusicLoop.PlayMenuMusic ();
	}
	
	void OnStorePressed ()
	{
		UIPanelManager.instance.BringIn ("StorePanel");
		MenuMusicLoop.PlayMenuMusic ();
	}
}
