/*
 * Runs the options screen: it shows saved settings on the sliders and toggles, writes changes back
 * to GameState as the player drags or taps, restores carrier-billed purchases, and redeems
 * one-time exchange codes for items and coins. UI events arrive by method name from the scene's
 * controls. Slider drags turn a knob position into a stored 0..1 value, and the Set methods turn a
 * stored value back into a knob position when the panel opens. Save data is written when the panel
 * is disabled and after a restore, and the restore runs one frame after the button press so the
 * processing overlay can appear first.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class OptionsPanel : MonoBehaviour
{
	/// <summary>
	/// Slider knobs travel along x between these two bounds, a span of 3.2 units; that span is the
	/// divisor when a knob position becomes a value and the multiplier when a value becomes a
	/// position.
	/// </summary>
	const float SliderMin				= -0.4f;
	const float SliderMax				= 2.8f;
	
	/// <summary>
	/// Knob transforms whose x position encodes each setting; the drag handlers move them in world
	/// space, the Set methods in local space.
	/// </summary>
	public Transform MusicSliderTransform;
	public Transform SoundSliderTransform;
	public Transform SensitivitySliderTransform;
		
	public GameObject TutorialOnGameObject;
	public GameObject TutorialOffGameObject;
	
	public GameObject FriendGameObject;
	public GameObject FriendOnGameObject;
	public GameObject FriendOffGameObject;
	
	public GameObject ZenModeGameObject;
	public GameObject ZenModeOnGameObject;
	public GameObject ZenModeOffGameObject;
	
	public GameObject MogaButtonObject;
	public GameObject MogaPopupGameObject;
	public GameObject MogaProGameObject;
	public GameObject MogaPocketGameObject;
	
	public GameObject NotificationsOnGameObject;
	public GameObject NotificationsOffGameObject;
	
	public Camera GUICamera;
	
	public SpriteText VersionText;
	
	public UIScrollList optionsList;
	
	public MusicManager MusicMgr;
	
	public MoreCoinsPanel StorePanel;
	
	public GameObject ProcessingObject;
	
	/// <summary>
	/// Sources whose volume follows the music slider; slots from index 2 onward are overwritten
	/// with the Music Player object's sources each time the music slider moves.
	/// </summary>
	public AudioSource[] MusicSources;
	
	public AudioSource[] MusPlyrSources;
	
	/// <summary>
	/// Cached GameState; OnEnable can run before Start assigns it, so OnEnable fills it itself when
	/// it needs it.
	/// </summary>
	private GameState gameState;
	
	/// <summary>
	/// Stays false until the first OnDisable; while false, the panel neither saves on disable nor
	/// refreshes the controls on enable.
	/// </summary>
	private bool isInitialized;
	
	/// <summary>
	/// Set by the restore button and consumed by Update, which defers the restore by one frame.
	/// </summary>
	private bool _callRestorePurchasesNextFrame = false;
	
		
		 public UITextField exText;
			public GameObject Message;
		    public GameObject ExChamgeIsNotCorrect;
			public GameObject SuccessFulMess;
		
			
		    /// <summary>
		    /// Accepted exchange codes, built on first use by ExChangeList; null until then.
		    /// </summary>
		    private List<string> exChangeList;
		
		
		
	/// <summary>
	/// Saves settings each time the panel closes, except on the first disable.
	/// </summary>
	void OnDisable()
	{
		if(isInitialized)
		{
			GameState.Instance.WriteSaveDataToMemCard();
		}
		
		isInitialized = true;
	}
	
	void OnEnable()
	{
		// don't do anything if we haven't been initialized yet. OnDisable will always fire
		// when the scene is loaded no matter what, so this is a check to see if this is the
		// initial load or not
		if(isInitialized)
		{
			// Slider and toggle positions are applied a frame later by the coroutine.
			StartCoroutine(OnDisplayed());
			
			SessionStats.Instance.UpdateGameFlow(name);
			
			// Hide the processing overlay in case it was left showing.
			ProcessingObject.transform.localPosition = new Vector3(1110, 1110, -12);
		}
		
			optionsList.repositionOnEnable = false;
		
			// Both exchange popups are hidden on every enable, including the first one.
			Message.transform.localPosition = new Vector3(1000, 1000, -12);
			ExChamgeIsNotCorrect.transform.localPosition = new Vector3(1000, 1000, -12);
		
		// Without the music flag from PaySdk, both volume handlers run once so the stored music
		// and sound volumes end at 0; the knobs move to the pointer's x, but the zero override
		// makes that position irrelevant to the volume.
		if (!PaySdk.Instance.IsMusic) 
		{
			if (null == gameState) 
			{
				gameState = GameState.Instance;
			}
			OnMusicMoved();
			OnSoundMoved();
		}
	}
	
	void Start()
	{
		gameState = GameState.Instance;
		// Drops platform-specific rows before the list is used.
		RemoveDisabledElementsFromScrollList();
		
		VersionText.Text = "Survival Run: v" + gameState.Version;
	}
	
	void Update()
	{
		if(_callRestorePurchasesNextFrame)
		{
			// Cleared before the call so each press triggers exactly one restore.
			_callRestorePurchasesNextFrame = false;
            restoreFortumoPurchases();
		}
	}
	
	/// <summary>
	/// Copies saved settings onto the controls after one frame; runs each time the panel reopens
	/// after the first disable.
	/// </summary>
	private IEnumerator OnDisplayed()
	{
		// wait for one frame before positioning the sliders and toggles
		yield return null;
		
		SetMusicVolume(gameState.MusicVolume);
        SetSoundVolume(gameState.SoundVolume);
        SetTutorial(gameState.IsTutorialActive);
		SetNotifications(gameState.AreNotificationsEnabled);
		SetZenMode(gameState.ZenModeActive);
		SetSensitivity(gameState.Sensitivity);
	}
	
	void OnRestorePurchasesPressed()
	{
		// Show the processing overlay now; the restore runs on the next Update so the overlay gets
		// a frame to appear.
		ProcessingObject.transform.localPosition = new Vector3(0, 0, -12);
		_callRestorePurchasesNextFrame = true;
	}
	
    /// <summary>
    /// For each of the two non-consumable items not yet owned, asks the billing service whether it
    /// is Billed; a Billed result marks it owned in GameState and refreshes its store entry. It
    /// then saves and hides the overlay whether or not anything changed, and with carrier billing
    /// off it does only those last two steps.
    /// </summary>
    private void restoreFortumoPurchases()
    {
        if (GameState.ANDROID_FORTUMO_BILLING)
		{
			if (!GameState.Instance.CoinCounterfeit)
			{
				// The Nook query runs only when GameState.NOOK is set; the Android query runs
				// whenever the Nook one did not return Billed.
				if ( (GameState.NOOK && FortumoPay.Fortumo.GetNonConsumablePaymentStatus(
					"FORTUMO_SERVICE_ID_COIN_NOOK", 
					"FORTUMO_APP_SECRET_COIN_NOOK", 
					"Coin Cloner") == FortumoPay.MessageStatus.Billed) ||
					(GameState.ANDROID_FORTUMO_BILLING && FortumoPay.Fortumo.GetNonConsumablePaymentStatus(
					"FORTUMO_SERVICE_ID_COIN_ANDROID", 
					"FORTUMO_APP_SECRET_COIN_ANDROID", 
					"Coin Cloner") == FortumoPay.MessageStatus.Billed)
					)
				{
					GameState.Instance.CoinCounterfeit = true;
					this.StorePanel.updateCounterfeitItem(this.StorePanel.coinCounterfeiter, GameState.Instance.CoinCounterfeit);
				}
			}
			
			if (!GameState.Instance.PremiumCounterfeit)
			{
				if ( (GameState.NOOK && FortumoPay.Fortumo.GetNonConsumablePaymentStatus(
					"FORTUMO_SERVICE_ID_PREMIUM_NOOK", 
					"FORTUMO_APP_SECRET_PREMIUM_NOOK", 
					"Grub Cloner") == FortumoPay.MessageStatus.Billed) ||
					(GameState.ANDROID_FORTUMO_BILLING && FortumoPay.Fortumo.GetNonConsumablePaymentStatus(
					"FORTUMO_SERVICE_ID_PREMIUM_ANDROID", 
					"FORTUMO_APP_SECRET_PREMIUM_ANDROID", 
					"Grub Cloner") == FortumoPay.MessageStatus.Billed)
					)
				{
					GameState.Instance.PremiumCounterfeit = true;
					this.StorePanel.updateCounterfeitItem(this.StorePanel.premiumCounterfeiter, GameState.Instance.PremiumCounterfeit);					
				}
			}
		}
		GameState.Instance.WriteSaveDataToMemCard();
		ProcessingObject.transform.localPosition = new Vector3(1110, 1110, -12);
	}
	
	/// <summary>
	/// Moves the music knob and sets every music source's volume. An amount of 0 means a drag: the
	/// knob jumps to the pointer's x in the GUI camera's world space; any other amount nudges it
	/// from where it is. The x is clamped to the bounds and mapped to 0..1, so x = 1.2 gives (1.2 +
	/// 0.4) / 3.2 = 0.5 and x = 2.8 gives 1.
	/// </summary>
	void OnMusicMoved(float amount)
	{
		float curXPos;
		
		if(amount == 0)
			curXPos = GUICamera.ScreenToWorldPoint(Input.mousePosition).x;
		else
		{
			curXPos = MusicSliderTransform.position.x;
			curXPos += amount;
		}
		
		if(curXPos > SliderMax)
			curXPos = SliderMax;
		else if(curXPos < SliderMin)
			curXPos = SliderMin;
		
		Vector3 totalPos = MusicSliderTransform.position;
		totalPos.x = curXPos;
		MusicSliderTransform.position = totalPos;
		
		float sliderVol = (curXPos - SliderMin) / 3.2f;
		
		// Without the music flag the volume is stored and applied as 0, though the knob keeps its
		// new position.
		if (!PaySdk.Instance.IsMusic) 
		{
			sliderVol = 0;
		}
		
		gameState.MusicVolume = sliderVol;
		// Refetched on every move, so the copied sources match the Music Player's current
		// components.
		MusPlyrSources = GameObject.Find("Music Player").GetComponents<AudioSource>();
		for (int i = 0; i < MusPlyrSources.Length; i++) 
		{
			MusicSources[i + 2] = MusPlyrSources[i];
		}
		for (int i = 0; i < MusicSources.Length; i++)
		{
			// Ignoring listener volume keeps the sound slider, which sets AudioListener.volume,
			// from also scaling the music.
			MusicSources[i].ignoreListenerVolume = true;
			MusicSources[i].volume = sliderVol;
		}
		MusicMgr.volume = sliderVol;
	}
	
	void OnMusicMoved()
	{
		OnMusicMoved(0);
	}
	
	/// <summary>
	/// Same drag-or-nudge mapping as the music slider, but the result goes to AudioListener.volume,
	/// which scales every source that does not ignore listener volume.
	/// </summary>
	void OnSoundMoved(float amount)
	{
		float curXPos;
		
		if(amount == 0)
			curXPos = GUICamera.ScreenToWorldPoint(Input.mousePosition).x;
		else
		{
			curXPos = SoundSliderTransform.position.x;
			curXPos += amount;
		}
		
		if(curXPos > SliderMax)
			curXPos = SliderMax;
		else if(curXPos < SliderMin)
			curXPos = SliderMin;
		
		Vector3 totalPos = SoundSliderTransform.position;
		totalPos.x = curXPos;
		SoundSliderTransform.position = totalPos;
		
		float sliderVol = (curXPos - SliderMin) / 3.2f;
		// Forced to 0 without the music flag, as for music.
		if (!PaySdk.Instance.IsMusic) 
		{
			sliderVol = 0;
		}
		gameState.SoundVolume = sliderVol;
		AudioListener.volume = sliderVol;
	}
	
	void OnSoundMoved()
	{
		OnSoundMoved(0);
	}
	
	/// <summary>
	/// Same mapping as the volume sliders; the 0..1 result is stored as sensitivity unscaled and
	/// does not depend on the music flag.
	/// </summary>
	void OnSensitivityMoved(float amount)
	{
		float curXPos;
		
		if(amount == 0)
			curXPos = GUICamera.ScreenToWorldPoint(Input.mousePosition).x;
		else
		{
			curXPos = SensitivitySliderTransform.position.x;
			curXPos += amount;
		}
		
		if(curXPos > SliderMax)
			curXPos = SliderMax;
		else if(curXPos < SliderMin)
			curXPos = SliderMin;
		
		Vector3 totalPos = SensitivitySliderTransform.position;
		totalPos.x = curXPos;
		SensitivitySliderTransform.position = totalPos;
		
		float sliderVol = (curXPos - SliderMin) / 3.2f;
		gameState.Sensitivity = sliderVol;
	}
	
	void OnSensitivityMoved()
	{
		OnSensitivityMoved(0);
	}
	
	/// <summary>
	/// Flips the stored flag, then redraws the toggle from the new value.
	/// </summary>
	void OnTutorialPressed()
	{
		gameState.IsTutorialActive = !gameState.IsTutorialActive;
		SetTutorial(gameState.IsTutorialActive);
	}

	void OnZenModePressed()
	{
		gameState.ZenModeActive = ! gameState.ZenModeActive;
		SetZenMode(gameState.ZenModeActive);
	}
	
	/// <summary>
	/// Inverse of the drag mapping: t = 0.5 puts the knob at -0.4 + 0.5 * 3.2 = 1.2; t outside 0..1
	/// is not clamped here.
	/// </summary>
	void SetMusicVolume(float t)
	{
		Vector3 totalPos = MusicSliderTransform.localPosition;
		totalPos.x = SliderMin + t * 3.2f;
		MusicSliderTransform.localPosition = totalPos;
	}
	
	void SetSoundVolume(float t)
	{
		Vector3 totalPos = SoundSliderTransform.localPosition;
		totalPos.x = SliderMin + t * 3.2f;
		SoundSliderTransform.localPosition = totalPos;
	}

	/// <summary>
	/// Exactly one of the pair is active, so the toggle shows either the on art or the off art.
	/// </summary>
	void SetTutorial(bool isOn)
	{
		if(isOn)
		{
			TutorialOnGameObject.SetActiveRecursively(true);
			TutorialOffGameObject.SetActiveRecursively(false);
		}
		else
		{
			TutorialOnGameObject.SetActiveRecursively(false);
			TutorialOffGameObject.SetActiveRecursively(true);
		}
	}

	void SetNotifications(bool isOn)
	{
		if(isOn)
		{
			NotificationsOnGameObject.SetActiveRecursively(true);
			NotificationsOffGameObject.SetActiveRecursively(false);
		}
		else
		{
			NotificationsOnGameObject.SetActiveRecursively(false);
			NotificationsOffGameObject.SetActiveRecursively(true);
		}
	}
	
	void SetZenMode(bool isOn)
	{
		if(isOn)
		{
			ZenModeOnGameObject.SetActiveRecursively(true);
			ZenModeOffGameObject.SetActiveRecursively(false);
		}
		else
		{
			ZenModeOnGameObject.SetActiveRecursively(false);
			ZenModeOffGameObject.SetActiveRecursively(true);
		}
	}
	
	void SetSensitivity(float t)
	{
		Vector3 totalPos = SensitivitySliderTransform.localPosition;
		totalPos.x = SliderMin + t * 3.2f;
		SensitivitySliderTransform.localPosition = totalPos;
	}
	
	/// <summary>
	/// Queues the Moga popup rather than showing it directly, so it waits behind any popup already
	/// on screen.
	/// </summary>
	void ViewMogaControls()
	{
		PopupQueue.addToQueue(this, "ShowMogaControlsPopup");
	}
	
	void ShowMogaControlsPopup()
	{
		// Brings the popup into view, then enables only the art for the connected controller type.
		MogaPopupGameObject.transform.localPosition = new Vector3(0, 0, -14);
		
		MogaPocketGameObject.SetActiveRecursively(!InputManager.isMogaControllerPro);
		MogaProGameObject.SetActiveRecursively(InputManager.isMogaControllerPro);
	}
	
	/// <summary>
	/// Hides the popup and fires the removal event, which lets PopupQueue show its next popup;
	/// without the event the queue stays on this one.
	/// </summary>
	void HideMogaControls()
	{
		MogaPopupGameObject.transform.localPosition = new Vector3(1000, 1000, 1000);
		PopupQueue.FireEventPopupRemoved();
	}
	
	/// <summary>
	/// Rebuilds the options list for the current platform. A row with no DisableIf is kept; a row
	/// whose DisableIf flags the running platform is kept only when it is marked to ignore that
	/// under carrier billing and carrier billing is on; any other row is kept. Example: an
	/// Android-flagged row is dropped on an Android device unless that exception applies, but stays
	/// on iOS.
	/// </summary>
	public void RemoveDisabledElementsFromScrollList()
	{
		List<GameObject> newArray = new List<GameObject>();
		
		for(int i = 0; i < optionsList.sceneItems.Length; i++)
		{
			DisableIf el = optionsList.sceneItems[i].GetComponent<DisableIf>();
			if(el)
			{
				if((el.iOS && Application.platform == RuntimePlatform.IPhonePlayer) || 
						(el.Android && Application.platform == RuntimePlatform.Android))
				{
					if(el.ignoreIfCarrierBillingEnabled && GameState.ANDROID_FORTUMO_BILLING)
						newArray.Add(optionsList.sceneItems[i]);
				}
				else
				{
					newArray.Add(optionsList.sceneItems[i]);
				}
			}
			else
				newArray.Add(optionsList.sceneItems[i]);
		}
		
		// Empties the list, then adds the kept rows back in their original order.
		optionsList.ClearList(false);
		
		for(int i = 0; i < newArray.Count; i++)
			optionsList.AddItem(newArray[i]);
				
		// Also removes dropped rows from sceneItems; i steps back after each removal because the
		// next row has shifted into slot i.
		for(int i = 0; i < optionsList.sceneItems.Length; i++)
		{	
			if(newArray.IndexOf(optionsList.sceneItems[i]) == -1)
			{	
				optionsList.sceneItems = optionsList.sceneItems.RemoveItemFromArray(optionsList.sceneItems[i]);
				i--;
			}
		}
				
	}
	
	void OnBackPressed()
	{
		UIPanelManager.instance.BringIn("LevelSelectPanel");
	}
	
	/// <summary>
	/// Same flip-then-redraw pattern as the tutorial toggle.
	/// </summary>
	void OnNotificationsPressed()
	{
		gameState.AreNotificationsEnabled = !gameState.AreNotificationsEnabled;
		SetNotifications(gameState.AreNotificationsEnabled);
	}

	
    /// <summary>
    /// Redeems a typed exchange code once per save. Already redeemed shows the Message popup; a
    /// trimmed code under 5 characters or one not in the list shows the not-correct popup. A match
    /// grants 2 resurrects, 5 hatchets, 3 head starts and 5000 coins.
    /// </summary>
    void ExChangePrize()
    {
		if (GameState.Instance.IsExChange)
		{
			Message.transform.localPosition = new Vector3(0, 0, -12);
			return;
		}
		
		string exCode = exText.Text.Trim();
		if( exCode.Length < 5)
		{
			 ExChamgeIsNotCorrect.transform.localPosition = new Vector3(0, 0, -12);
			return;
		}
		
		if (null == exChangeList) 
		{
			ExChangeList();
		}
		// The list lookup is exact and case-sensitive; Trim only strips surrounding whitespace, so
		// a listed code typed in lower case is rejected.
		if (!exChangeList.Contains(exCode))
		{
			ExChamgeIsNotCorrect.transform.localPosition = new Vector3(0, 0, -12);
			return;
		}
		
		
		
		GameState.Instance.ResurrectCount = GameState.Instance.ResurrectCount + 2;
		GameState.Instance.HatchetCount = GameState.Instance.HatchetCount + 5;
		GameState.Instance.HeadStartCount = GameState.Instance.HeadStartCount + 3;
		GameState.Instance.Coins = GameState.Instance.Coins + 5000;
		
		// This flag is what limits redemption to one per save; the save itself is written when the
		// panel is disabled.
		GameState.Instance.IsExChange = true;
		SuccessFulMess.transform.localPosition = new Vector3(0, 0, -12);
    }
	
	/// <summary>
	/// Hides all three exchange popups at once, whichever one is showing.
	/// </summary>
	void CancelMessage()
	{
		Message.transform.localPosition = new Vector3(1000, 1000, -12);
		ExChamgeIsNotCorrect.transform.localPosition = new Vector3(1000, 1000, -12);
		SuccessFulMess.transform.localPosition = new Vector3(1000, 1000, -12);
	}
	
	/// <summary>
	/// Called only while exChangeList is null, so the list is built once per panel instance; the
	/// capacity is only an initial size.
	/// </summary>
	void ExChangeList()
	{
		exChangeList = new List<string>(100);
		 exChangeList.Add("QMSPSTG");
		 exChangeList.Add("MPKANKT");
		 exChangeList.Add("PSQPKSA");
		 exChangeList.Add("SMPGAQS");
		 exChangeList.Add("KAGPKKS");
		 exChangeList.Add("QQNQGPT");
		 exChangeList.Add("QPSASPM");
		 exChangeList.Add("MNATNAK");
		 exChangeList.Add("PNTPSMT");
		 exChangeList.Add("QTNMSAP");
		 exChangeList.Add("KGTQAKA");
		 exChangeList.Add("NKMKTNQ");
		 exChangeList.Add("QKPNNMS");
		 exChangeList.Add("PSPGSNP");
		 exChangeList.Add("QTTGAKK");
		 exChangeList.Add("QPAPMST");
		 exChangeList.Add("KNAGNKA");
		 exChangeList.Add("SQTPMGM");
		 exChangeList.Add("NSKNATG");
		 exChangeList.Add("GAMNQKP");
		 exChangeList.Add("NNGKSPQ");
		 exChangeList.Add("QNGGKSQ");
		 exChangeList.Add("ASMNSKT");
		 exChangeList.Add("PKSMNTP");
		 exChangeList.Add("GQPGNKA");
		 exChangeList.Add("KPGNNPA");
		 exChangeList.Add("GQQPTAN");
		 exChangeList.Add("STQNTTK");
		 exChangeList.Add("AGPQQNP");
		 exChangeList.Add("ANGQAMK");
		 exChangeList.Add("MTNSNSP");
		 exChangeList.Add("AQTNATP");
		 exChangeList.Add("GPTMKSN");
		 exChangeList.Add("TKGTTMG");
		 exChangeList.Add("MSQKQTP");
		 exChangeList.Add("QNTASQN");
		 exChangeList.Add("KKKPPAP");
		 exChangeList.Add("ATGMNAA");
		 exChangeList.Add("KTSPPGK");
		 exChangeList.Add("QMTNGGP");
		 exChangeList.Add("GASMSKS");
		 exChangeList.Add("TTAQPGP");
		 exChangeList.Add("KSSGMTN");
		 exChangeList.Add("SSMKTAN");
		 exChangeList.Add("TGMAKSQ");
		 exChangeList.Add("NSSMSMN");
		 exChangeList.Add("MGKGNQQ");
		 exChangeList.Add("STQAQAT");
		 exChangeList.Add("GTSKKGS");
		 exChangeList.Add("TGKKKKT");
		 exChangeList.Add("MGNTTMS");
		 exChangeList.Add("TSPPPGT");
		 exChangeList.Add("NGMPMNQ");
		 exChangeList.Add("APKQMKG");
		 exChangeList.Add("SKQTQQP");
		 exChangeList.Add("KTKMMKS");
		 exChangeList.Add("ASKNPNM");
		 exChangeList.Add("PGSGATT");
		 exChangeList.Add("KKMSKKG");
		 exChangeList.Add("SQAGKAN");
		 exChangeList.Add("SQTNQMN");
		 exChangeList.Add("SMAGAQN");
		 exChangeList.Add("PNMTGSG");
		 exChangeList.Add("GTTSASS");
		 exChangeList.Add("SMSMNMT");
		 exChangeList.Add("SGNSKTG");
		 exChangeList.Add("QKGGTGG");
		 exChangeList.Add("MKPNQPA");
		 exChangeList.Add("KTGSSPN");
		 exChangeList.Add("SANGGGS");
		 exChangeList.Add("GSGSPQT");
		 exChangeList.Add("KGGQPQM");
		 exChangeList.Add("ATTAPPG");
		 exChangeList.Add("KPKMMAS");
		 exChangeList.Add("MSMSSQN");
		 exChangeList.Add("PKGPAMS");
		 exChangeList.Add("GTKPKTN");
		 exChangeList.Add("KQNMASP");
		 exChangeList.Add("TMTQTTN");
		 exChangeList.Add("KKMSTPG");
		 exChangeList.Add("GQNKAMK");
		 exChangeList.Add("MQPAMMP");
		 exChangeList.Add("APGKSMT");
		 exChangeList.Add("PKQNQNP");
		 exChangeList.Add("TSPKAPP");
		 exChangeList.Add("PTTSGNQ");
		 exChangeList.Add("SGGNNNP");
		 exChangeList.Add("KGSQSPG");
		 exChangeList.Add("KAPKNNG");
		 exChangeList.Add("QPSAPSA");
		 exChangeList.Add("SKNTGMP");
		 exChangeList.Add("TPTATKP");
		 exChangeList.Add("NPQQTSQ");
		 exChangeList.Add("NTMSAPA");
		 exChangeList.Add("GNGGMSG");
		 exChangeList.Add("PSSPPQK");
		 exChangeList.Add("NKNNKAP");
		 exChangeList.Add("SGQTNMT");
		 exChangeList.Add("KPAANTQ");
		 exChangeList.Add("GGAMKAT");
		 exChangeList.Add("SQKPGKS");
	}
}
