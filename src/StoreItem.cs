/*
 * Runs one store entry: it reads the item's saved state from GameState through SaveKey, lays out
 * its labels, meter fills and equipped marker, and turns taps into purchases, equips or character
 * switches. Taps arrive at OnInput, which Start registers on a child UIActionBtn. OnInput chooses
 * coins or grubs from the tap's x position, acts according to Type, and then calls
 * UpdateButtonState. Purchases go through buyItem, which deducts currency, writes GameState, fires
 * the static events and finally ItemChanged. Every enabled StoreItem listens to ItemChanged, so a
 * change made by one item refreshes all enabled items.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoreItem : MonoBehaviour
{
	// Public Members

	public enum ItemType
	{
		PowerUp,
		Utility,
		Character,
		Wallpaper,
		Gear,
		Flag,
		LevelUp,
		SupplyDrop,
		Coins,
		Grubs,
		
		FBCreditItemPurchase,
		FBCreditGearPurchase,
	}

	public enum Utility
	{
		None = 0,
		Chopper,
		SuperChopper,
		Paraglider,
		SuperParaglider,
		SpiritOfAdventure,	// Red Rope
		Hercules,			// Magnet
		Hatchet,			// Hatchet
	}

	public enum Gear
	{
		/// <summary>
		/// None is also the starting value of LastGearSelected, which it keeps until a gear
		/// selection is fired with a listener present.
		/// </summary>
		None = 0,
		CoinCounter,
		ConstructionHat,
		HikingBoots,
		Toboggan,
		Flare,
		GPS,
		MiningCart,
		Kayak,
		TreasureMap,
		MarathonNumber,
		RocketShoes,
		SquirrelSuit,
		Rib,
	}
	
	/// <summary>
	/// Localization key; ItemName resolves it on each read.
	/// </summary>
	public string ItemNameKey;
	/// <summary>
	/// GameState key for this item's state. It holds an int level for PowerUp, an int count for
	/// Utility and SupplyDrop, and an ownership bool for Character, Wallpaper, Gear and Flag.
	/// </summary>
	public GameState.SaveKey SaveKey;
	public ItemType Type;
	/// <summary>
	/// Coin price. PowerUp overwrites it from MeterCosts in Start and after each upgrade. LevelUp
	/// and SupplyDrop overwrite it with a grub price in UpdateButtonState.
	/// </summary>
	public int Cost;
	/// <summary>
	/// Price used by buyItem(false). UpdateButtonState shows it only when it is nonzero.
	/// </summary>
	public int GrubCost;

	public SpriteText DescriptionText;
	public SpriteText PriceText;
	public SpriteText GrubPriceText;
	public SpriteText UpgradeText;
	public SpriteText UtilityCountText;

	public GameObject MeterBG;
	/// <summary>
	/// One fill per upgrade level. Its length, through fillPositions, is also the highest PowerUp
	/// level.
	/// </summary>
	public GameObject[] MeterFills;

	public MeshRenderer ButtonRenderer;

	public AudioClip SndBuy;
	public AudioClip SndGrubBuy;
	public AudioClip SndSelect;

	public AudioClip VoSweet;

	public GameObject EquippedSprite;
	public GameObject Icon;
	public int SupplyDropWeightOffset;
	public GameObject SplitBuyBar;
	public GameObject LongBuyBar;
	
	public string ItemName { get { return Localization.instance.Get(ItemNameKey); } }
	/// <summary>
	/// Cost plus offset; for example a cost of 500 with an offset of -100 gives a weight of 400.
	/// </summary>
	public int SupplyDropWeight { get { return Cost + SupplyDropWeightOffset; } }

	/// <summary>
	/// Updated only inside FireEventGearSelected, and only when GearSelected has listeners.
	/// </summary>
	public static Gear LastGearSelected = Gear.None;
	/// <summary>
	/// Set to the localized ItemName when owned gear is tapped or new gear is bought.
	/// </summary>
	public static string NameOfLastGearSelected = string.Empty;

	public delegate void ItemEventHandler();
	public static event ItemEventHandler CoinsUpdated;
	public static event ItemEventHandler GrubsUpdated;
	public static event ItemEventHandler ItemChanged;
	public static event ItemEventHandler NotEnoughCoins;
	public static event ItemEventHandler NotEnoughGrubs;

	public delegate void GearEventHandler(Gear gear);
	public static event GearEventHandler GearSelected;

	public static event ItemEventHandler SupplyDropBought;

	public static event ItemEventHandler LevelBought;

	public static event ItemEventHandler DownloadingWallpaper;
	
	/// <summary>
	/// The null checks are needed because invoking an event with no listeners throws
	/// NullReferenceException.
	/// </summary>
	public static void FireEventCoinsUpdated() { if( CoinsUpdated != null ) CoinsUpdated(); }
	public static void FireEventGrubsUpdated() { if( GrubsUpdated != null ) GrubsUpdated(); }

	public static void FireEventItemChanged() 
	{ 
		if( ItemChanged != null ) ItemChanged(); 
	}

	public static void FireEventNotEnoughCoins() { if( NotEnoughCoins != null ) NotEnoughCoins(); }
	public static void FireEventNotEnoughGrubs() { if( NotEnoughGrubs != null ) NotEnoughGrubs(); }

	/// <summary>
	/// The save key is mapped to a Gear value, and LastGearSelected is updated, only when someone
	/// listens; with no listener both steps are skipped.
	/// </summary>
	public static void FireEventGearSelected( GameState.SaveKey saveKey ) 
	{ 
		if( GearSelected != null ) 
		{
			Gear gear = SaveKeyStoreItemMap.GetGearBySaveKey( saveKey );
			LastGearSelected = gear;
			GearSelected( gear ); 
		}
	}

	public static void FireEventSupplyDropBought() { if( SupplyDropBought != null ) SupplyDropBought(); }
	public static void FireEventLevelBought() { if( LevelBought != null ) LevelBought(); }
	public static void FireEventDownloadingWallpaper() { if( DownloadingWallpaper != null ) DownloadingWallpaper(); }
	
	// Static Members
	static public int[]	MeterCosts = { 250, 1000, 2500, 5000, 7500, 10000, 12500, 15000, 17500, 20000, 999999 };

	/// <summary>
	/// Each array is indexed by the current upgrade level, so the 11 entries cover levels 0 through
	/// 10. The level read from GameState must stay in that range, or the lookup in
	/// UpdateButtonState throws.
	/// </summary>
	static public Dictionary<GameState.SaveKey, string[]> PowerUpDescriptions = new Dictionary<GameState.SaveKey, string[]>()
	{
		{ GameState.SaveKey.MegaCoinLevel,
			new []
			{
				"StorePanel.MegaCoin.01",
				"StorePanel.MegaCoin.02",
				"StorePanel.MegaCoin.03",
				"StorePanel.MegaCoin.04",
				"StorePanel.MegaCoin.05",
				"StorePanel.MegaCoin.06",
				"StorePanel.MegaCoin.07",
				"StorePanel.MegaCoin.08",
				"StorePanel.MegaCoin.09",
				"StorePanel.MegaCoin.10",
				"StorePanel.MegaCoin.11",
			}
		},
		{ GameState.SaveKey.CoinMagnetLevel,
			new []
			{
				"StorePanel.CoinMagnet.01",
				"StorePanel.CoinMagnet.02",
				"StorePanel.CoinMagnet.02",
				"StorePanel.CoinMagnet.02",
				"StorePanel.CoinMagnet.03",
				"StorePanel.CoinMagnet.02",
				"StorePanel.CoinMagnet.02",
				"StorePanel.CoinMagnet.02",
				"StorePanel.CoinMagnet.02",
				"StorePanel.CoinMagnet.04",
				"StorePanel.CoinMagnet.05",
			}
		},
		{ GameState.SaveKey.BoostLevel,
			new []
			{
				"StorePanel.BoostLevel.01",
				"StorePanel.BoostLevel.02",
				"StorePanel.BoostLevel.03",
				"StorePanel.BoostLevel.04",
				"StorePanel.BoostLevel.05",
				"StorePanel.BoostLevel.06",
				"StorePanel.BoostLevel.07",
				"StorePanel.BoostLevel.08",
				"StorePanel.BoostLevel.09",
				"StorePanel.BoostLevel.10",
				"StorePanel.BoostLevel.11",
			}
		},
		{ GameState.SaveKey.CoinValueLevel, 
			new []
			{
				"StorePanel.CoinLevel.01",
				"StorePanel.CoinLevel.02",
				"StorePanel.CoinLevel.03",
				"StorePanel.CoinLevel.04",
				"StorePanel.CoinLevel.05",
				"StorePanel.CoinLevel.06",
				"StorePanel.CoinLevel.07",
				"StorePanel.CoinLevel.08",
				"StorePanel.CoinLevel.09",
				"StorePanel.CoinLevel.10",
				"StorePanel.CoinLevel.11",
			}
		},
	};

	// Private Members
	private int				counter;
	/// <summary>
	/// Rest positions of the meter fills, captured in Start. UpdateButtonState and OnInput also use
	/// the array length as the maximum level.
	/// </summary>
	private Vector3[]		fillPositions;
	/// <summary>
	/// Unity calls OnEnable before Start. This flag keeps that first OnEnable from refreshing
	/// before Start has built fillPositions and set Cost.
	/// </summary>
	private bool			hasBeenInitialized = false;

	void OnEnable()
	{
		// Subscribes to the shared static event, so any item's change refreshes this one while it
		// is enabled.
		ItemChanged += OnItemChanged;

		if( hasBeenInitialized )
			UpdateButtonState();
	}

	void OnDisable()
	{
		// Unsubscribing keeps disabled or destroyed items out of the static event's invocation
		// list.
		ItemChanged -= OnItemChanged;
	}

	// Use this for initialization
	void Start()
	{
		UIActionBtn button = GetComponentInChildren<UIActionBtn>(); // this object should have a collider for this to work
		// Every tap on the child button reaches OnInput.
		button.AddInputDelegate( OnInput );

		if( Type == ItemType.PowerUp )
		{
			// The next upgrade price is looked up by the stored level. For example, level 3 gives
			// MeterCosts[3], which is 5000.
			Cost = MeterCosts[GameState.Instance.GetInt( SaveKey )];

			// Fills are captured before the first UpdateButtonState, which needs this array.
			fillPositions = new Vector3[MeterFills.Length];
			for( int i=0;i<fillPositions.Length;++i )
			{
				fillPositions[i] = MeterFills[i].transform.localPosition;
			}
		}

		hasBeenInitialized = true;
		UpdateButtonState();
	}

	/// <summary>
	/// For Character, Gear and Flag, swaps the two buy bars by depth. An owned item puts the long
	/// bar at z -1 and pushes the split bar to -50; an unowned item does the reverse, with the
	/// split bar at -2. OnInput tests the split bar's z against -45 to tell which bar is in front.
	/// </summary>
	void ShowCorrectButtons()
	{
		switch( Type )
		{
			case ItemType.Utility:
				break;
			
			case ItemType.Character:
			case ItemType.Gear:
			case ItemType.Flag:
				float longBarZ = 0.0f;
				float splitBarZ = 0.0f;

				if( counter == 1 ) //already bought
				{
					longBarZ = -1.0f;
					splitBarZ = -50.0f;
				}
				else
				{
					longBarZ = -50.0f;
					splitBarZ = -2.0f;
				}
				
				LongBuyBar.transform.localPosition = new Vector3( LongBuyBar.transform.localPosition.x,
				                                                  LongBuyBar.transform.localPosition.y,
				                                                  longBarZ );
				
				SplitBuyBar.transform.localPosition = new Vector3( SplitBuyBar.transform.localPosition.x,
				                                                   SplitBuyBar.transform.localPosition.y,
				                                                   splitBarZ );
				break;
			default:
				break;
		}
	}
	
	private void UpdateButtonState()
	{
		// Items keyed by CurrentFlag get no refresh at all, including bar layout and grub price.
		if (SaveKey == GameState.SaveKey.CurrentFlag)
			return;
		
		switch( Type )
		{
			case ItemType.PowerUp:
				counter = GameState.Instance.GetInt( SaveKey );
				
				// The description is picked by the current level, so level 0 uses the first key of
				// this item's array.
				DescriptionText.Text = Localization.instance.Get(PowerUpDescriptions[SaveKey][counter]);

				//PowerUp's State is Max
				if( counter < fillPositions.Length )
				{
					UpgradeText.Text = Localization.instance.Get("StorePanel.Upgrade");
					PriceText.Text = MeterCosts[counter].ToString("n0");
				}
				else
				{
					UpgradeText.Text = Localization.instance.Get( "StorePanel.FullyUpgraded" );
					Vector3 localPos = PriceText.transform.localPosition;
					localPos.z = 10f;
					PriceText.transform.localPosition = localPos;
				}
				
				// Fills below the level sit at their rest position, and the others are moved to z
				// 10. For example, level 3 with 5 fills keeps fills 0 to 2 in place and moves
				// fills 3 and 4.
				for( int i=0;i<fillPositions.Length;++i )
				{
					if( i < counter )
					{
						MeterFills[i].transform.localPosition = fillPositions[i];
					}
					else
					{
						Vector3	localPos = fillPositions[i];
						localPos.z = 10f;
						MeterFills[i].transform.localPosition = localPos;
					}
				}
				break;
				
			case ItemType.Utility:
				counter = GameState.Instance.GetInt ( SaveKey );
				
				// Unity's object-to-bool conversion makes this true when no split bar is assigned,
				// so only such items get the single-use label.
				if( SplitBuyBar == false )
				{
					UpgradeText.Text = Localization.instance.Get( "StorePanel.SingleUse" );
				}
				
				PriceText.Text = Cost.ToString("n0");
				UtilityCountText.Text = counter.ToString();
				
				break;
				
			case ItemType.Character:
				// The ownership bool is turned into 0 or 1 so that OnInput can test counter the
				// same way for every owned-or-not type.
				counter = GameState.Instance.GetBool( SaveKey ) ? 1 : 0;
				Vector3 equippedSpritePos = Vector3.zero;
				if( EquippedSprite != null )
				{
					equippedSpritePos = EquippedSprite.transform.localPosition;
				}
				
				if( counter == 1 )
				{
					Vector3	localPos = PriceText.transform.localPosition;
					localPos.z = 10f;
					PriceText.transform.localPosition = localPos;
					
					// The stored key is converted to a character index and compared with the
					// active character. The active character gets the Active label and its marker
					// at z -2; any other owned character gets Activate and its marker at z 5.
					int characterIndex = GameState.GetCharacterIndex ( SaveKey );
					if( GameState.Instance.CurrentCharacter == characterIndex ) //this character is being used
					{
						UpgradeText.Text = Localization.instance.Get ("StorePanel.Active");
						
						equippedSpritePos.z = -2f;
					}
					else //this character is owned
					{
						UpgradeText.Text = Localization.instance.Get ( "StorePanel.Activate" );
						
						equippedSpritePos.z = 5f;
					}
				}
				else
				{
					UpgradeText.Text = Localization.instance.Get ( "StorePanel.Unlock" );
					
					PriceText.Text = Cost.ToString("n0");
					
					equippedSpritePos.z = 5f;
				}
				
				if( EquippedSprite != null )
				{
					EquippedSprite.transform.localPosition = equippedSpritePos;
				}
				break;
				
			case ItemType.Wallpaper:
				counter = GameState.Instance.GetBool( SaveKey ) ? 1 : 0;
				
				if( counter == 1 )
				{
					UpgradeText.Text = Localization.instance.Get( "StorePanel.Download" );
					Vector3	localPos = PriceText.transform.localPosition;
					localPos.z = 10f;
					PriceText.transform.localPosition = localPos;
				}
				else
				{
					UpgradeText.Text = Localization.instance.Get( "StorePanel.Unlock" );
					PriceText.Text = Cost.ToString("n0");
				}
				break;
				
			case ItemType.Gear:
				counter = GameState.Instance.GetBool( SaveKey ) ? 1 : 0;
				Vector3 equippedSpritePos2 = Vector3.zero;			//needs to be scoped outside otherwise will be 0
				if( EquippedSprite != null )
				{
					equippedSpritePos2 = EquippedSprite.transform.localPosition;
				}
					
				if( counter == 1 )
				{
					Vector3	localPos = PriceText.transform.localPosition;
					localPos.z = 10f;
					PriceText.transform.localPosition = localPos;
					
					// Ownership comes from the bool key, but equipped state is asked of GameState
					// by Gear value.
					StoreItem.Gear gear = SaveKeyStoreItemMap.GetGearBySaveKey( SaveKey );
					if( GameState.Instance.IsGearEquipped( gear ) )
					{
						UpgradeText.Text = Localization.instance.Get( "StorePanel.Unequip" );
						
						equippedSpritePos2.z = -2f;
					}
					else
					{
						UpgradeText.Text = Localization.instance.Get( "StorePanel.Equip" );
						
						equippedSpritePos2.z = 5f;
					}
				}
				else
				{
					equippedSpritePos2.z = 5f;
					
					// Unowned GearRib gets its own label and no price text; tapping it opens
					// MoreCoinsPanel instead of buying.
					if( SaveKey == GameState.SaveKey.GearRib )
					{
						UpgradeText.Text = Localization.instance.Get( "StorePanel.PurchaseRib" );
					}
					else
					{
						UpgradeText.Text = Localization.instance.Get( "StorePanel.Purchase" );
						
						PriceText.Text = Cost.ToString("n0");
					}
				
				}
				
				if( EquippedSprite != null )
				{
					EquippedSprite.transform.localPosition = equippedSpritePos2;
				}
				break;
				
			case ItemType.Flag:
				counter = GameState.Instance.GetBool( SaveKey ) ? 1 : 0;
				Vector3 equippedSpritePos3 = Vector3.zero;
				if( EquippedSprite != null )
				{
					equippedSpritePos3 = EquippedSprite.transform.localPosition;
				}
				
				if( counter == 1 )
				{
					Vector3	localPos = PriceText.transform.localPosition;
					localPos.z = 10f;
					PriceText.transform.localPosition = localPos;
					
					// A flag counts as equipped when GameState's current flag equals this item's
					// key.
					if( GameState.Instance.CurrentFlag == SaveKey )
					{
						UpgradeText.Text = Localization.instance.Get ( "StorePanel.Equipped" );
						
						equippedSpritePos3.z = -2f;
					}
					else
					{
						UpgradeText.Text = Localization.instance.Get( "StorePanel.Equip" );
						
						equippedSpritePos3.z = 5f;
					}
				}
				else
				{
					UpgradeText.Text = Localization.instance.Get( "StorePanel.Purchase" );
					
					equippedSpritePos3.z = 5f;
					
					PriceText.Text = Cost.ToString("n0");
				}
				
				if( EquippedSprite != null )
				{
					EquippedSprite.transform.localPosition = equippedSpritePos3;
				}
				break;
				
			case ItemType.LevelUp:
				// Level 75 is the cap, and OnInput checks the same value.
				if( GameState.Instance.CurrentLevel < 75 )
				{
					// Cost is 1 + round((level + 1) / 75). Level 0 gives 1/75, which rounds to 0,
					// so the price is 1 grub. Level 37 gives 38/75 ≈ 0.507, which rounds to 1, so
					// the price is 2. Levels 0 to 36 cost 1 grub and levels 37 to 74 cost 2.
					float levelCostRatio = ((float)GameState.Instance.CurrentLevel + 1.0f) / 75.0f;
					Cost = 1 + Mathf.RoundToInt( levelCostRatio * 1.0f );

					UpgradeText.Text = Localization.instance.Get( "StorePanel.PurchaseLevel" );
					
					// Singular label for a price of 1, plural otherwise.
					string cost = Cost <= 1 ? Localization.instance.Get( "Generic.Grub" ) : Localization.instance.Get( "Generic.Grubs" );

					PriceText.Text = Cost.ToString("n0") + " " + cost;
				}
				else
				{
					UpgradeText.Text = Localization.instance.Get( "StorePanel.PurchaseLevelMax" );
					
					Vector3	localPos = PriceText.transform.localPosition;
					localPos.z = 10f;
					PriceText.transform.localPosition = localPos;
				}
				break;

			case ItemType.SupplyDrop:
				// A supply drop always costs one grub here, whatever the Inspector value.
				Cost = 1;
				
				UpgradeText.Text = Localization.instance.Get( "StorePanel.PurchaseSupplyDrop" );
				
				PriceText.Text = Cost.ToString("n0") + " " + Localization.instance.Get( "Generic.Grub" ); 
				break;
				
			default:
				break;
		}
		
		// Runs only when both bars are assigned, since ShowCorrectButtons moves both.
		if( SplitBuyBar && LongBuyBar )
		{
			ShowCorrectButtons();
		}
		
		if( GrubPriceText != null && GrubCost != 0 )
		{
			GrubPriceText.Text = GrubCost.ToString( "n0" );
		}
	}
	
	public void OnInput( ref POINTER_INFO ptr )
	{
		// Only taps act; any other pointer event is ignored.
		if( ptr.evt != POINTER_INFO.INPUT_EVENT.TAP )
		{
			return;
		}
		
		bool buyWithCoins = true;
			
		// A tap with x between 0.3 and 0.86, while a split bar exists and sits in front (z above
		// -45), does nothing. With the long bar in front, such a tap goes through as a coin
		// purchase.
		if( ptr.ray.origin.x > 0.3f && ptr.ray.origin.x < 0.86f && SplitBuyBar ) 
		{
			//split bar is showing || buy with coins
			if( SplitBuyBar.transform.localPosition.z > -45.0f )
			{
				return;
			}
		}
		
		// When a split bar exists, a tap beyond x 0.86 pays with grubs. PowerUp, LevelUp and
		// SupplyDrop ignore this choice.
		if( ptr.ray.origin.x > 0.86f && SplitBuyBar )
		{
			buyWithCoins = false;
		}
			
		switch( Type )
		{
			// PowerUps are always paid in coins at Cost. Reaching the fill count means fully
			// upgraded, so the tap does nothing.
			case ItemType.PowerUp:
				//PowerUp's State is Max
				if( counter >= fillPositions.Length )
					break;

				if( GameState.Instance.Coins >= Cost )
				{
					//power up was successfully purchased, advance CURRENT LEVEL
					counter += 1;
					// The new level is saved before the coins are deducted.
					GameState.Instance.SetInt( SaveKey, counter );

					// Play Buy Sound
					AudioMgr.Instance.PlayAtVolume( SndBuy );

					//set the corresponding GameState var to the current level. This prevents a save and load
					switch( SaveKey )
					{
						case GameState.SaveKey.MegaCoinLevel:
							GameState.Instance.MegaCoinLevel = counter;
							break;
						case GameState.SaveKey.CoinMagnetLevel:
							GameState.Instance.CoinMagnetLevel = counter;
							break;
						case GameState.SaveKey.BoostLevel:
							GameState.Instance.BoostLevel = counter;
							break;
						case GameState.SaveKey.CoinValueLevel:
							GameState.Instance.CoinValueLevel = counter;
							break;
					}
				
					//Update Objectives
					if( counter == fillPositions.Length )
					{
						GameState.Instance.SetIsObjectiveEarned( GameState.SaveKey.Upgrade0, true );
	
						if( GameState.Instance.MegaCoinLevel 	== fillPositions.Length &&
							GameState.Instance.CoinMagnetLevel 	== fillPositions.Length &&
							GameState.Instance.BoostLevel 		== fillPositions.Length &&
							GameState.Instance.CoinValueLevel	== fillPositions.Length )
						{
							GameState.Instance.SetIsObjectiveEarned( GameState.SaveKey.Upgrade1, true );
						}	
					}
				
					//update meter counter vars
					GameState.Instance.Coins -= Cost;

					// The next price is looked up at the new level. At the top level this index
					// equals the fill count, so MeterCosts needs an entry there; its 11 entries
					// cover up to 10 fills.
					Cost = MeterCosts[counter];
					FireEventCoinsUpdated();
				}
				else
				{
					// When coins are short, the green gift bag pops up first if it has not been
					// drawn, then the overflow bag. NotEnoughCoins fires only after both have been
					// drawn.
					if( !GameState.Instance.IsDrawGreen )
					{
						GameState.PopupGreenGiftBag( -21.0f );
					}
					else if( !GameState.Instance.IsDrawOverflow )
					{
						GameState.PopupOverflowGiftBag( -21.0f );
					}
					else
					{
						FireEventNotEnoughCoins();
					}
				}
				break;
				
			case ItemType.Utility:
				buyItem( buyWithCoins );
				
				break;
				
			case ItemType.Character:
				// counter is whatever the last UpdateButtonState read; 0 means not owned.
				if( counter == 0 ) //character has not been purchased yet
				{
					buyItem( buyWithCoins );
				}
				else //character has been purchased, toggle its state
				{
					int characterIndex = GameState.GetCharacterIndex ( SaveKey );
					GameState.Instance.CurrentCharacter = characterIndex;
					
					// Swaps the adventurer mesh for the newly selected character's prefab.
					StartCoroutine(LoadCharacter());
		
					// Character index 6 also plays the VoSweet voice clip, on top of the select
					// sound.
					if( GameState.Instance.CurrentCharacter == 6 )
					{
						AudioMgr.Instance.PlayAtVolume( VoSweet );
					}
			
					AudioMgr.Instance.PlayAtVolume( SndSelect );
				
					FireEventItemChanged();
				}
				
				break;
								
			case ItemType.Gear:
				if( counter == 0 ) //Gear has not been purchased yet
				{
					if( SaveKey == GameState.SaveKey.GearRib )
					{
						// GearRib is never bought here; the tap opens MoreCoinsPanel.
						UIPanelManager.instance.BringIn( "MoreCoinsPanel" );
					}
					else
					{
						buyItem( buyWithCoins );
					}
				}
				else //Gear has been purchased, toggle its state
				{
					// The item only records the name and fires events. Any change to equipped
					// state is left to GearSelected listeners.
					NameOfLastGearSelected = ItemName;
					FireEventGearSelected( SaveKey );
					FireEventItemChanged();
				}
				
				break;
				
			case ItemType.Flag:
				if( counter == 0 ) //the flag is not owned
				{
					buyItem ( buyWithCoins );
				}
				else //already owned flag, just switch it out
				{
					// ItemChanged refreshes every enabled item, so the previously current flag
					// goes back to showing Equip.
					GameState.Instance.CurrentFlag = SaveKey;					
					FireEventItemChanged();
				}
				break;
			case ItemType.LevelUp:
				// At level 75 a tap does nothing and fires no event. Below it, short grubs fire
				// NotEnoughGrubs.
				if( GameState.Instance.CurrentLevel < 75 && GameState.Instance.GrubCount >= Cost )
				{
					GameState.Instance.CurrentLevel += 1;
					GameState.Instance.GrubCount -= Cost;
					AudioMgr.Instance.PlayAtVolume( SndGrubBuy );
					FireEventGrubsUpdated();
					FireEventItemChanged();
					FireEventLevelBought();
				}
				else if ( GameState.Instance.CurrentLevel < 75 )
				{
					FireEventNotEnoughGrubs();
				}
				break;

			case ItemType.SupplyDrop:
				if( GameState.Instance.GrubCount >= Cost )
				{
					// The drop count is incremented, and SupplyDropBought fired, before the grubs
					// are deducted.
					int supDrops = GameState.Instance.GetInt( SaveKey );
					GameState.Instance.SetInt( SaveKey, supDrops+1 );
					FireEventSupplyDropBought();

					GameState.Instance.GrubCount -= Cost;
					FireEventGrubsUpdated();
					
					AudioMgr.Instance.PlayAtVolume( SndGrubBuy );
				}
				else
				{
					FireEventNotEnoughGrubs();
				}

				break;
		}
		
		// Runs after every tap whatever the outcome, so labels and counter always follow
		// GameState.
		UpdateButtonState();
	}
	
	public void buyItemWithCoins()
	{
		// Builds a tap at x 0, which passes both x-range checks, so OnInput pays with coins where
		// the type allows a choice.
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		ptr.ray.origin = new Vector3( 0, 0, 0 );
		OnInput( ref ptr );
	}
	
	public void buyItemWithGrubs()
	{
		// Builds a tap at x 1. This pays with grubs only when SplitBuyBar is assigned; otherwise
		// it falls back to coins.
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		ptr.ray.origin = new Vector3( 1, 0, 0 );
		OnInput( ref ptr );
	}
	
	public bool buyItem( bool _withCoins )
	{
		// The price follows the currency: Cost for coins, GrubCost for grubs.
		return buyItem( _withCoins, ( _withCoins ? Cost : GrubCost ), 1 );
	}

	public bool buyItemFree( int amount )
	{
		// Takes the coin path with a price of 0, so it passes whenever Coins is at least 0. amount
		// matters only for Utility, whose count grows by amount; other types just become owned.
		return buyItem( true, 0, amount );
	}
	
	/// <summary>
	/// Returns true only when the currency check passed. Failure fires the matching not-enough
	/// event or gift-bag popup, and changes no state.
	/// </summary>
	public bool buyItem( bool _withCoins, int _forPrice, int amount = 1 )
	{
		bool bought = false;
		if( _withCoins )
		{
			if( GameState.Instance.Coins >= _forPrice )
			{
				if( Type != ItemType.Utility )
				{
					counter = 1;
					GameState.Instance.SetBool( SaveKey, true );
				}
				else
				{
					// The coin path adds amount to the stored count, re-read from GameState.
					counter = amount + GameState.Instance.GetInt( SaveKey );
					GameState.Instance.SetInt( SaveKey, counter );
				}
				
				GameState.Instance.Coins -= _forPrice;
				FireEventCoinsUpdated();
				AudioMgr.Instance.PlayAtVolume( SndBuy );

				bought = true;
			}
			else
			{
				if( !GameState.Instance.IsDrawGreen )
				{
					GameState.PopupGreenGiftBag( -21 );
				}
				else if( !GameState.Instance.IsDrawOverflow )
				{
					GameState.PopupOverflowGiftBag( -21 );
				}
				else
				{
					FireEventNotEnoughCoins();
				}
			}		
		}
		else
		{
			if( GameState.Instance.GrubCount >= _forPrice )
			{
				if( Type != ItemType.Utility )
				{
					counter = 1;
					GameState.Instance.SetBool( SaveKey, true );
				}
				else
				{
					//when purchasing a utility, increment the item count
					counter++;
					GameState.Instance.SetInt( SaveKey, counter );
				}

				GameState.Instance.GrubCount -= _forPrice;
				FireEventGrubsUpdated();
				AudioMgr.Instance.PlayAtVolume( SndGrubBuy );
				
				bought = true;
			}
			else
			{
				FireEventNotEnoughGrubs();
			}
		}
		
		//Update Objectives
		if( bought )
		{
			switch( Type )
			{
				case ItemType.Gear:
					NameOfLastGearSelected = ItemName;

					++GameState.Instance.TotalGearBought;

					// Achievement Hooks

					if( GameState.Instance.TotalGearBought == 3 || GameState.Instance.TotalGearBought == 6 )
					{
						GameState.Instance.DisplayInGameNotification( GameState.GameNotification.GearNote );
					}

					if( GameState.Instance.TotalGearBought == 6 )
					{
						GameState.Instance.SetIsObjectiveEarned( GameState.SaveKey.GearBought1, true );
					}

					if( GameState.Instance.TotalGearBought >= 10 &&
					    !GameState.Instance.GetIsObjectiveEarned( GameState.SaveKey.GearBought2 ) )
					{
						GameState.Instance.SetIsObjectiveEarned( GameState.SaveKey.GearBought2, true );
					}

					// Newly bought gear fires GearSelected, just as tapping owned gear does.
					FireEventGearSelected( SaveKey );
					break;		

				case ItemType.Flag:
					// A bought flag becomes the current flag straight away.
					GameState.Instance.CurrentFlag = SaveKey;
					break;

				case ItemType.Character:
					int characterIndex = GameState.GetCharacterIndex ( SaveKey );
					GameState.Instance.CurrentCharacter = characterIndex;

					// StartCoroutine needs this component's GameObject active. An inactive panel
					// is activated and moved to (1000, 1000, -1000) for the call, then deactivated
					// again. The coroutine's code up to its first yield runs inside StartCoroutine
					// itself.
					bool activeStorePanel = false;
					if( StorePanel != null && !StorePanel.gameObject.activeSelf )
					{
						StorePanel.gameObject.SetActiveRecursively( true );
						StorePanel.transform.localPosition = new Vector3( 1000, 1000, -1000 );
						activeStorePanel = true;
					}
					StartCoroutine(LoadCharacter());

					if( activeStorePanel )
						StorePanel.gameObject.SetActiveRecursively( false );

					if( GameState.Instance.CurrentCharacter == 6 )
					{
						AudioMgr.Instance.PlayAtVolume( VoSweet );
					}
					break;
				case ItemType.Utility:
					// Only purchases keyed SpiritOfAdventureCount are tallied. Consumables1 is
					// earned at exactly 5.
					if( SaveKey == GameState.SaveKey.SpiritOfAdventureCount )
					{
						++GameState.Instance.TotalSoAsBought;

						if( GameState.Instance.TotalSoAsBought == 5 )
						{
							GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.Consumables1, true);
						}
					} 
					break;
			}
			
			// Refreshes every enabled item, so other entries update their equipped and active
			// labels.
			FireEventItemChanged();
		}
		
		return bought;
	}
	
	/// <summary>
	/// Replaces the adventurer's mesh prefab with the one for GameState's current character, then
	/// frees memory over the following frames.
	/// </summary>
	private IEnumerator LoadCharacter()
	{
		//remove the previous model from existance
		if( Adventurer.Instance.CurrentAdventurerMesh != null )
		{
			//detatch game objects (coins, particles) currently parented to the model
			Adventurer.Instance.DetatchObjects();
			
			// Objects parented to the mesh are detached first so the Destroy does not take them
			// with it. Destroy itself takes effect at the end of the frame.
			Object.Destroy( Adventurer.Instance.CurrentAdventurerMesh.gameObject );
		}
		
		//load up the character
		string prefabName = "AdventurerMesh-" + GameState.Instance.CurrentCharacter;
		// The prefab name comes from the character index; for example, index 6 loads
		// "AdventurerMesh-6". Resources.Load returns null when no such resource exists, and the
		// cast keeps that null.
		Adventurer.Instance.AdventurerMeshPrefab = Resources.Load( prefabName ) as GameObject;
		
		// wait for the new char to load
		yield return null;
		
		// get rid of any unused assets in the resource manager from the last char
		Resources.UnloadUnusedAssets();
		
		// Waiting another frame lets the unload start before the forced garbage collection.
		yield return null;

		System.GC.Collect();
	}
	
	/// <summary>
	/// Handler for the static ItemChanged event; every enabled item refreshes itself through it.
	/// </summary>
	private void OnItemChanged()
	{
		UpdateButtonState();
	}
	
	/// <summary>
	/// Only Character, Wallpaper, Gear and Flag can be owned, and they read it from their bool key.
	/// Items keyed by CurrentFlag, and all other types, report false.
	/// </summary>
	public bool isOwned
	{
		get
		{
			switch( Type )
			{
					
				case ItemType.Character:
				case ItemType.Wallpaper:
				case ItemType.Gear:
				case ItemType.Flag:
					if (SaveKey == GameState.SaveKey.CurrentFlag)
						return false;
					return GameState.Instance.GetBool( SaveKey );
					
				case ItemType.PowerUp:
				case ItemType.Utility:
				case ItemType.LevelUp:
				case ItemType.SupplyDrop:
				case ItemType.Coins:
				case ItemType.Grubs:
					return false;
					
				default:
					return false;
			}
		}
	}
		/// <summary>
		/// Optional panel that buyItem activates for a moment when a character is bought while it
		/// is inactive.
		/// </summary>
		public UIPanel StorePanel;
}
