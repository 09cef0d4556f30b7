/*
 * Runs the level-select menu: play, store, service and gift-bag popups, platform-specific hiding
 * of buttons, and the back-key exit. Each OnEnable resets popups, rebinds the three gift-bag
 * buttons, hands the three gift-bag popups to GameState once, and may pop up the Overflow gift
 * bag. Popups open through PopupQueue by method name and are hidden by parking them far away.
 * Closing the service or gift-bag popup fires PopupQueue.FireEventPopupRemoved.
 */
using UnityEngine;

public class LevelSelectPanel : MonoBehaviour 
{	
	public GameObject servicePopup;
	public GiftBagPopup giftBagPopup;
	
	/// <summary>
	/// Set in Start. It guards OnPlayPressed, which needs the audio references Start looks up, and
	/// it skips the GC call on the first enable.
	/// </summary>
	private bool hasStarted = false;
	
	private MusicManager MusicMgr;
	private AudioSource MenuSource;
	private bool showRibPanel=false;

	public GameObject MoreButton  = null;
	public GameObject Statement = null;

	public GiftBagPopup greenGiftBag = null;
	public GiftBagPopup overflowGiftBag = null;
	public GiftBagPopup localTyrantGiftBag = null;

	public UIActionBtn greenGiftBagBtn = null;
	public UIActionBtn overflowGiftBagBtn = null;
	public UIActionBtn localTyrantGiftBagBtn = null;

	public GameObject QuitPopup;
	// Use this for initialization
	void Start() 
	{
		hasStarted = true;
	        MusicMgr = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<MusicManager>();
		     MenuSource = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<AudioSource>();
	}
	
	void OnEnable()
	{
		// Hiding the service popup here also reports a popup removal to PopupQueue on every
		// enable.
		OnCancelServicePopupPressed();

		// Taken off first, so each enable leaves one handler on each button.
		greenGiftBagBtn.RemoveInputDelegate(GreenGift);
		overflowGiftBagBtn.RemoveInputDelegate(OverflowGift);
		localTyrantGiftBagBtn.RemoveInputDelegate(LocalTyrantGift);
		greenGiftBagBtn.AddInputDelegate(GreenGift);
		overflowGiftBagBtn.AddInputDelegate(OverflowGift);
		localTyrantGiftBagBtn.AddInputDelegate(LocalTyrantGift);

		GiftBag();


		SessionStats.Instance.UpdateGameFlow(this.name);
		
		// False on the first enable because Unity calls OnEnable before Start, so collection runs
		// only when returning to this panel.
		if (hasStarted)
		{
			System.GC.Collect();
		}
		
		GameState.FireEventMenuEntered();
		// Shows the Overflow bag at most once while IsPrpoDraw stays set. This method sets
		// LevelSelectSeenMark to 2 at its end, so a first pass with a lower mark shows nothing and
		// later passes can show it. On Telecom the flag is still set, but no bag appears.
		if(!GameState.IsPopupLongin && GameState.IsHavePopup && GameState.LevelSelectSeenMark>1 && !GameState.IsPrpoDraw)
			{
				GameState.IsPrpoDraw=true;
				if(PaySdk.Instance.GetPlatform!=Platform.Telecom)
				{
					GameState.PopupOverflowGiftBag();
				}
			}
		if (PaySdk.Instance.GetPlatform != Platform.Telecom) {
				Statement.gameObject.transform.localPosition = new Vector3 (0, 0, 1000);
			}
		if (PaySdk.Instance.GetPlatform == Platform.Link) {
				MoreButton.gameObject.transform.localPosition = new Vector3 (0, 0, 1000);
			}

		OnQuitCancelled ();
		GameState.LevelSelectSeenMark = 2;
	}
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Link builds show an in-game quit popup; every other platform hands the exit to
			// PaySdk.
			if(PaySdk.Instance.GetPlatform != Platform.Link)
			{
				PaySdk.Instance.ExitGame("RecvAndroidExitMessage");
			}
			else{
				QuitPopup.transform.localPosition=new Vector3(0,0,-12);
			}
		}
	}
	
	void OnPlayPressed()
	{
		if (hasStarted)
		{
			Time.timeScale = 1f;
			MusicMgr.Play("Set1");
			MenuSource.Stop();
			UIPanelManager.instance.BringIn("GameplayPanel");
			
			GameState.FireEventStartNewGame();
		}
	}
	
	void OnGearPressed()
	{
		StorePanel.IsScrollingToGear = true;
		UIPanelManager.instance.BringIn("StorePanel");
	}
	
	void OnCancelServicePopupPressed()
	{
		servicePopup.transform.localPosition = new Vector3(1000f, 1000f, 1000f);
		PopupQueue.FireEventPopupRemoved();
	}
	
	void OnServicePressed()
	{
		// Passes the method by name, so the compiler does not catch a rename of ShowServicePopup.
		PopupQueue.addToQueue(this, "ShowServicePopup", null);
	}

	public void OnMorePressed()
	{
		PaySdk.Instance.MoreGame();
	}
	
	void ShowServicePopup()
	{
		servicePopup.transform.localPosition = new Vector3(0f, 0f, -7f);
		servicePopup.SetActiveRecursively(true);
	}
	
	void OnGiftBagPressed()
	{
		PopupQueue.addToQueue(this, "ShowGiftBagPopup", null);
	}
	
	void ShowGiftBagPopup()
	{
		giftBagPopup.transform.localPosition = new Vector3(0f, 0f, -7f);
		giftBagPopup.UpdateGiftBag();
		giftBagPopup.gameObject.SetActiveRecursively(true);
	}
	
	void OnCancelGiftBagPopupPressed()
	{
		giftBagPopup.transform.localPosition = new Vector3(1000f, 1000f, 1000f);
		PopupQueue.FireEventPopupRemoved();
	}
	public void GiftBag()
	{
			// Each bag is registered in GameState only while its slot there is empty and it has
			// not been bought, so a later enable leaves an existing registration alone. The popup
			// is refreshed and deactivated off-screen before it is stored.
			if(GameState.greenGiftBag==null && !GameState.Instance.IsDrawGreen)
			{
				greenGiftBag.transform.localPosition = new Vector3(1000f, 1000f, 1000f);
				greenGiftBag.UpdateGiftBag();
				greenGiftBag.gameObject.SetActiveRecursively(false);
				GameState.greenGiftBag=greenGiftBag;
			}
			if(GameState.overflowGiftBag==null && !GameState.Instance.IsDrawOverflow)
			{
				overflowGiftBag.transform.localPosition = new Vector3(1000f, 1000f, 1000f);
				overflowGiftBag.UpdateGiftBag();
				overflowGiftBag.gameObject.SetActiveRecursively(false);
				GameState.overflowGiftBag=overflowGiftBag;
			}
			if(GameState.localTyrantGiftBag==null && !GameState.Instance.IsDrawLocalTyrant)
			{
				localTyrantGiftBag.transform.localPosition = new Vector3(1000f, 1000f, 1000f);
				localTyrantGiftBag.UpdateGiftBag();
				localTyrantGiftBag.gameObject.SetActiveRecursively(false);
				GameState.localTyrantGiftBag=localTyrantGiftBag;
			}
		}
	public void GreenGift(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			GreenGift();
		}
	}

	void GreenGift()
	{
		if(GameState.greenGiftBag!=null)
		{
			// Leaves the GameState reference in place, so GiftBag() will not register this bag
			// again.
			GameState.greenGiftBag.transform.localPosition=new Vector3(100,100, 1000);
			GameState.greenGiftBag.gameObject.SetActiveRecursively(false);
		}
	}

	public void OverflowGift(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			OverflowGift();
		}
	}
	
	void OverflowGift()
	{
		if(GameState.overflowGiftBag!=null)
		{
			GameState.overflowGiftBag.transform.localPosition=new Vector3(100,100, 1000);
			GameState.overflowGiftBag.gameObject.SetActiveRecursively(false);
		}
	}

	public void LocalTyrantGift(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			LocalTyrantGift();
		}
	}

	void LocalTyrantGift()
	{
		if(GameState.localTyrantGiftBag!=null)
		{
			GameState.localTyrantGiftBag.transform.localPosition=new Vector3(100,100, 1000);
			GameState.localTyrantGiftBag.gameObject.SetActiveRecursively(false);
		}
	}

	void  OnQuitCancelled()
	{
		QuitPopup.transform.localPosition=new Vector3(1000,1000,-12);
	}

	void OnQuitConfirmed()
	{
		Application.Quit();
	}
}
