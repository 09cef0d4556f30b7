/*
 * Runs one timed offer: a discounted store item paid in coins or grubs, or an in-app coin pack
 * that gives more for the same price. The offer appears as the top two rows of the matching scroll
 * list. StartSale picks the item, percent and length, takes its start from the manager's daily
 * slot and writes it all to GameState. ResumeSale rebuilds the same offer from those saved values.
 * Both end in cloneIcon and updateStoreItemDisplay, which need the item and flags already set.
 * Update refreshes the countdown each frame and, once the sale expires while shown, removes the
 * rows and asks the manager for a new sale.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FlashSale : MonoBehaviour {
	//Private members
	private		float		percentOff;
	/// <summary>
	/// Only the item that matches _IAPSale is read; StartSale does not clear the other, so it can
	/// still hold an earlier sale's item.
	/// </summary>
	private	StoreItem		saleItem;
	private MoreCoinsItem	IAPSaleItem;
	/// <summary>
	/// True when the store item is priced in grubs instead of coins; it picks the old cost, the
	/// bars and the currency word.
	/// </summary>
	private bool			_usePremium;
	private bool            _IAPSale;

	/// <summary>
	/// Index 0, the smallest discount, is also the threshold determineSaleItem uses to class an
	/// item as out of reach.
	/// </summary>
	public static float[] PercentDecreaseOptions = {0.1f,0.15f,0.25f,0.5f,0.75f};
	/// <summary>
	/// With the single entry, an IAP sale gives 50% more: Amount 1000 gives percentOff -0.5 and a
	/// cost of 1000 - ceil(-500) = 1500.
	/// </summary>
	public static float[] PercentIncreaseOptions = { 0.5f };
	/// <summary>
	/// Every entry is 6, so the random pick is always 6 hours; the manager uses entry 0 as the
	/// width of each daily slot.
	/// </summary>
	public static float[] StartingLength = { 6f, 6f, 6f, 6f, 6f };
	/// <summary>
	/// A percentage from 0 to 100, compared against a roll in determineSaleItem.
	/// </summary>
	public float chanceOfJustOutOfReach = 75f;
	/// <summary>
	/// Set by the roll in determineSaleItem and read by determinePercentOff, so the item must be
	/// chosen before the percent.
	/// </summary>
	private bool _shouldBeOutOfReach;

	private float saleLength = 6f;

	private GameObject			_icon;
	
	public MoreCoinsItem ActiveMoreCoinsSaleItem
	{
		get
		{
			if( displayed && IAPSale )
				return	IAPSaleItem;
			
			return	null;
		}
	}

	public bool expired
	{
		// Counted from _startTime in hours. Before any sale is set, _startTime is
		// DateTime.MinValue, so this is true, which lets RequestFlashSale start the first sale.
		get	{	return	(_currentTime - _startTime).TotalHours > saleLength;	}
	}

    public string timeLeft
    {
        get
        {
            TimeSpan timeLeft = _endTime - _currentTime;
            // TimeSpan.Hours is not padded, but minutes and seconds are: 5h 3m 9s shows as
            // "5:03:09".
            return timeLeft.Hours + ":" + addZeroes(timeLeft.Minutes) + ":" + addZeroes(timeLeft.Seconds);
        }
    }

    /// <summary>
    /// Pads to two digits: 7 gives "07" and 42 gives "42".
    /// </summary>
    private string addZeroes(int value)
    {
        string returnString = "";
        if (value >= 10)
        {
            returnString = value.ToString();
        }
        else
        {
            returnString = "0" + value;
        }

        return returnString;
    }

	public DateTime savedStartTime
	{
		// Reads the string kept in GameState on each access, never the _savedStartTime field, and
		// falls back to the current clock when nothing is stored.
		get
		{
			if( GameState.Instance.FSStartTime == null )
			{
				Debug.Log("null");
				return	DateTime.Now;
			}
			
			return	DateTime.Parse(GameState.Instance.FSStartTime);
		}
		
		set
		{
			_savedStartTime	= value;
			// Stored with DateTime.ToString and read back with DateTime.Parse; both use the
			// current culture's format.
			GameState.Instance.FSStartTime	= _savedStartTime.ToString();
		}
	}

	//Private members
	private		DateTime	_startTime;
	private		DateTime	_savedStartTime;
	private		DateTime	_endTime;
	
		/// <summary>
		/// The local clock, read again at each access.
		/// </summary>
		private		DateTime	_currentTime
		{
		
		get {
			return	DateTime.Now;
		}
	}

	/// <summary>
	/// Set by currentTimeIsValidForStartTime when the clock is earlier than the saved start.
	/// StartSale clears it, and RequestFlashSale treats it like expiry.
	/// </summary>
	public bool invalidTime
	{
		get
		{
			return _invalidTime;
		}
	}

	private bool _invalidTime;

	public FlashSaleManager flashSaleManager;
	public MoreCoinsPanel	moreCoinsPanel;

	public UIListItemContainer storeItemHeader;

	public UIListItemContainer storeItemObject;

	private GameObject _storeItemIcon;

	public GameObject storeItemIconPos;
	public GameObject storeItemBar;
	public GameObject storeItemPremiumBarL;
	public GameObject storeItemPremiumBarR;
	public GameObject storeItemCurrencyBarL;
	public GameObject storeItemCurrencyBarR;
	public GameObject storeItemSoldOut;

	public SpriteText storeItemHeaderText;
	public SpriteText DefaultDescription;
	public SpriteText IAPDescription;
	private SpriteText storeItemDescription;

	public SpriteText storeItemOldPrice;
	public SpriteText storeItemNewPrice;
	public SpriteText storeItemSaveAmount;
	public SpriteText storeItemIapPrice;

	public Sprite crossoutSprite;

	public GameObject storeItemCounter;

	private UIActionBtn actionBtn;

	public float storeSaleCharacterSize = 0.35f;
	public float iapStoreSaleCharacterSize = 0.65f;

	/// <summary>
	/// True while the header and item rows sit in a scroll list; ActiveMoreCoinsSaleItem and the
	/// expiry check in Update depend on it.
	/// </summary>
	private bool displayed = false;

	private bool _soldOut;
	public bool soldOut
	{
		get
		{
			return _soldOut;
		}
		// Persists the flag, then swaps the description, price bar and crossout with the sold-out
		// label through their z positions. The description is checked because it stays unset until
		// updateLocalizedText first runs.
		set
		{
			_soldOut					= value;
			GameState.Instance.FSSoldOut = _soldOut;

			if(storeItemDescription)
				storeItemDescription.gameObject.transform.localPosition = new Vector3 (storeItemDescription.gameObject.transform.localPosition.x, storeItemDescription.gameObject.transform.localPosition.y, (_soldOut) ? 1000f : -1f);

			storeItemBar.transform.localPosition		= new Vector3 (storeItemBar.transform.localPosition.x, storeItemBar.transform.localPosition.y, (_soldOut)? 1000f : -1.5f);
			storeItemSoldOut.transform.localPosition	= new Vector3 (storeItemSoldOut.transform.localPosition.x, storeItemSoldOut.transform.localPosition.y, ((!_soldOut)? 1000f : -1.5f));
			crossoutSprite.gameObject.transform.localPosition = new Vector3 (crossoutSprite.gameObject.transform.localPosition.x, crossoutSprite.gameObject.transform.localPosition.y, (_soldOut) ? 1000f : -2.1f);
		}
	}

	private bool _started;
	public bool started
	{
		get
		{
			return	_started;
		}
	}

	// Use this for initialization
	void Start () {
		// The tap handler is hooked to the button inside the item row.
		actionBtn	= storeItemObject.GetComponentInChildren<UIActionBtn>();
		actionBtn.AddInputDelegate(OnInput);
	}
	
	// called whenever object is set to active
	void OnEnable() {
		// Refreshes only once an item has been chosen, because the text and bar updates read it.
		if( saleItem || IAPSaleItem )
		{
			updatePurchaseBars();
			updateUtilityText();
			updateLocalizedText();
		}

		// updateStoreItemDisplay sets the icon renderer to this object's active state, so an icon
		// built while inactive is switched on here.
		if(_storeItemIcon)
			_storeItemIcon.gameObject.GetComponent<MeshRenderer>().enabled = true;

		// Removed again in OnDisable so a disabled sale gets no language callbacks.
		Localization.onLanguageChanged += updateLocalizedText;
	}

	void OnDisable() {
		Localization.onLanguageChanged -= updateLocalizedText;
	}

	void Update() {
        storeItemHeaderText.Text = Localization.instance.Get("FlashSale.Expires").Replace("%N", timeLeft);
        
		// Removing the rows clears displayed, so this runs once per expiry; RequestFlashSale may
		// then start a new sale that adds the rows back.
		if( expired && displayed )
        {
			removeFromScrollList();
			flashSaleManager.RequestFlashSale();
        }
	}

	/// <summary>
	/// The header goes in at index 0 and the item at index 1 of the list that matches _IAPSale.
	/// Removal reads the same flag, so it must run before _IAPSale changes for a new sale.
	/// </summary>
	private void addToScrollList() {
		if(_IAPSale) {
			flashSaleManager.IAPScrollList.InsertItem(storeItemHeader, 0);
			flashSaleManager.IAPScrollList.InsertItem(storeItemObject, 1);
		}
		else {
			flashSaleManager.StoreScrollList.InsertItem(storeItemHeader, 0);
			flashSaleManager.StoreScrollList.InsertItem(storeItemObject, 1);
		}

		displayed = true;
	}

	private void removeFromScrollList() {
		if(_IAPSale) {
			flashSaleManager.IAPScrollList.RemoveItem(storeItemHeader, false);
			flashSaleManager.IAPScrollList.RemoveItem(storeItemObject, false);
		}
		else {
			flashSaleManager.StoreScrollList.RemoveItem(storeItemHeader, false);
			flashSaleManager.StoreScrollList.RemoveItem(storeItemObject, false);
		}
		displayed = false;
	}

	/// <summary>
	/// Order matters: the item must be picked before the percent, and the length before the end
	/// time. Assigning savedStartTime also writes the start to GameState.
	/// </summary>
	public void StartSale(UIScrollList StoreScrollList, bool IAPSale = false) {
		_IAPSale = IAPSale;
		
		if(IAPSale) {
			IAPSaleItem		= determineIAPSaleItem(StoreScrollList);
			if( IAPSaleItem ) {
				percentOff		= determinePercentIncrease();
				saleLength		= determineLengthOfSale();
				// This call also records the slot index in GameState.FSTimeSlot.
				_startTime		= FlashSaleManager.getCurrentSaleStartTime();
				savedStartTime	= _startTime;
	            _endTime = determineEndTime();
	            if (moreCoinsPanel)
	            {
	            	moreCoinsPanel.updateSaleInfo(IAPSaleItem.ProductID, saleItemCost);
		        }
	        }
		}
		else {
			saleItem		= determineSaleItem(StoreScrollList);            
			if( saleItem )
			{
				percentOff		= determinePercentOff();
				saleLength		= determineLengthOfSale();
				_startTime		= FlashSaleManager.getCurrentSaleStartTime();
				savedStartTime	= _startTime;
	            _endTime = determineEndTime();
	        }
		}

		// The soldOut setter persists false and puts the bars back in place. cloneIcon must run
		// before updateStoreItemDisplay, which takes the clone as the row icon.
		soldOut			= false;
		_invalidTime	= false;
		cloneIcon();
		updateStoreItemDisplay();

		// These are the values ResumeSale reads back. Clearing FSPopupDisplayed lets the manager
		// show the popup for this new sale.
		GameState.Instance.FSPopupDisplayed		= false;
		GameState.Instance.FSReferenceString	= reference;
		GameState.Instance.FSPercentage			= percentOff;
		GameState.Instance.FSPremiumCurrency	= usesPremium;
		GameState.Instance.FSSoldOut			= soldOut;
		GameState.Instance.FSIAP				= IAPSale;
		
		_started			= true;
	}

	/// <summary>
	/// Rebuilds a saved sale. It returns false when no row matches lookupString, when the clock is
	/// before the saved start, or when the sale has expired; in the last case nothing is displayed.
	/// </summary>
	public bool ResumeSale(bool iapSale, string lookupString, float percent, bool premium, bool inStock, int timeSlot) {
		if( !FindAndAssignItem(lookupString, iapSale) )
		{
			return false;
		}

		percentOff			= percent;
		_usePremium			= premium;

		// Drawn again from StartingLength instead of being saved; every entry is 6, so the length
		// matches the original.
		saleLength			= determineLengthOfSale();
		_startTime			= savedStartTime;
		savedStartTime		= _startTime;
        _endTime = determineEndTime();
		_IAPSale			= iapSale;

		if( !currentTimeIsValidForStartTime() )
		{
			return false;
		}
		
		if( !expired )
		{
			
			cloneIcon();
			updateStoreItemDisplay();
			
			// Set after updateStoreItemDisplay, because the setter can only move the description
			// once updateLocalizedText has assigned it.
			soldOut = !inStock;

			if( _IAPSale && moreCoinsPanel )
			{
				moreCoinsPanel.updateSaleInfo(IAPSaleItem.ProductID, saleItemCost);
			}
			
			_started = true;
		}
		
		return	!expired;
	}

	private bool currentTimeIsValidForStartTime() {
		// A negative compare means the clock is earlier than the start, for example after the
		// device clock was set back.
		if(DateTime.Compare(DateTime.Now, _startTime) < 0) {
			_invalidTime = true;
		}
		else {
			_invalidTime = false;
		}
		return !_invalidTime;
	}

	/// <summary>
	/// Scans the rows of the list that matches the sale type. Store items match on SaveKey as a
	/// string, IAP items on ProductID, and the first match is assigned.
	/// </summary>
	private bool FindAndAssignItem(string lookupString, bool iapSale) {
		if(!iapSale) { // Non - IAP Sale
			GameObject[] cObjects = flashSaleManager.StoreScrollList.sceneItems;
			int loopCount = cObjects.Length;

			for(int i = 0; i < loopCount; i++) {
				GameObject itemObject = cObjects[i];
				if(itemObject == null) continue;

				StoreItem store = itemObject.GetComponent<StoreItem>();

				if(store && store.SaveKey.ToString() == lookupString) {
					saleItem = store;
					return true;
				}
			}
		} else { // IAP Sale
			GameObject[] cObjects = flashSaleManager.IAPScrollList.sceneItems;
			int loopCount = cObjects.Length;

			for(int i = 0; i < loopCount; i++) {
				GameObject itemObject = cObjects[i];

				MoreCoinsItem IAPstore = itemObject.GetComponent<MoreCoinsItem>();

				if( IAPstore && IAPstore.ProductID == lookupString ) {
					IAPSaleItem = IAPstore;
					return true;
				}
			}
		}

		return false;
	}

	private void updateStoreItemDisplay() {
		// Adds the rows first, then updates their contents.
		addToScrollList();
		updatePurchaseBars();
		updateUtilityText();

		// updateLocalizedText chooses which description object is used; the other one is moved to
		// z 1000.
		if(_IAPSale) {
			updateLocalizedText();

			DefaultDescription.gameObject.transform.localPosition = new Vector3(DefaultDescription.gameObject.transform.localPosition.x, DefaultDescription.gameObject.transform.localPosition.y, 1000f);
		}
		else {
			updateLocalizedText();
			IAPDescription.gameObject.transform.localPosition = new Vector3(IAPDescription.gameObject.transform.localPosition.x, IAPDescription.gameObject.transform.localPosition.y, 1000f);
		}

		// "n0" adds group separators and no decimals, and the crossout is sized to the width of
		// that text.
		storeItemOldPrice.Text		= saleItemOldCost.ToString("n0");
		
		if(crossoutSprite != null) {
			crossoutSprite.SetSize(storeItemOldPrice.TotalWidth, 0.05f);
		}

		if(_storeItemIcon)
			Destroy(_storeItemIcon);

		// The row icon is the same object as _icon, so destroying one on the next sale also
		// removes the other.
		_storeItemIcon	= saleItemIcon;
		// Placed one unit nearer than the anchor on z, then parented under it.
		_storeItemIcon.transform.position	= new Vector3(storeItemIconPos.transform.position.x, storeItemIconPos.transform.position.y, storeItemIconPos.transform.position.z - 1f);
		_storeItemIcon.transform.parent		= storeItemIconPos.transform;
		
		_storeItemIcon.gameObject.GetComponent<MeshRenderer>().enabled = gameObject.active;
	}

	/// <summary>
	/// Returns early once the sale has expired.
	/// </summary>
	private void updateLocalizedText() {
		if(expired)
			return;
		
		if( _IAPSale ) {
			// For an IAP sale percentChanged is negative, so -50 is shown as "50".
			storeItemSaveAmount.Text	= Localization.instance.Get("FlashSale.More").Replace("%N", Mathf.Abs(percentChanged).ToString());
			storeItemNewPrice.Text		= Localization.instance.Get("MoreCoinsPanel.BuyNow");
			storeItemIapPrice.Text		= IAPSaleItem.priceDisplay.Text;
			storeItemDescription		= IAPDescription;
			storeItemDescription.SetCharacterSize(iapStoreSaleCharacterSize);
			// Coins get only a space after the number; grubs get the localized word.
			storeItemDescription.Text	= saleItemCost.ToString("n0") + (IAPSaleItem.currencyType == MoreCoinsItem.CurrencyType.Coins ? " " : " " + Localization.instance.Get("Generic.Grubs"));
		}
		else {
			storeItemIapPrice.Text		= string.Empty;
			storeItemSaveAmount.Text	= Localization.instance.Get("FlashSale.Save").Replace("%N", percentChanged.ToString());
			storeItemNewPrice.Text		= saleItemCost.ToString("n0");
			storeItemDescription		= DefaultDescription;
			storeItemDescription.SetCharacterSize(storeSaleCharacterSize);
			storeItemDescription.Text	= saleItemDescription;
		}
		
		// Tells children to re-run their own localization; no receiver is required.
		gameObject.BroadcastMessage("OnLocalized", SendMessageOptions.DontRequireReceiver);
	}

	private void updatePurchaseBars() {
		// Grub bars sit at z 0.5 when the price is in grubs, and the coin bars sit there
		// otherwise; the unused pair goes to z 1000.
		storeItemPremiumBarL.transform.localPosition	= new Vector3 (storeItemPremiumBarL.transform.localPosition.x, storeItemPremiumBarL.transform.localPosition.y, (_usePremium? 0.5f : 1000f));
		storeItemPremiumBarR.transform.localPosition	= new Vector3 (storeItemPremiumBarR.transform.localPosition.x, storeItemPremiumBarR.transform.localPosition.y, (_usePremium? 0.5f : 1000f));
		storeItemCurrencyBarL.transform.localPosition	= new Vector3 (storeItemCurrencyBarL.transform.localPosition.x, storeItemCurrencyBarL.transform.localPosition.y, (!_usePremium? 0.5f : 1000f));
		storeItemCurrencyBarR.transform.localPosition	= new Vector3 (storeItemCurrencyBarR.transform.localPosition.x, storeItemCurrencyBarR.transform.localPosition.y, (!_usePremium? 0.5f : 1000f));
	}

	private void updateUtilityText() {
		// The counter is shown only for store utility items and shows the int GameState holds
		// under the item's SaveKey.
		if(!_IAPSale && saleItemIsUtility && saleItem) {
			SpriteText text	= storeItemCounter.GetComponentInChildren<SpriteText>();
			if( text ) {
				text.Text	= GameState.Instance.GetInt(saleItem.SaveKey).ToString();
			}
			storeItemCounter.transform.localPosition = new Vector3 (storeItemCounter.transform.localPosition.x, storeItemCounter.transform.localPosition.y, -.5f);
		}
		else {
			storeItemCounter.transform.localPosition = new Vector3 (storeItemCounter.transform.localPosition.x, storeItemCounter.transform.localPosition.y, 1000f);
		}
	}

	private void cloneIcon() {
		if ( _icon != null )
			UnityEngine.Object.Destroy(_icon);
		// Copies the icon of whichever item _IAPSale selects, so the item and the flag must be set
		// first.
		if(!_IAPSale) {
			_icon	= (GameObject)GameObject.Instantiate(saleItem.Icon);
		} else {
			_icon	= (GameObject)GameObject.Instantiate(IAPSaleItem.Icon);
		}
		_icon.name = "CLONE ICON";
	}

	/// <summary>
	/// Keeps the allowed coin packs and picks one uniformly.
	/// </summary>
	public MoreCoinsItem determineIAPSaleItem(UIScrollList StoreScrollList) {
		// Make an array of all of the GameObjects in StoreScrollList
		GameObject[] cObjects = StoreScrollList.sceneItems;
		int loopCount = cObjects.Length;
		List<MoreCoinsItem> items = new List<MoreCoinsItem>();
		for(int i = 0; i < loopCount; i++) {
			MoreCoinsItem item = cObjects[i].GetComponent<MoreCoinsItem>();
			if(item && itemIsAllowed(item)) {
				items.Add(item);
			}
		}
		return getRandItem(items);
	}

	/// <summary>
	/// Sorts allowed items into those beyond the player's coins even at the smallest discount and
	/// those beyond their grubs. It then picks grubs or coins from the ratio of these counts and
	/// draws from the matching list.
	/// </summary>
	public StoreItem determineSaleItem(UIScrollList StoreScrollList) {
		long	currentCoins		= GameState.Instance.Coins;
		int	currentPremium		= GameState.Instance.GrubCount;

		List<StoreItem>	outOfReachWithCoins 	= new List<StoreItem>();
		List<StoreItem>	outOfReachWithGrubs		= new List<StoreItem>();
		int					freeItemCount 		= 0;
		List<StoreItem>	allItems				= new List<StoreItem>();

		GameObject[] cObjects = StoreScrollList.sceneItems;
		int loopCount = cObjects.Length;

		for(int i = 0; i < loopCount; i++) {
			GameObject itemObject = cObjects[i];
			if(itemObject == null) continue;
			
			StoreItem item = itemObject.GetComponent<StoreItem>();
			if( item && itemIsAllowed(item) ) {
				allItems.Add(item);
				
				// Items go in when even at 10% off they cost more than the player has, meaning out
				// of reach.
				if( item.Cost-item.Cost*PercentDecreaseOptions[0] > currentCoins ) {
					outOfReachWithCoins.Add(item);
					if( item.GrubCost == 0 ) {
						freeItemCount++;
					}
				}

				// A grub price counts as out of reach when GrubCost - 1 exceeds the balance: cost
				// 10 with 8 grubs qualifies, cost 10 with 9 does not.
				if( item.GrubCost-1 > currentPremium ) {
					outOfReachWithGrubs.Add(item);
				}
			}
		}

		// Coin-out-of-reach items without a grub price are left out. For example, 8 out of reach
		// with coins, 2 of them with GrubCost 0, and 4 out of reach with grubs gives 6/4 = 1.5, so
		// coins are used; 6/10 would pick grubs. With no grub entries, 6/0 is infinity (coins) and
		// 0/0 is NaN, which fails the test (grubs).
		float chanceOfGrubs		= (float)(outOfReachWithCoins.Count-freeItemCount)/(float)outOfReachWithGrubs.Count;

		if(chanceOfGrubs >= 1)
			_usePremium		= false;

		else
			_usePremium		= true;
		
		// A roll from 0 to 100; with the default of 75, about three sales in four aim to stay just
		// out of reach.
		float	percent			= UnityEngine.Random.value*100f;
		_shouldBeOutOfReach		= (percent <= chanceOfJustOutOfReach);
		List<StoreItem>	listToChooseFrom;

		// A filtered list is used only when it holds more than 5 items; otherwise any allowed item
		// can be drawn.
		if(_usePremium && outOfReachWithGrubs.Count > 5)
			listToChooseFrom	= outOfReachWithGrubs;
		else if(!_usePremium && outOfReachWithCoins.Count > 5)
			listToChooseFrom	= outOfReachWithCoins;
		else
			listToChooseFrom	= allItems;

		StoreItem	itemToReturn	= getRandItem(listToChooseFrom);
		return	itemToReturn;
	}

	/// <summary>
	/// Negated so the cost formulas increase the amount.
	/// </summary>
	private float determinePercentIncrease() {
		return -getRandItem(PercentIncreaseOptions);
	}

	/// <summary>
	/// Example: Cost 1000 with 600 coins leaves 900, 850, 750, 500 and 250. Only 0.1, 0.15 and 0.25
	/// keep the price above 600, so one of those is drawn. Grub prices are floored before the
	/// comparison.
	/// </summary>
	private float determinePercentOff() {
		if(_shouldBeOutOfReach) {
			List<float> percentDecreasesThatCanBeout	= new List<float>();
			for(int i = 0; i < PercentDecreaseOptions.Length; i++) {
				if(!_usePremium) {
					if(saleItem.Cost-(PercentDecreaseOptions[i]*saleItem.Cost) > GameState.Instance.Coins) {
						percentDecreasesThatCanBeout.Add(PercentDecreaseOptions[i]);
					}
				}
				else if(Mathf.Floor(saleItem.GrubCost-(PercentDecreaseOptions[i]*saleItem.GrubCost)) > GameState.Instance.GrubCount) {
					percentDecreasesThatCanBeout.Add(PercentDecreaseOptions[i]);
				}
			}

			// When the item is within reach at every percent, any percent is taken, as without the
			// roll.
			if(percentDecreasesThatCanBeout.Count > 0)
				return getRandItem(percentDecreasesThatCanBeout);
		}
		return	getRandItem(PercentDecreaseOptions);
	}
	
	private float determineLengthOfSale() {
		return	getRandItem(StartingLength);
	}

	/// <summary>
	/// saleLength is cut to whole hours and only the hour of _startTime is kept.
	/// </summary>
	private DateTime determineEndTime ()
    {
        // Built from the start's date and the slot hour plus the length, for example 16 + 6 = 22:00;
        // a slot from 18:00 ends on the next day.
        return	_startTime.Date.AddHours(_startTime.Hour + (int)saleLength);
    }
	
	/// <summary>
	/// Power-ups are never offered and utilities always are. Characters and gear are offered only
	/// while GameState holds false under their SaveKey.
	/// </summary>
	private bool itemIsAllowed(StoreItem _item) {
		switch(_item.Type) {
		case StoreItem.ItemType.PowerUp:
			return false;
		case StoreItem.ItemType.Utility:
			return	true;
		case StoreItem.ItemType.Character:
			return	!GameState.Instance.GetBool(_item.SaveKey);
		case StoreItem.ItemType.Gear:
			return	!GameState.Instance.GetBool(_item.SaveKey);
		default:
			return false;
		}
	}

	private bool itemIsAllowed(MoreCoinsItem _item) {
		// Excludes the first two product IDs and the three listed purchase types.
		if( _item.ProductID == MoreCoinsItem.ProductIDs[0] || _item.ProductID == MoreCoinsItem.ProductIDs[1] || _item.Type == MoreCoinsItem.PurchaseType.Cloner0 || _item.Type == MoreCoinsItem.PurchaseType.Cloner1 || _item.Type == MoreCoinsItem.PurchaseType.Rib ) {
			return false;
		}
		return	true;
	}

	/// <summary>
	/// Ignores everything but a tap, and every event once the sale is sold out.
	/// </summary>
	public void OnInput(ref POINTER_INFO ptr) {
		if(soldOut)
			return;
		
		if( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP )
		{
			purchaseSale();
		}
	}

	public void purchaseSale() {
		if(soldOut)
			return;
		
		if(!_IAPSale) {
			// The first argument is true when paying with coins, and the price passed is the
			// discounted one.
			if( saleItem.buyItem(!_usePremium, saleItemCost, 1) ) {
				saleItemPurchased();
			}
			else {
				//failed to get item from inventory
			}
		}
		else if( moreCoinsPanel ) {
			// An IAP purchase is only requested from the panel; its completion is not handled in
			// this class.
			moreCoinsPanel.requestToBuyItem(IAPSaleItem.ProductID);
		}
	}
	
	/// <summary>
	/// Utility items stay on sale for repeat purchases; any other item is sold out after one.
	/// </summary>
	private void saleItemPurchased() {
		updateUtilityText();

		if(!saleItemIsUtility)
			soldOut = true;
	}
	
	public string	saleItemName
	{
		get {
			if(_IAPSale)
				return "name";
			return	saleItem.ItemName;
		}
	}
	
	public string	saleItemDescription
	{
		get {
			if(_IAPSale)
				return Localization.instance.Get("FlashSale.Popup.IAP").Replace("%N", saleItemOldCost.ToString("n0") + (IAPSaleItem.currencyType == MoreCoinsItem.CurrencyType.Coins ? " " + Localization.instance.Get("Generic.Coins").ToLowerInvariant() : " " + Localization.instance.Get("Generic.Grubs").ToLowerInvariant())).Replace("%M", (saleItemCost - saleItemOldCost).ToString("n0"));
			return	saleItem.DescriptionText.Text;
		}
	}
	
	public int	saleItemOldCost {
		get {
			if(!_IAPSale) {
				// The undiscounted price in the currency chosen for the sale.
				return	_usePremium ? saleItem.GrubCost : saleItem.Cost;
			}
			else {
				return IAPSaleItem.Amount;
			}
		}
	}

	public int	saleItemCost {
		get {
			if(!_IAPSale)
				return	Mathf.CeilToInt(saleItemOldCost-(saleItemOldCost*percentOff));

			return	IAPSaleItem.Amount - Mathf.CeilToInt(IAPSaleItem.Amount * percentOff);
		}
	}

	public float percentChanged
	{
		// For example 0.25 gives 25, and -0.5 gives -50.
		get	{	return	percentOff*100f;	}
	}

	public bool	IAPSale
	{
		get	{	return _IAPSale;	}
	}
	
	public GameObject	saleItemIcon
	{
		get {	return	_icon;	}
	}
	
	public bool	saleItemIsUtility
	{
		get
		{
			if(!_IAPSale)
				return	saleItem.Type == StoreItem.ItemType.Utility;
			return false;
		}
	}
	
	public string	currency
	{
		get
		{
			if(_usePremium)
				return	Localization.instance.Get("Generic.Grubs").ToLowerInvariant();
			else 
				return	Localization.instance.Get("Generic.Coins").ToLowerInvariant();
		}
	}
	
	public bool	usesPremium
	{
		get {	return	_usePremium;	}
	}

	/// <summary>
	/// Saved as FSReferenceString and matched again by FindAndAssignItem on resume.
	/// </summary>
	public string reference
	{
		get
		{
			if(!_IAPSale) {
				return	saleItem.SaveKey.ToString();
			} else {
				return IAPSaleItem.ProductID;
			}
		}
	}
	
	//three helpers
	private int randIntFromMaxValue(int value) {
		// Scales value by a random fraction and truncates toward zero.
		return (int)(value * UnityEngine.Random.value);
	}
	
	private T getRandItem<T>(List<T> list) {
		// The integer Random.Range excludes the upper bound, so any index from 0 to Count - 1 can
		// come out; an empty list makes index 0 out of range.
		return	list[UnityEngine.Random.Range(0, list.Count)];
	}

	private T getRandItem<T>(T[] array) {
		return	array[UnityEngine.Random.Range(0, array.Length)];
	}
}
