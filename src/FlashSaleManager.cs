/*
 * Decides when a flash sale exists and shows its popup. Sales run in two daily slots, each
 * FlashSale.StartingLength[0] hours long. On each menu entry CheckSale keeps a running sale,
 * otherwise resumes the saved one, otherwise starts a new one if the clock is inside a slot. It
 * queues the popup through PopupQueue at most once per sale, using a GameState flag. Starting a
 * run blocks Escape handling and hides the popup.
 */
using UnityEngine;
using System;

public class FlashSaleManager : MonoBehaviour {
	public FlashSale		currentSale;
	public FlashSalePopup	flashSalePopup;
	private Vector3			_flashSalePopupInitialPos;
	public UIScrollList StoreScrollList;
	public UIScrollList IAPScrollList;

	/// <summary>
	/// A percentage; a roll below it makes an IAP sale, unless GameState.NOOK is set.
	/// </summary>
	public float chanceOfIAPSale = 25f;

	private	bool			_isDisplayed;
	public bool isDisplayed
	{
		get	{	return	_isDisplayed;	}
	}

	private	bool			_allowUpdate	= true;
	
	/// <summary>
	/// Built with the date of first use. currentTimeHasSale rewrites them with today's date, which
	/// getCurrentSaleStartTime relies on running first, as it does in RequestFlashSale.
	/// </summary>
	public static DateTime[]	DailySaleStartTimes	= new DateTime[]
	{
        new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 10, 0, 0),
        new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 16, 0, 0)
	};
	
	private void OnEnable() {
		GameState.StartNewGame	+= onRunStart;
		GameState.GameOver		+= onRunEnd;
		GameState.OnMenuEntered	+= CheckSale;

		Localization.onLanguageChanged += updateFlashSalePopupText;
	}

	private void OnDisable() {
		GameState.StartNewGame	-= onRunStart;
		GameState.GameOver		-= onRunEnd;
		GameState.OnMenuEntered	-= CheckSale;

		Localization.onLanguageChanged -= updateFlashSalePopupText;
	}
	
	private void onRunStart() {
		_allowUpdate	= false;
		// The popup is hidden when a run starts, and Escape is ignored until the run ends.
		if(_isDisplayed)
			hideFlashSalePopup();
	}

	private void onRunEnd() {
		_allowUpdate	= true;
	}

	private void LoadCurrentSaleData() {
		
	}

	private void Awake()
	{
		_flashSalePopupInitialPos= flashSalePopup.transform.position;
	}
	
	void Start()
	{
	}

	private void CheckSale() {
		// need to lookup if there is a sale here at all, and if there is, is it valid
		if( currentSale.started && !currentSale.expired ) {
			if( !GameState.Instance.FSPopupDisplayed )
			{
				PopupQueue.addToQueue(this, "displayFlashSalePopup", null);
			}
			return;
		}

		// Attempting Resume
		bool	resumeSaleSuccess	= currentSale.ResumeSale(
			GameState.Instance.FSIAP,
			GameState.Instance.FSReferenceString, 
			GameState.Instance.FSPercentage, 
			GameState.Instance.FSPremiumCurrency, 
			!GameState.Instance.FSSoldOut, 
			GameState.Instance.FSTimeSlot
		);

		// Resume fails on a missing item, a bad clock or expiry; in those cases a new sale is
		// tried.
		if( !resumeSaleSuccess ) {
			bool attemptToStartSale = RequestFlashSale();
			if(attemptToStartSale && !GameState.Instance.FSPopupDisplayed && currentSale) {
				PopupQueue.addToQueue(this, "displayFlashSalePopup", null);	//display once, and then next time through do the fast check to see if we've missed the time
			}
		}
		else if( !GameState.Instance.FSPopupDisplayed && currentSale )
		{
			PopupQueue.addToQueue(this, "displayFlashSalePopup", null);
		}
	}

	private void Update() {
		if(!_allowUpdate)
			return;
		
		if(!_isDisplayed)
			return;
			
		if( Input.GetKeyDown(KeyCode.Escape) )
			hideFlashSalePopup();
	}
		
	public bool RequestFlashSale()
	{
		if( currentSale.expired || currentSale.invalidTime ) {
			// With slots at 10 and 16, the clock at 12:00 or 17:00 is inside a slot, but 09:00 is
			// not.
			if( currentTimeHasSale() ) {
				startFlashSale();
				return true;
			}
		}
		return false;
	}

	private void startFlashSale() {
		GameState.Instance.FSPopupDisplayed = false;

		// A roll from 0 to 100 compared against chanceOfIAPSale.
		float chance	= UnityEngine.Random.value * 100f;
		if(chance < chanceOfIAPSale && !GameState.NOOK) {
			currentSale.StartSale(IAPScrollList, true);
		} else {
			currentSale.StartSale(StoreScrollList, false);
		}
	}

	public static bool currentTimeHasSale()
	{
		for( int i=0; i<DailySaleStartTimes.Length; ++i )
		{
			DateTime now = DateTime.Now;
			DailySaleStartTimes[i]			= new DateTime(now.Year, now.Month, now.Day, DailySaleStartTimes[i].Hour, 0, 0);
			if( DateTime.Compare(DateTime.Now, DailySaleStartTimes[i]) >= 0 && DateTime.Compare(DateTime.Now, DailySaleStartTimes[i].AddHours(FlashSale.StartingLength[0])) < 0 )
				return	true;
		}
	
		return	false;
	}

	public static	DateTime getCurrentSaleStartTime()
	{
		for( int i=0; i<DailySaleStartTimes.Length; ++i )
		{
			// The first slot containing the clock wins and its index is saved for resume; outside
			// every slot the current time is returned.
			if( DateTime.Compare(DateTime.Now,DailySaleStartTimes[i] ) >= 0 && DateTime.Compare(DateTime.Now,DailySaleStartTimes[i].AddHours(FlashSale.StartingLength[0])) < 0 )
			{
				GameState.Instance.FSTimeSlot	= i;
				return	DailySaleStartTimes[i];
			}
		}
		
		return	DateTime.Now;
	}

	public bool displayFlashSalePopup()
	{
		// Called by name from PopupQueue. Each refusal fires the removed event so the queue can
		// continue.
		if(!GameState.Instance.hasPlayed)
		{
			PopupQueue.FireEventPopupRemoved();
			return	false;
		}
		
		if( GameState.Instance.FSPopupDisplayed || !currentSale )
		{
			PopupQueue.FireEventPopupRemoved();
			return	false;
		}

        flashSalePopup.gameObject.SetActiveRecursively(true);
		// Centred on x while keeping its original y and z.
		flashSalePopup.transform.position	= new Vector3( 0, _flashSalePopupInitialPos.y, _flashSalePopupInitialPos.z );
		
		updateFlashSalePopupText();
		
		// A fresh copy, because the popup's icon setter takes ownership and destroys the previous
		// icon.
		flashSalePopup.icon				= (GameObject)GameObject.Instantiate(currentSale.saleItemIcon);
		GameState.Instance.FSPopupDisplayed		= true;
		_isDisplayed					= true;

		return	true;
	}

	private void updateFlashSalePopupText()
	{
		if(!currentSale || !currentSale.started) {
			return;
		}
		
		if( currentSale.IAPSale )
			flashSalePopup.bodyText.Text =	currentSale.saleItemDescription;
		else
			flashSalePopup.bodyText.Text =	Localization.instance.Get("FlashSale.Popup.Item").Replace("%N", currentSale.saleItemName).Replace("%M", currentSale.saleItemCost.ToString("n0") + " " + currentSale.currency);

		// The body font is swapped here only when no ObjectLocalizer instance exists.
		if(ObjectLocalizer.instance == null) {
			FontLocalizer bodyFontLoc = flashSalePopup.bodyText.GetComponent<FontLocalizer>();
			bodyFontLoc.SwapFont();
		}
		
	}

	private void hideFlashSalePopup()
	{
		flashSalePopup.gameObject.SetActiveRecursively(false);
		// Moved far off and the queue notified, so the next popup can show.
		flashSalePopup.transform.position=new Vector3(1000,1000,1000);
		_isDisplayed						= false;
		PopupQueue.FireEventPopupRemoved();
	}
	
	private void onYesPressed()
	{
		// Opens the panel that matches the sale type before closing the popup.
		if( currentSale.IAPSale )
			UIPanelManager.instance.BringIn("MoreCoinsPanel");
		else
			UIPanelManager.instance.BringIn("StorePanel");

		hideFlashSalePopup();
	}
}
