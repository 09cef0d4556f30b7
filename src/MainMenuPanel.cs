/*
 * Runs the title screen. It freezes Time.timeScale on Awake, starts menu music and plays an intro
 * in which the backgrounds, then the logo and two characters, slide back from offset positions.
 * The intro uses iTween with ignoretimescale so it plays while the game is frozen; positions
 * captured in Start are the targets, and ResetItems pushes items away from them. Start also fills
 * the music source array, applies volumes, advances the rate-prompt launch counter and checks for
 * a notification. Awake starts an out-of-date check every tenth launch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainMenuPanel : MonoBehaviour 
{
	
	public GameObject LogoGameObject;
	public GameObject GryllsGameObject;
	public GameObject BearGameObject;
	public GameObject TopBG;
	public GameObject BottomBG;
	
	public AudioSource[] MusicSources;
	public AudioSource[] MusPlyrSources;
	
	private Vector3 LogoStartPosition;
	private Vector3 GryllsStartPosition;
	private Vector3 BearStartPosition;
	private Vector3 TopBGStartPosition;
	private Vector3 BottomBGStartPosition;
	
	private MusicManager MusicMgr;
	private AudioSource MenuSource;
	
	private	bool hasStartBeenCalled = false;
	
	void Awake()
	{
		// Stays frozen until a play button restores it to 1, which is why every menu tween sets
		// ignoretimescale.
		Time.timeScale=0;
		MusicMgr = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<MusicManager>();
		MenuSource = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<AudioSource>();
		
		MenuSource.playOnAwake = false;
		MenuSource.ignoreListenerVolume = true;
		
		MenuSource.volume = 0.5f * GameState.Instance.MusicVolume;
		MenuSource.Play();
		
		//every 10 launches, check to see if the app is out of date
		if (GameState.Instance.AppStarts % 10 == 0 && 
			GameState.Instance.AppStarts != 0)
		{
			// Runs for AppStarts 10, 20, 30 and so on; 0 is excluded even though 0 % 10 is 0.
			StartCoroutine("IsAppOutDated");
		}
	}

	void OnEnable()
	{
		if (hasStartBeenCalled)
		{
			// Stops all iTween tweens before replaying the intro from the reset positions.
			// hasStartBeenCalled keeps this from running before Start has captured those
			// positions.
			iTween.Stop();
			
			ResetItems();
			
			OnIntroDelayComplete();	
		}
		
		SessionStats.Instance.ResetGameFlow();
		SessionStats.Instance.UpdateGameFlow(this.name);
	}
	
	void OnDisable()
	{
	}
	
	// Use this for initialization
	void Start () 
	{
		Camera.main.gameObject.SetActiveRecursively(false);
		
		// Scaling is applied before positions are captured, so the intro returns items to their
		// adjusted positions.
		ApplyAspectRatioModifications(BearGameObject);
		ApplyAspectRatioModifications(LogoGameObject);
		ApplyAspectRatioModifications(GryllsGameObject);
		
		LogoStartPosition = LogoGameObject.transform.localPosition;
		GryllsStartPosition = GryllsGameObject.transform.localPosition;
		BearStartPosition = BearGameObject.transform.localPosition;
		
		// The backgrounds use world space and the other three items use local space, matching
		// ResetItems and the islocal flags of their tweens.
		TopBGStartPosition = TopBG.transform.position;
		BottomBGStartPosition = BottomBG.transform.position;
		
		ResetItems();
		
		// A 0.15 s tween from 0 to 1 that serves only as a delay: OnIntroUpdate does nothing, and
		// completion starts the background slide.
		iTween.ValueTo(gameObject, 
					   iTween.Hash(
						   "from", 0f, 
						   "to", 1f, 
						   "time", 0.15f, 
						   "ignoretimescale", true,
						   "onupdate", "OnIntroUpdate",
						   "oncomplete", "OnIntroDelayComplete",
						   "easetype", iTween.EaseType.linear));
		
		MusPlyrSources = GameObject.Find("Music Player").GetComponents<AudioSource>();
		for (int i=0; i<MusPlyrSources.Length; i++)
		{
			// The first two slots of MusicSources are kept, so the array needs at least two more
			// entries than the Music Player has sources. With 3 player sources, slots 2 to 4 are
			// overwritten.
			MusicSources[i+2]=MusPlyrSources[i];
		}
				
		for (int i=0; i<MusicSources.Length; i++)
		{
			MusicSources[i].ignoreListenerVolume = true;
			MusicSources[i].volume = GameState.Instance.MusicVolume;
		}
		MusicMgr.volume = GameState.Instance.MusicVolume;
		
		AudioListener.volume = GameState.Instance.SoundVolume;
		
		// A target of 0 or less turns the rate counter off. Otherwise launches are counted up to
		// the target, then the target becomes 3 and the count restarts: at target 3 and count 2,
		// this launch makes 3, which resets to 0. Save data is written only in this branch.
		if (GameState.Instance.TargetLaunchCountForRate > 0)
		{
			GameState.Instance.LaunchCount++;
			
			if (GameState.Instance.LaunchCount >= GameState.Instance.TargetLaunchCountForRate)
			{
				GameState.Instance.TargetLaunchCountForRate = 3;
				GameState.Instance.LaunchCount = 0;
			}
			
			GameState.Instance.WriteSaveDataToMemCard();
		}
		
		hasStartBeenCalled = true;
		
		GameState.Instance.CheckForNotification();
	}
	
	void ResetItems()
	{		
		Vector3 		startPos = TopBGStartPosition;
		// Offsets move items away from their start positions: backgrounds 7 up and down, logo 7
		// up, Grylls 19 to the side and the bear 29 down.
		startPos.y += 7f;
		TopBG.transform.position = startPos;
		
		startPos = BottomBGStartPosition;
		startPos.y -= 7f;
		BottomBG.transform.position = startPos;
		
		startPos = LogoStartPosition;
		startPos.y += 7f;
		LogoGameObject.transform.localPosition = startPos;
		
		startPos = GryllsStartPosition;
		startPos.x += 19f;
		GryllsGameObject.transform.localPosition = startPos;
		
		startPos = BearStartPosition;
		startPos.y -= 29f;
		BearGameObject.transform.localPosition = startPos;
	}
	
	void OnIntroUpdate(float t)
	{
		//tweens play when time scale is 0
	}
	
	
	void ApplyAspectRatioModifications(GameObject _object)
	{
		AspectRatioScaler[] components = 
			_object.GetComponents<AspectRatioScaler>();
		
		foreach (AspectRatioScaler scaler in components)
		{
			scaler.ApplyModifications();
		}
	}
	
	void OnIntroDelayComplete()
	{
		// Only TopBG's tween chains to MoveCharacters, so the characters start once the top
		// background lands, 0.25 s after the delay.
		iTween.MoveTo(TopBG,
			iTween.Hash(
				"position", TopBGStartPosition, 
				"time", 0.25f, 
				"ignoretimescale", true, 
				"easetype", iTween.EaseType.easeOutCubic,
				"oncompletetarget", this.gameObject,
				"oncomplete", "MoveCharacters"));
		
		iTween.MoveTo(BottomBG,
			iTween.Hash(
				"position", BottomBGStartPosition, 
				"time", 0.25f, 
				"ignoretimescale", true,
				"easetype", iTween.EaseType.easeOutCubic));
	}
	
	void MoveCharacters()
	{
		iTween.MoveTo(BearGameObject,
			iTween.Hash("position", BearStartPosition, 
			"time", 0.25f, "ignoretimescale", true, 
			"islocal", true, 
			"easetype", iTween.EaseType.easeOutCubic));
		
		iTween.MoveTo(GryllsGameObject, 
			iTween.Hash(
				"position", GryllsStartPosition, 
				"time", 0.25f, 
				"ignoretimescale", true, 
				"islocal", true,
				"easetype", iTween.EaseType.easeOutCubic));
		
		iTween.MoveTo(LogoGameObject, 
			iTween.Hash(
				"position", LogoStartPosition, 
				"time", 0.25f, 
				"ignoretimescale", true,
				"islocal", true, 
				"easetype", iTween.EaseType.easeOutCubic));		
	}
	
	public void OnPlayPressed()
	{
		UIPanelManager.instance.BringIn("LevelSelectPanel");
	}

	public void OnPlayNowPressed()
		{
		Time.timeScale = 1f;
			MusicMgr.Play("Set1");
			MenuSource.Stop();
			UIPanelManager.instance.BringIn("GameplayPanel");
			GameState.FireEventStartNewGame();
		}
	
	public void OnAchievementsPressed()
	{
		UIPanelManager.instance.BringIn("ObjectivesPanel");
	}
	
	public void OnOptionsPressed()
	{
		UIPanelManager.instance.BringIn("OptionsPanel");
	}
	
	public void OnStatsPressed()
	{
		UIPanelManager.instance.BringIn("StatsPanel");
	}
	
	public void OnStorePressed()
	{
	UIPanelManager.instance.BringIn("StorePanel");
	}
	
	public void OnServicePressed()
	{
	}
	
	public void PlayTitleMusic()
	{
		MusicMgr.Stop();
		MenuSource.Play();
	}
	
	void OnBackPressed()
	{
		Application.runInBackground = false;
	Application.Quit();
	}
	
	IEnumerator IsAppOutDated()
	{
		//true -> game is out of date, and user needs to upgrade
		//false -> game is up to date, all is well.
		bool AppIsOutDated = false;
		
		string versionUrl = string.Empty;
		
		if(GameState.NOOK)
		{
			versionUrl = "http://version-check.example/version/nook-version.php";
		}
		else if (GameState.AMAZON)
		{
			versionUrl = "http://version-check.example/version/amazon-version.php";
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			versionUrl = "http://version-check.example/version/android-version.php";
		}
		
		WWW version_get = new WWW(versionUrl);
		yield return version_get;
		
		// A failed request counts as up to date, so no notice is shown.
		if (version_get.error != null)
		{
			Debug.Log("Error trying to get version num");
			AppIsOutDated = false;
		}
		else
		{
			// Any response other than this exact string, including one with extra whitespace,
			// counts as out of date.
			if (version_get.text != "1.3.0") //is not current app version
			{
				AppIsOutDated = true;
			}
			else
			{
				AppIsOutDated = false;
			}
		}
		
		if (AppIsOutDated)
		{
			GameState.Instance.DisplayInGameNotification(GameState.GameNotification.UpdateNote);	
		}
	}
}
