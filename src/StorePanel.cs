using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>Live for the duration of the store window.  The UIScrollList
/// is serialized to the prefab, but it's not clear exactly where the list objects
/// are instatiated from.</summary>
public class StorePanel : MonoBehaviour
{
	public SpriteText CoinText;				// our text object for displaying number of coins we have
	public SpriteText GrubText;				// our text object for displaying number of grubs we have
	public Transform MoreCoinsPopup;
	public Transform MoreGrubsPopup;
	public Transform GearPopup;				// for moving this out of sight when the equip gear dialog isn't active
	public Transform SupplyDropPopup;		// for moving this out of sight when the supply drop dialog isn't active
	public GameObject SupplyDropCrate;		// for animating the supply drop crate popping out, then popping back in
	public Transform SherpaPopup;			// for moving this out of sight when the sherpa popup isn't active
	public SherpaPopup SherpaScript;		// for alerting the sherpa popup when it needs to gather up new tid bits from game state
	public Material SupplyDropCrateWhiteMat;// swaps out the crate material with this when the crate animates open
	public GameObject DownloadingPopup;		// for moving this out of sight when the downloading popup isn't activ
	public GameObject DownloadFinishedPopup;// for moving this out of sight when the downloading popup isn't activ
	public UIScrollList ScrollList;			// the scroll list for items that are gear.  This is used when scrolling down to display the gear items
	public UIListItemContainer GearScrollToItem;	// We use this one for when the user clicks the Store button from the plane.
	public GameObject[] GearIcons;			// This collection corresponds with the Gear Icon objects at the bottom of the list.
	public GameObject[] QuestionIcons;		// This collection corresponds with the Question mark icons at the bottom of the list.
	public Transform[] IconMarkers;			// This collection corresponds with the locations of the gear icons at the bottom of the list.
	public SpriteText GearEquipText;		// This is the popup that says, "Equip %N where %N is the name of the gear that should get equipped.
	public AudioClip SupplyDropOpenClip;	// This sound should get played when we purchase and open a supply drop crate.
	public UIListItemContainer RibItem;     // May remove this from the item list, only show it if it's buyable.
	private bool wallpapersRemoved;			// this is just a sentryl that gets set the first time the store panel is shown that removes the wallpaper items
	
	public static bool IsScrollingToGear = false;	// there is a splash graphic that displays gear icons, when the user clicks it, this gets set to scroll to gear directly
	
	// Non-inspector variables:
	private bool isInitialized;							// should only attach the enable/disable events when we know the enable events are required
	
	private void OnEnable() 
	{
		// we want the very first call to OnEnable and OnDisable to not trigger stuff...
		if (isInitialized) 
		{
			// Popups are hidden by parking them far off-screen rather than deactivating them, so
			// reopening the store resets each one to the hidden spot.
			MoreCoinsPopup.localPosition = new Vector3(1000, 1000, 1000);
			MoreGrubsPopup.localPosition = new Vector3(1000, 1000, 1000);
			GearPopup.localPosition = new Vector3(1000, 1000, 1000);
			DownloadingPopup.transform.localPosition = new Vector3(10000, 10000, 10000);
			DownloadFinishedPopup.transform.localPosition = new Vector3(10000, 10000, 10000);
			
			// Balances are refreshed on every entry because purchases made on other panels don't
			// reach these handlers while this panel is disabled.
			OnCoinsUpdated();
            OnGrubsUpdated();
            _currentTab = -1;
            ScrollList.ScrollPosition = 0;
			
			// Subscriptions are added here and removed in OnDisable, so each store visit holds
			// exactly one handler per event; adding them elsewhere would double-fire popups.
			StoreItem.NotEnoughCoins 	+= OnNotEnoughCoins;
			StoreItem.NotEnoughGrubs 	+= OnNotEnoughGrubs;
			StoreItem.CoinsUpdated 		+= OnCoinsUpdated;
			StoreItem.GrubsUpdated 		+= OnGrubsUpdated;
			StoreItem.GearSelected		+= OnGearSelected;
			StoreItem.SupplyDropBought	+= OnSupplyDropBought;
			StoreItem.LevelBought		+= OnLevelBought;
			
			if (IsScrollingToGear)
			{
				ScrollList.ScrollToItem(GearScrollToItem, 0.0f);
			}
			else
			{
				ScrollList.ScrollListTo(0.0f);
			}
			
			
			// Shows a notification every 25th time the user enters the store.
			GameState.Instance.StoreEntrances++;

            // The count is read back through the save key right after the increment, so the sherpa
            // note shows on the 25th, 50th, 75th entry and so on.
            if (GameState.Instance.GetInt(GameState.SaveKey.StoreEntrances) % 25 == 0)
			{
				GameState.Instance.DisplayInGameNotification(GameState.GameNotification.SherpaNote);
			}
			else if (GameState.Instance.TotalGrubs == 5 && GameState.Instance.GrubNotificationDisplayed == false)
			{
				GameState.Instance.DisplayInGameNotification(GameState.GameNotification.SupplyDropNote);
				GameState.Instance.GrubNotificationDisplayed = true;
			}
			
			// Wallpaper removal runs once per panel lifetime; wallpapersRemoved keeps a second
			// pass from walking the list again.
			if (Application.platform == RuntimePlatform.Android && !wallpapersRemoved && !GameState.NOOK)
			{
				RemoveAllWallpapers();
			}
			
			// The rib item stays listed if it can be bought now or is already owned, so owners can
			// still equip it.
			if (!GameState.Instance.IsRibBuyable && !GameState.Instance.GetBool(GameState.SaveKey.GearRib))
			{
				ScrollList.RemoveItem(RibItem, false);
			}
			
			SessionStats.Instance.UpdateGameFlow(name);
			GC.Collect();
		}
	}
	
	private void OnDisable() 		
	{
		// Unsubscribing is harmless even before any subscription happened, so this runs on the
		// very first disable too.
		IsScrollingToGear = false;
		StoreItem.NotEnoughCoins 	-= OnNotEnoughCoins;
		StoreItem.NotEnoughGrubs 	-= OnNotEnoughGrubs;
		StoreItem.CoinsUpdated 		-= OnCoinsUpdated;
		StoreItem.GrubsUpdated 		-= OnGrubsUpdated;
		StoreItem.GearSelected		-= OnGearSelected;		
		StoreItem.SupplyDropBought	-= OnSupplyDropBought;	
		StoreItem.LevelBought		-= OnLevelBought;
		
		// The first disable is the initial setup pass, so saving is skipped there; isInitialized
		// is set only after that check.
		if (isInitialized)
		{
			GameState.Instance.WriteSaveDataToMemCard();
		}
		
		isInitialized = true;
	}
	
	
	/// <summary>Update the coin text UI when the number of coins changes.
	/// It is intended to be a general system.</summary>
	private void OnCoinsUpdated()
	{
		// "n0" adds group separators with no decimals, e.g. 12345 shows as "12,345" in an en-US
		// culture.
		CoinText.Text = GameState.Instance.Coins.ToString("n0");
	}

    private void OnGrubsUpdated()
    {
        GrubText.Text = GameState.Instance.GrubCount.ToString();
    }
	
	
	// Any initial state that requires the coin count to be initialized.
	private void Start()
	{		
		OnCoinsUpdated();
	}
	
	/// <summary>This is invoked by any StoreItem object that does not have enough coins to buy its object.<summary>
	private void OnNotEnoughCoins()
	{
		MoreCoinsPopup.localPosition = new Vector3(0, 1, -7);
		SessionStats.Instance.UpdateGameFlow("Not Enough Coins Popup");
		
	}
	
	/// <summary>Confirmed More Coins.</summary>
	private void OnMoreCoinsConfirmed()
	{
		MoreCoinsPanel.IsScrollingToCoins = true;
		UIPanelManager.instance.BringIn("MoreCoinsPanel");
	}

	/// <summary>Cancelled More Coins.</summary>
	private void OnMoreCoinsCancelled()
	{
		MoreCoinsPopup.localPosition = new Vector3(1000, 1000, 1000);
	}
	
	
	/// <summary>This is invoked by any StoreItem object that does not have enough grubs to buy its object.<summary>
	private void OnNotEnoughGrubs()
	{
		MoreGrubsPopup.localPosition = new Vector3(0, 1, -7);
		SessionStats.Instance.UpdateGameFlow("Not Enough Grubs Popup");
	}
	
	/// <summary>Confirmed More Grubs.</summary>
	private void OnMoreGrubsConfirmed()
	{
        // Grub shortfalls also open the coin panel, but unlike OnMoreCoinsConfirmed they don't
        // request scrolling to the coin items.
        UIPanelManager.instance.BringIn("MoreCoinsPanel");
	}

	/// <summary>Cancelled More Grubs.</summary>
	private void OnMoreGrubsCancelled()
	{
		MoreGrubsPopup.localPosition = new Vector3(1000, 1000, 1000);
	}

	
	/// <summary>Remove the popup,.</summary>
	private void OnDownloadPopupDismissed()
	{
		DownloadFinishedPopup.transform.localPosition = new Vector3(10000, 10000, 10000);
	}
	
	
	// This should intercept a toggle command.  If the item is already selected and is not the last gear selected, then toggle it off.
	// If the gear that was clicked is the last gear selected, and has been equipped slot 0, then bring the popup so the user can replace it.
	/// <summary>for handling gear selection.</summary>
	private void OnGearSelected(StoreItem.Gear gear)
	{
		// A gear already in either slot is toggled off; new gear fills slot 0 first, then slot 1,
		// and only when both are full does the replace popup appear.
		if (GameState.Instance.GetGearAtIndex(0) == gear)
		{
			// toggle this gear off by changing it to None.
			GameState.Instance.SetGearAtIndex(0, StoreItem.Gear.None);
		}
		else if (GameState.Instance.GetGearAtIndex(1) == gear)
		{
			// toggle this gear off by changing it to None.
			GameState.Instance.SetGearAtIndex(1, StoreItem.Gear.None);
		}
		else if (GameState.Instance.GetGearAtIndex(0) == StoreItem.Gear.None)
		{
			StoreItem.LastGearSelected = gear;
			GameState.Instance.SetGearAtIndex(0, StoreItem.LastGearSelected);
		}
		else if (GameState.Instance.GetGearAtIndex(1) == StoreItem.Gear.None)
		{
			StoreItem.LastGearSelected = gear;
			GameState.Instance.SetGearAtIndex(1, StoreItem.LastGearSelected);
		}
		else
		{
			// The popup names the gear just selected: the item set NameOfLastGearSelected and
			// FireEventGearSelected set LastGearSelected before this runs.
			GearEquipText.Text = Localization.instance.Get("LevelSelectPanel.EquipText").Replace("%N", StoreItem.NameOfLastGearSelected);
			
			// Set our gear slot objects appropriately:
			int slot0GearIndex = (int)GameState.Instance.GetGearAtIndex(0) - 1;
			int slot1GearIndex = (int)GameState.Instance.GetGearAtIndex(1) - 1;

			// Question marks are reset to the slot markers first and then moved away only for
			// slots whose gear icon is found in the loop.
			QuestionIcons[0].transform.localPosition = IconMarkers[0].localPosition;
			QuestionIcons[1].transform.localPosition = IconMarkers[1].localPosition;
			
			for (int i = 0; i < GearIcons.Length; i++)
			{
				if (i == slot0GearIndex)
				{
					QuestionIcons[0].transform.localPosition = new Vector3(1000, 0, 0);
					// Equipped icons are reparented under the slot marker so a zero local position
					// centres them in that slot.
					GearIcons[i].transform.parent = IconMarkers[0].transform;
					GearIcons[i].transform.localPosition = Vector3.zero;
				}
				else if (i == slot1GearIndex)
				{
					QuestionIcons[1].transform.localPosition = new Vector3(1000, 0, 0);
					GearIcons[i].transform.parent = IconMarkers[1].transform;
					GearIcons[i].transform.localPosition = Vector3.zero;
				}
				else	// Put it off screen!
				{
					// Unequipped icons go back under the markers' shared parent before being
					// pushed off-screen, undoing any earlier reparenting.
					GearIcons[i].transform.parent = IconMarkers[0].transform.parent;
					GearIcons[i].transform.localPosition = new Vector3(1000, 0, 0);
				}
			}
			
			GearPopup.localPosition = new Vector3(0, 1, -7);
		}
	}
	
	// Middle panel pressed.
	private void OnSlot0Pressed()
	{
		// The slot is overwritten with LastGearSelected, and the change event fires so every item
		// redraws its equipped state.
		GameState.Instance.SetGearAtIndex(0, StoreItem.LastGearSelected);
		StoreItem.FireEventItemChanged();
		OnGearItemAnimationComplete();
	}
	
	// Right panel pressed.
	private void OnSlot1Pressed()
	{
		GameState.Instance.SetGearAtIndex(1, StoreItem.LastGearSelected);
		StoreItem.FireEventItemChanged();
		OnGearItemAnimationComplete();
	}
	
	private void OnCancelGearPopupPressed()
	{
		OnGearItemAnimationComplete();
	}
	
	private void OnGearItemAnimationComplete()
	{
		GearPopup.localPosition = new Vector3(1000, 1000, 1000);
	}
	
	/// <summary>Send the spin animation to the SupplyDropPopup object.</summary>
	private void OnSupplyDropBought()
	{
		AudioMgr.Instance.PlayAtVolume(SupplyDropOpenClip, 1);
		
		SupplyDropPopup.localPosition = new Vector3(0, 1, -7);
		SupplyDropPopup.gameObject.SendMessage("startSpin");
		
		if (SupplyDropCrate)
		{
			// The default material is captured before the swap so the tween's completion callback
			// can restore it.
			Material defaultCrateMaterial = SupplyDropCrate.GetComponent<Renderer>().material;

			// for the crate material shrink animation..
			Renderer crateRenderer = SupplyDropCrate.GetComponent<Renderer>();
			crateRenderer.material = SupplyDropCrateWhiteMat;
		
			// The crate starts at 0.2 scale and eases with overshoot to 1 over 0.125 seconds;
			// time-scale independence keeps it moving if the game is paused.
			float initialScale = 0.2f;
			SupplyDropCrate.transform.localScale = new Vector3(initialScale, initialScale, initialScale);
			// And then animate it to look like it's popping it open..
			TweenConfig cfg = new TweenConfig().
					scale( new Vector3(1, 1, 1), false).
					setEaseType(EaseType.BackOut).
					setUpdateType(UpdateType.TimeScaleIndependentUpdate).
					onComplete((d) =>{ 
						SupplyDropCrate.GetComponent<Renderer>().material = defaultCrateMaterial;
					});
			Go.to(SupplyDropCrate.transform, 0.125f, cfg);
		}
	}
	
	
	private void OnCancelSupplyDropPopupPressed()
	{
		// This only asks the popup to stop spinning; the popup is moved away later by
		// CloseSupplyDrop.
		SupplyDropPopup.gameObject.SendMessage("requestStop");
	}
	
	/// <summary>Moves the supply drop popup out of sight.</summary>
	private void CloseSupplyDrop()
	{
		SupplyDropPopup.gameObject.transform.localPosition = new Vector3(1000, 1000, 1000);		
	}
	
	/// <summary>Called when Sherpa's purchase is complete.</summary>
	private void OnLevelBought()
	{
		SherpaPopup.localPosition = new Vector3(0, 1, -7);
		SherpaScript.Show();
		SessionStats.Instance.OnSherpaUsed();
	}
	
	/// <summary>This is a callback for the sherpa popup.</summary>
	private void OnCancelSherpaPopupPressed()
	{
		SherpaPopup.localPosition = new Vector3(1000, 1000, 1000);		
	}
	
	
	// <summary>This is the callback function for the back button from the purchase panel.</summary>
	private void OnBackPressed()
	{
		UIPanelManager.instance.BringIn("LevelSelectPanel");
	}
	
	// <summary>buy more coins button.</summary>
	private void OnMoreCoinsPressed()
	{
		UIPanelManager.instance.BringIn("MoreCoinsPanel");
	}
	
	private int _currentTab;
	
	[SerializeField]
	private List<GameObject> _tabs;
	
	// <summary>Scroll to the powerups on the scroll list.</summary>
	private void OnPowerupPressed()
	{
		UpdateTabs(0);
		// Each tab jumps to a fixed normalised scroll position, so the values must follow any
		// change to the item order or count in the list.
		ScrollList.ScrollPosition = 0.095f;
	}
	
	// <summary>Scroll to the utilities on the scroll list.</summary>
	private void OnUtilitiePressed()
	{
		UpdateTabs(1);
		ScrollList.ScrollPosition = 0.185f;
	}
	
	// <summary>Scroll to the gear on the scroll list.</summary>
	private void OnGearPressed()
	{
		UpdateTabs(2);
		ScrollList.ScrollPosition = 0.334f;
	}
	
	// <summary>Scroll to the characters on the scroll list.</summary>
	private void OnCharacterPressed()
	{
		UpdateTabs(3);
		ScrollList.ScrollPosition = 0.505f;
	}
	
	// <summary>Scroll to the flags on the scroll list.</summary>
	private void OnFlagPressed()
	{
		UpdateTabs(4);
		ScrollList.ScrollPosition = 0.719f;
	}
	
	private void UpdateTabs(int newTab)
	{
		// Reselecting the current tab does nothing, so it isn't tweened twice.
		if (newTab == _currentTab)
			return;
		
		for (int i = 0; i < _tabs.Count; i++)
		{
			// The old tab shrinks back to 1 and the new one grows to 2; OnEnable resets _currentTab
			// to -1.
			if (i == _currentTab)
			{ // make popped
				TweenConfig cfg = new TweenConfig().scale(new Vector3(1f, 1f, 1f), false);
				Go.to(_tabs[i].transform, 0.125f, cfg);
			}
			else if (i == newTab)
			{ // make push
				TweenConfig cfg = new TweenConfig().scale(new Vector3(2f, 2f, 2f), false);
				Go.to(_tabs[i].transform, 0.125f, cfg);
			}
		}
		_currentTab = newTab;
	}

	private void RemoveAllWallpapers()
	{
		// After removing item i the index is decremented so the next item, which shifts into slot
		// i, is not skipped.
		for (int i = 0; i < ScrollList.Count; i++)
		{
			IUIListObject obj = ScrollList.GetItem(i);

			StoreItem storeItem = obj.gameObject.GetComponent<StoreItem>();
			if (storeItem && storeItem.Type == StoreItem.ItemType.Wallpaper)
			{
				ScrollList.RemoveItem(i, true);
				i--;
			}
			// also remove the wallpaper header
			if (storeItem == null)
			{
				SpriteText wallPaperHeader = obj.gameObject.GetComponent<SpriteText>();
				// The header is found by its exact displayed text, so localising or renaming it
				// would leave it in the list.
				if (wallPaperHeader && wallPaperHeader.Text == "WALLPAPERS")
				{
					ScrollList.RemoveItem(i, true);
					i--;
				}
			}
		}
		wallpapersRemoved = true;
	}
}
