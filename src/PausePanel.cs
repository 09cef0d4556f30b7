/*
 * Fills the pause screen each time it opens with the current run's score, distance and coins and
 * the next objective to earn, and handles its buttons. The new-game and main-menu buttons open the
 * same confirmation popup, and a flag remembers which one was pressed so the confirm handler knows
 * whether to return to level select or start a new run.
 */
using UnityEngine;

using SaveKey = GameState.SaveKey;

public class PausePanel : MonoBehaviour
{
	public SpriteText CurrentScoreText;
	
	public SpriteText CurrentDistanceText;

	public SpriteText CurrentCoinsText;
	
	public AudioSource[] GameSource;
	
	public AudioSource MenuSource;
	
	public GameObject QuitPopup;
	
	public SpriteText QuitText;
	
	public SpriteText QuitTextHeader;

	public ObjectiveItem NextObjective;

	public Transform NewGameButtonTransform;
	
	private bool isMainMenuExitQueued;
	
	void OnEnable()
	{
		if(!GameState.Instance.ZenModeActive)
		{
			// The n0 format adds group separators and drops decimals, so 12345 shows as 12,345 in
			// an English culture.
			CurrentScoreText.Text = GameState.Instance.CurrentScore.ToString("n0");
			CurrentDistanceText.Text = GameState.Instance.CurrentDistance.ToString("n0") + " m";
			CurrentCoinsText.Text = GameState.Instance.CurrentCoins.ToString("n0");
		}
		else
		{
			// Zen mode shows zeros instead of the run's numbers.
			CurrentScoreText.Text = "0";
			CurrentDistanceText.Text = "0 m";
			CurrentCoinsText.Text = "0";
		}
		// Looked up by tag on each open; OnQuitConfirmed plays it when leaving to the main menu.
		MenuSource = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<AudioSource>();
		QuitPopup.transform.localPosition = new Vector3(1000, 1000, 1000);
		
		SaveKey nextObjective = GameState.Instance.GetNextObjective();
		// The objective is blanked when none remains or when Zen mode is on.
		if(nextObjective != SaveKey.ObjectiveNone && !GameState.Instance.ZenModeActive)
		{
			NextObjective.TitleText.Text = GameState.Instance.GetObjectiveTitle(nextObjective);
			NextObjective.DescriptionText.Text = GameState.Instance.GetObjectiveDescription(nextObjective);
			
			// display the proper objective icon
			int iconIndex = GameState.Instance.GetObjectiveIconIndex(nextObjective);
			
			// Only the icon whose index matches stays visible; the others are hidden by scaling
			// them to zero.
			for(int i = 0; i < NextObjective.Icons.Length; i++)
			{
				if(i != iconIndex)
					NextObjective.Icons[i].transform.localScale = Vector3.zero;
				else
					NextObjective.Icons[i].transform.localScale = new Vector3(1f, 1f, 1f);	// since this was probably scaled and can't be relied on from the editor default to the real scale here
			}			
		}
		else
		{
			NextObjective.TitleText.Text = string.Empty;
			NextObjective.DescriptionText.Text = string.Empty;
			
			for(int i = 0; i < NextObjective.Icons.Length; i++)
			{
				NextObjective.Icons[i].transform.localScale = Vector3.zero;
			}
		}
		
		NewGameButtonTransform.localPosition = Vector3.zero;
		
		SessionStats.Instance.UpdateGameFlow(name);

		OnQuitCancelled();
	}
	
	void Start()
	{
	}

	void OnBackPressed()
	{
		UIPanelManager.instance.BringIn("GameplayPanel");
		// Forwards the back press to whatever UIPanelManager reports as current after the switch.
		UIPanelManager.instance.CurrentPanel.SendMessage("OnBackPressed");
	}
	
	void OnResumePressed()
	{
		Time.timeScale = 1;
	}
	
	void OnNewGamePressed()
	{
		isMainMenuExitQueued = false;
		
		QuitPopup.transform.localPosition = new Vector3(0, 1, -10);
		QuitText.Text = Localization.instance.Get("PausePanel.NewGame.Description");
	}
	
	void OnMainMenuPressed()
	{
		isMainMenuExitQueued = true;
		
		QuitPopup.transform.localPosition = new Vector3(0, 1, -10);
		QuitText.Text = Localization.instance.Get("PausePanel.ConfirmQuit.Description");
	}
	
	void OnQuitCancelled()
	{
		QuitPopup.transform.localPosition = new Vector3(1000, 1000, 1000);
	}
	
	void OnQuitConfirmed()
	{
		QuitPopup.transform.localPosition = new Vector3(1000, 1000, 1000);
		
		// Main menu deactivates the main camera and starts menu audio; new game returns to
		// gameplay and fires the start-new-game event.
		if(isMainMenuExitQueued)
		{
			UIPanelManager.instance.BringIn("LevelSelectPanel");
			
			Camera.main.gameObject.SetActiveRecursively(false);
			MenuSource.Play();
		}
		else
		{
			UIPanelManager.instance.BringIn("GameplayPanel");
			GameState.FireEventStartNewGame();
		}
	}
}
