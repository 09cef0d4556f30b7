/*
 * Runs the shop panel that sells coin packs, grub packs and the two cloner unlocks, over several
 * billing back ends picked by GameState flags. OnEnable prunes the scroll list, subscribes to the
 * events of the active back end (Amazon, Google, or Fortumo/Nook polling) and to the PaySdk
 * success and failure callbacks, and OnDisable removes the same handlers. A tap goes through
 * OnInput to requestToBuyItem, which stores a PayCode and asks PaySdk for the fee; the PaySdk
 * success callback then credits GameState by that stored PayCode. Most store-specific callbacks
 * instead end in GetProduct or GetFortumoProduct, which credit by matching product IDs against the
 * MoreCoinsItem components, save, refresh the counters and reset the processing overlay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class MoreCoinsPanel : MonoBehaviour
{
	public SpriteText CoinText;
	public SpriteText GrubText;
	public GameObject PurchaseProcessingGameObject;
	public GameObject BackButtonGameObject;
	public GameObject StoreButtonGameObject;
	public GameObject[] ItemGameObjects;
	public UIScrollList ScrollList;
	public GameObject FreeCoinsTitleObject;
	
	/// <summary>
	/// Assigned nowhere in this class.
	/// </summary>
	private IUIListObject FreeCoinsText;
	
	public AudioClip SndBuy;
	public AudioClip SndGrubBuy;
	
	/// <summary>
	/// Static, read by OnEnable to choose between scrolling to CoinsScrollToItem and scrolling to
	/// the top, and set back to false by OnDisable, so a request lasts for a single visit to the
	/// panel.
	/// </summary>
	public static bool IsScrollingToCoins = false;
	public UIListItemContainer CoinsScrollToItem;
	
	/// <summary>
	/// Stays false until the first OnDisable. The first OnEnable therefore runs only one-time
	/// setup, and each later OnEnable runs the full refresh branch.
	/// </summary>
	private bool isInitialized;
	/// <summary>
	/// Set by the billing-support and item-list callbacks. While it is false, OnApplicationFocus
	/// and OnApplicationPause retry the store setup each time the app comes back.
	/// </summary>
	private bool canMakePayments;
	private bool isProductListReceived;
	private bool isPurchaseProcessing;
	/// <summary>
	/// Set by purchaseFailed and read by purchaseSuccessful, which skips crediting when the ID of
	/// the success matches purchaseErrorItemID.
	/// </summary>
	private bool purchaseError;
	private string purchaseErrorItemID;
	private bool queriedInventory;
	
	private GameObject _amazonManager;
	/// <summary>
	/// Read by the Google and Amazon failure handlers to decide whether to credit an item the store
	/// reports as already owned. EnablePurchaseProcessing clears it to an empty string.
	/// </summary>
	private string currentProductID;
	
#region "temporary" product IDs (android payments)
	private static string ANDROID_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	
	/// <summary>
	/// Not read anywhere in this class. The scroll-list filters read MoreCoinsItem.ProductIDs
	/// instead.
	/// </summary>
	public static string[] ProductIDs = {
	"LikeSurvivalRun", "LikeLanvaDex",
	"com.lanvadex.survivalrun.newcoinpack2",
	"com.lanvadex.survivalrun.newcoinpack3",
	"com.lanvadex.survivalrun.newcoinpack4",
	"com.lanvadex.survivalrun.newcoinpack5",
	
	"com.lanvadex.survivalrun.grubpack2",
	"com.lanvadex.survivalrun.grubpack3",
	"com.lanvadex.survivalrun.grubpack4",
	"com.lanvadex.survivalrun.grubpack5",
	
	"com.lanvadex.survivalrun.cloner0",
	"com.lanvadex.survivalrun.cloner1",
	"com.lanvadex.survivalrun.rib3"
	};
#endregion
	
	/// <summary>
	/// Static events, so every subscriber hears about removals and ownership changes from any panel
	/// instance. Subscribers must unsubscribe themselves.
	/// </summary>
	public static event MoreCoinsEventHandler itemRemovedFromList;
	public static event MoreCoinsEventHandler itemMarkedAsOwned;
	
	/// <summary>
	/// The null check skips the raise when nobody has subscribed, which would otherwise throw a
	/// NullReferenceException.
	/// </summary>
	public static void FireEventItemRemovedFromList(MoreCoinsItem item)
	{
		if (itemRemovedFromList != null)
		{
			itemRemovedFromList(item);
		}
	}
	
	/// <summary>
	/// Raised by updateCounterfeitItem each time a cloner item is shown as owned, which can happen
	/// several times per enable.
	/// </summary>
	public static void FireEventItemMarkedAsOwned(MoreCoinsItem item)
	{
		if (itemMarkedAsOwned != null)
		{
			itemMarkedAsOwned(item);
		}
	}
	
	void OnEnable()
	{
        // Runs only on the second and later enables, because isInitialized is set by OnDisable. It
        // refreshes the counters, records the store visit, restarts the product-list request and
        // prunes the list again.
        if( isInitialized )
        {
            OnCoinsUpdated();
            OnGrubsUpdated();
            SessionStats.Instance.OnCoinStoreEnter();
			SessionStats.Instance.UpdateGameFlow(gameObject.name);
			
			// Cleared so the list must be received again. For Fortumo and Nook it is set back to
			// true further down in this same method.
			isProductListReceived = false;
			 UpdateCounterfeitItems();
			if (GameState.AMAZON)
			{
				retrieveAmazonItemList();
			}
			else if (!GameState.NOOK && !GameState.OUYA && !GameState.ANDROID_FORTUMO_BILLING)
			{
				initGoogleIAB();
			}
			
			// Resets any overlay or pending product ID left from the previous visit.
			EnablePurchaseProcessing(false);
			
			RemoveUsedFreeCoinsElementsFromScrollList();
			if (!GameState.ANDROID_FORTUMO_BILLING)
			{
				RemoveFortumoOnlyElementsFromScrollList();
			}
			
			// "Limit Coin" feature
			if(GameState.Instance.IsDrawLimitCoin && (ScrollList.GetItem(9) as IUIObject).name == "StoreCoins2"){
				ScrollList.RemoveItem(9);
			}
            // On the Telecom platform the fifth grub item shows different text and price. The
            // Telecom branch of the success callback grants 50 grubs for that pack instead of 80,
            // to match.
            if (PaySdk.Instance.GetPlatform == Platform.Telecom)
            {
                if (StoreGrub5Text != null)
                {
                    StoreGrub5Text.Text = "50只佣兵";
                }
                if (StoreGrub5Price != null)
                {
                    StoreGrub5Price.Text = " 20.00";
                }
            }
            else
            {
                // On other platforms only the x position of the price label moves to 4, while y
                // and z stay as they were.
                var position = StoreGrub5Price.transform.localPosition;
                StoreGrub5Price.transform.localPosition = new Vector3(4,position.y,position.z);
            }
			
			
			if( IsScrollingToCoins )
			{
				ScrollList.ScrollToItem( CoinsScrollToItem, 0.0f );
			}
			else
			{
				ScrollList.ScrollListTo(0.0f);
			}
			updateCounterfeitItem(coinCounterfeiter, GameState.Instance.CoinCounterfeit);
			updateCounterfeitItem(premiumCounterfeiter, GameState.Instance.PremiumCounterfeit);
			System.GC.Collect();
        }
        else
        {
			// First enable only: creates the Amazon listener object once and keeps it as
			// _amazonManager, with no parent.
			if (GameState.AMAZON)
			{
				// initialize the Amazon IAP Listener
				if (!_amazonManager)
				{
					_amazonManager = new GameObject("AmazonIAPManager");
					_amazonManager.transform.parent = null;
					_amazonManager.AddComponent( typeof( AmazonIAPManager ) );
				}
	        }
			else if (GameState.NOOK || GameState.ANDROID_FORTUMO_BILLING)
			{
				// On Nook and Fortumo billing, items lacking service credentials are removed at
				// first enable.
				RemoveInvalidFortumoItemsFromScrollList();
			}
		}
		
		 // Runs on every enable, including the first one, so the cloner items show their owned
		 // state from saved GameState.
		 UpdateCounterfeitItems();
		
		// Subscriptions are made on every enable and mirrored in OnDisable, so each handler stays
		// registered only while the panel is active. The same platform checks must be kept in both
		// methods.
		if (GameState.AMAZON)
		{
			AmazonIAPManager.itemDataRequestFailedEvent += itemDataRequestFailedEvent;
			AmazonIAPManager.itemDataRequestFinishedEvent += itemDataRequestFinishedEvent;
			AmazonIAPManager.purchaseFailedEvent += purchaseFailedEvent;
			AmazonIAPManager.purchaseSuccessfulEvent += purchaseSuccessfulEvent;
			AmazonIAPManager.purchaseUpdatesRequestFailedEvent += purchaseUpdatesRequestFailedEvent;
			AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += purchaseUpdatesRequestSuccessfulEvent;
			AmazonIAPManager.onSdkAvailableEvent += onSdkAvailableEvent;
			AmazonIAPManager.onGetUserIdResponseEvent += onGetUserIdResponseEvent;
		}
		else if (GameState.NOOK || GameState.ANDROID_FORTUMO_BILLING)
		{
			if (GameState.ANDROID_FORTUMO_BILLING)
			{
				FortumoPay.Fortumo.EnablePaymentBroadcast("com.lanvadex.permissions.PAYMENT_INFO_BROADCAST_PERMISSION");
			}
			
            // Fortumo and Nook have no product list to fetch, so payment is assumed available
            // right away.
            canMakePayments = true;
            isProductListReceived = true;
            isPurchaseProcessing = false;
			RemoveInvalidFortumoItemsFromScrollList();
			
			FortumoPay.Fortumo.SetLoggingEnabled(true);
		}
		else if (!GameState.NOOK && !GameState.OUYA && !GameState.ANDROID_FORTUMO_BILLING)
		{
			GoogleIABManager.billingSupportedEvent += billingSupport;
			GoogleIABManager.billingNotSupportedEvent += billingNotSupported;
			GoogleIABManager.purchaseSucceededEvent += purchaseSuccessful;
			GoogleIABManager.purchaseFailedEvent += purchaseFailed;
			GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceeded;
			GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailed;
            GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceeded;
			GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailed;
		}
		
        // Keeps the coin and grub labels in sync when a MoreCoinsItem changes the balances.
        MoreCoinsItem.CoinsUpdated += OnCoinsUpdated;
        MoreCoinsItem.GrubsUpdated += OnGrubsUpdated;
		
		ScrollList.repositionOnEnable = false;
		
		
		// for sdk
		PaySdk.Instance.callBackSuccessFunDelegate += new PaySdk.CallBackDelegate(Instance_callBackSuccessFunDelegate);
		
		PaySdk.Instance.callBackFailFunDelegate += new PaySdk.CallBackDelegate(Instance_callBackFailFunDelegate);
	}
	
	private void UpdateCounterfeitItems()
	{
		updateCounterfeitItem(coinCounterfeiter, GameState.Instance.CoinCounterfeit);
		updateCounterfeitItem(premiumCounterfeiter, GameState.Instance.PremiumCounterfeit);
	}
	
	/// <summary>
	/// Also runs the first time the panel is disabled. That is when isInitialized becomes true, so
	/// the first visit is not reported to OnCoinStoreLeave.
	/// </summary>
	void OnDisable()
	{
        if( isInitialized )
            SessionStats.Instance.OnCoinStoreLeave();
        
		isInitialized = true;
		IsScrollingToCoins = false;
		
		if (GameState.AMAZON)
		{
			AmazonIAPManager.itemDataRequestFailedEvent -= itemDataRequestFailedEvent;
			AmazonIAPManager.itemDataRequestFinishedEvent -= itemDataRequestFinishedEvent;
			AmazonIAPManager.purchaseFailedEvent -= purchaseFailedEvent;
			AmazonIAPManager.purchaseSuccessfulEvent -= purchaseSuccessfulEvent;
			AmazonIAPManager.purchaseUpdatesRequestFailedEvent -= purchaseUpdatesRequestFailedEvent;
			AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= purchaseUpdatesRequestSuccessfulEvent;
			AmazonIAPManager.onSdkAvailableEvent -= onSdkAvailableEvent;
			AmazonIAPManager.onGetUserIdResponseEvent -= onGetUserIdResponseEvent;
		}
		else if (!GameState.NOOK && !GameState.OUYA && !GameState.ANDROID_FORTUMO_BILLING)
		{
			GoogleIABManager.billingSupportedEvent -= billingSupport;
			GoogleIABManager.billingNotSupportedEvent -= billingNotSupported;
			GoogleIABManager.purchaseSucceededEvent -= purchaseSuccessful;
			GoogleIABManager.purchaseFailedEvent -= purchaseFailed;
			GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceeded;
			GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailed;
			GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceeded;
			GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailed;
		}
		
        MoreCoinsItem.CoinsUpdated -= OnCoinsUpdated;
        MoreCoinsItem.GrubsUpdated -= OnGrubsUpdated;
		
		// Removal works with a freshly built delegate because delegates compare equal by target
		// and method.
		PaySdk.Instance.callBackSuccessFunDelegate -= new PaySdk.CallBackDelegate(Instance_callBackSuccessFunDelegate);
		
		PaySdk.Instance.callBackFailFunDelegate -= new PaySdk.CallBackDelegate(Instance_callBackFailFunDelegate);
	}
	
	void Start()
	{
		// Each entry of ItemGameObjects is a tappable button. Its index is stored in btn.data, and
		// its parent object carries the MoreCoinsItem that OnInput, GetProduct and both
		// requestToBuyItem overloads look up.
		for( int i = 0; i < ItemGameObjects.Length; ++i )
		{
			GameObject gObj = ItemGameObjects[i];
			if( gObj == null ) continue;
			
			UIActionBtn btn = gObj.GetComponent<UIActionBtn>();
			btn.data = i;
			btn.AddInputDelegate( OnInput );
		}
      
		OnCoinsUpdated();
        OnGrubsUpdated();
		UpdateCounterfeitItems();
	}
	
	void OnInput( ref POINTER_INFO ptr )
	{
		if( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP )
		{
			// The tapped object is the button, so the item script is read from its parent. That is
			// the same layout set up in Start.
			MoreCoinsItem item = ptr.targetObj.gameObject.transform.parent.gameObject.GetComponent<MoreCoinsItem>();

			requestToBuyItem(item);
		}
	}
	
	/// <summary>
	/// Turns the item into a PaySdk pay code and starts the fee request. The two cloner IDs are
	/// checked before Type. Any other type, Rib for example, leaves PayCode as Null, and then no
	/// request is sent.
	/// </summary>
	public void requestToBuyItem(MoreCoinsItem moreCoinsScript)
	{
        // PayCode is shared with the success and failure callbacks. A second tap before the
        // callback arrives overwrites the first code, so the success callback would grant the
        // later item.
        PayCode = EnumPay.Null;
        if (moreCoinsScript.ProductID == "com.lanvadex.survivalrun.cloner0")
        {
            PayCode = EnumPay.CounterfeiterCoins;
        }
        else if (moreCoinsScript.ProductID == "com.lanvadex.survivalrun.cloner1")
        {
            PayCode = EnumPay.CounterfeiterGrubs;
        }
        else
        {
            switch (moreCoinsScript.Type)
            {
                case MoreCoinsItem.PurchaseType.CoinPack2:
                    PayCode = EnumPay.Coins3000;
                    break;
                case MoreCoinsItem.PurchaseType.CoinPack3:
                    PayCode = EnumPay.Coins10000;
                    break;
                case MoreCoinsItem.PurchaseType.CoinPack4:
                    PayCode = EnumPay.Coins75000;
                    break;
                case MoreCoinsItem.PurchaseType.CoinPack5:
                    PayCode = EnumPay.Coins200000;
                    break;
                case MoreCoinsItem.PurchaseType.GrubPack2:
                    PayCode = EnumPay.Grubs2;
                    break;
                case MoreCoinsItem.PurchaseType.GrubPack3:
                    PayCode = EnumPay.Grubs12;
                    break;
                case MoreCoinsItem.PurchaseType.GrubPack4:
                    PayCode = EnumPay.Grubs30;
                    break;
                case MoreCoinsItem.PurchaseType.GrubPack5:
                    PayCode = EnumPay.Grubs80;
                    break;
                default:
                    break;
            }

        }

        if (PayCode != EnumPay.Null)
        {
            // The result comes back asynchronously through Instance_callBackSuccessFunDelegate or
            // Instance_callBackFailFunDelegate.
            PaySdk.Instance.GetFee(PayCode, "RecvAndroidMessage");
        }
	}
	
	/// <summary>
	/// Searches the items for the first one whose ProductID matches and buys it. If no item
	/// matches, nothing is requested.
	/// </summary>
	public void requestToBuyItem(string productID)
	{
		for( int i = 0; i < ItemGameObjects.Length; ++i )
		{
			MoreCoinsItem moreCoinsScript = ItemGameObjects[i].gameObject.transform.parent.gameObject.GetComponent<MoreCoinsItem>();
			if (moreCoinsScript.ProductID == productID)
			{
				requestToBuyItem(moreCoinsScript);
				return;
			}
		}
	}
	
	private void OnCoinsUpdated()
	{
		// The "n0" format adds group separators and no decimals, so 1234567 shows as 1,234,567 in
		// an English culture.
		CoinText.Text = GameState.Instance.Coins.ToString("n0");
	}
	
	private void OnGrubsUpdated()
	{
        GrubText.Text = GameState.Instance.GrubCount.ToString();
	}
	
	private void OnBackPressed()
	{
		UIPanelManager.instance.BringIn( "LevelSelectPanel" );
	}
	
	private void OnStorePressed()
	{
		UIPanelManager.instance.BringIn( "StorePanel" );
	}
	
	/// <summary>
	/// Runs when the app regains focus. Unfocus events return early. If payments were never
	/// confirmed, the store setup is retried.
	/// </summary>
	void OnApplicationFocus(bool focus)
	{
		if (!focus)
			return;
		
		if (!canMakePayments)
		{
			if (GameState.AMAZON)
			{
				retrieveAmazonItemList();
			}
			else if (!GameState.NOOK)
			{
				initGoogleIAB();
			}
		}
		
		// Fortumo payments can move the player out of the app, so the overlay and currentProductID
		// are reset on return.
		if (GameState.ANDROID_FORTUMO_BILLING)
		{
			EnablePurchaseProcessing(false);
		}
	}
	
	
	/// <summary>
	/// Mirrors OnApplicationFocus for resume events. A pause with pause set to true returns early.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (pause)
			return;
		
		if (!canMakePayments)
		{
			if (GameState.AMAZON)
			{
				retrieveAmazonItemList();
			}
			else if (!GameState.NOOK)
			{
				initGoogleIAB();
			}
		}
		
		if (GameState.ANDROID_FORTUMO_BILLING)
		{
			EnablePurchaseProcessing(false);
		}
	}
	
	void OnApplicationQuit()
	{
		if (GameState.AMAZON || GameState.NOOK || GameState.OUYA || GameState.ANDROID_FORTUMO_BILLING)
		{
			return;
		}
	}
	
	private void retrieveGoogleInventory()
	{
		if (!queriedInventory)
		{
			queriedInventory = true;
		}
	}
	
	private void initGoogleIAB()
	{
		if ( canMakePayments && isProductListReceived )
			return;
    }
	
	/// <summary>
	/// Handler for the Google billing-supported event. It marks payments and the product list as
	/// ready before the inventory check.
	/// </summary>
	private void billingSupport()
	{
		canMakePayments = true;
		isProductListReceived = true;
		retrieveGoogleInventory();
	}
    
    public void billingNotSupported(string msg)
	{
		canMakePayments = false;
		isProductListReceived = false;
	}
	
	/// <summary>
	/// Credits every purchase in the inventory whose state is Purchased. Each credit goes through
	/// GetProduct, which adds the amount, saves and counts one more IAP.
	/// </summary>
	private void queryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		for (int i = 0; i < purchases.Count; i++)
		{
			if (purchases[i].purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
			{
				GetProduct(purchases[i].productId);
			} 
		}
	}
	
	private void queryInventoryFailed(string msg)
	{
		queriedInventory = false;
	}
	
	/// <summary>
	/// Credits the product unless a failure was recorded earlier and its ID equals this product ID.
	/// In that case it only resets the overlay.
	/// </summary>
	private void purchaseSuccessful(GooglePurchase purchase)
	{
		string productIdentifier = purchase.productId;
		if (!purchaseError || (purchaseError && productIdentifier != purchaseErrorItemID))
        {
            GetProduct(productIdentifier);
		}
		else
		{
			EnablePurchaseProcessing(false);
		}
	}
	
	private void purchaseFailed(string error)
	{
		purchaseError = true;
		purchaseErrorItemID = error;
		// When the store says the item is already owned, the item being bought is credited anyway,
		// using currentProductID.
		if (error == "Unable to buy item (response: 7:Item Already Owned)")
		{
			GetProduct(currentProductID);
		}
		
		EnablePurchaseProcessing(false);
	}
	
	private void consumePurchaseSucceeded(GooglePurchase purchase)
	{
	}
	
	private void consumePurchaseFailed(string error)
	{
	}
	
	// amazon IAP
	private void retrieveAmazonItemList()
	{
		// Asks Amazon for data on the coin, grub and cloner SKUs. The answer arrives in
		// itemDataRequestFinishedEvent or itemDataRequestFailedEvent.
		AmazonIAP.initiateItemDataRequest( new string[]{
			"com.lanvadex.survivalrun.newcoinpack2",
			"com.lanvadex.survivalrun.newcoinpack3",
			"com.lanvadex.survivalrun.newcoinpack4",
			"com.lanvadex.survivalrun.newcoinpack5",
			"com.lanvadex.survivalrun.grubpack2",
			"com.lanvadex.survivalrun.grubpack3",
			"com.lanvadex.survivalrun.grubpack4",
			"com.lanvadex.survivalrun.grubpack5",
			"com.lanvadex.survivalrun.cloner0",
			"com.lanvadex.survivalrun.cloner1",
		});
	}
	
	private void itemDataRequestFailedEvent()
	{
		isProductListReceived = false;
		EnablePurchaseProcessing(false);
	}

	/// <summary>
	/// Marks the store ready only when at least one item is available. An empty list leaves both
	/// flags unchanged.
	/// </summary>
	private void itemDataRequestFinishedEvent(List<string> unavailableSkus, List<AmazonItem> availableItems)
	{
		if (availableItems.Count > 0)
		{		
			isProductListReceived = true;
			canMakePayments = true;
		}
	}

	private void purchaseFailedEvent(string reason)
	{
		// "Already Entitled" for a cloner that GameState does not yet mark as owned is treated as
		// a purchase and credited. Any other failure resets the overlay and shows the failure
		// notice.
		if ( (reason == "Already Entitled" && currentProductID == "com.lanvadex.survivalrun.cloner0" && !GameState.Instance.CoinCounterfeit)
            || (reason == "Already Entitled" && currentProductID == "com.lanvadex.survivalrun.cloner1" && !GameState.Instance.PremiumCounterfeit) 
            )
		{
			GetProduct(currentProductID);
			return;
		}
		EnablePurchaseProcessing(false);
		GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPPurchaseFailNote);
	}

	private void purchaseSuccessfulEvent(AmazonReceipt receipt)
	{
		GetProduct(receipt.sku);
	}

	private void purchaseUpdatesRequestFailedEvent()
	{
		EnablePurchaseProcessing(false);
	}
	
	/// <summary>
	/// Restores the cloner unlocks from past receipts. A receipt for a cloner that is already owned
	/// is skipped, so the owned display is not refreshed twice.
	/// </summary>
	private void purchaseUpdatesRequestSuccessfulEvent(List<string> revokedSkus, List<AmazonReceipt> receipts)
	{
		foreach (var receipt in receipts)
		{
			if (receipt.sku == "com.lanvadex.survivalrun.cloner0" && !GameState.Instance.CoinCounterfeit)
			{
				GameState.Instance.CoinCounterfeit = true;
				updateCounterfeitItem(coinCounterfeiter, GameState.Instance.CoinCounterfeit);
			}
			if (receipt.sku == "com.lanvadex.survivalrun.cloner1" && !GameState.Instance.PremiumCounterfeit)
			{
				GameState.Instance.PremiumCounterfeit = true;
				updateCounterfeitItem(premiumCounterfeiter, GameState.Instance.PremiumCounterfeit);
			}
		}		
		EnablePurchaseProcessing(false);
	}
	
	private void onSdkAvailableEvent(bool isTestMode)
	{
	}
	
	private void onGetUserIdResponseEvent(string userId)
	{
	}
	
	// nook & fortumo
	
	private void PurchaseFortumoProduct(MoreCoinsItem moreCoinsScript)
	{
		// Credentials come from the item's Nook fields or Fortumo fields, depending on the
		// platform. On any other platform both stay empty and the error path runs.
		string serviceId = string.Empty;
		string inAppSecret = string.Empty;
		if (GameState.NOOK)
		{
			serviceId = moreCoinsScript.NookServiceID;
			inAppSecret = moreCoinsScript.NookInAppSecret;
		}
		else if (GameState.ANDROID_FORTUMO_BILLING)
		{
			serviceId = moreCoinsScript.FortumoServiceID;
			inAppSecret = moreCoinsScript.FortumoInAppSecret;
		}

		// Both the service ID and the secret must be non-empty. Otherwise no payment is started
		// and an error notice is shown.
		if (serviceId != string.Empty && inAppSecret != string.Empty)
		{
            FortumoPay.PaymentRequest request = new FortumoPay.PaymentRequest();
            
            request.serviceId = serviceId;
            request.appSecret = inAppSecret;
            
            // The icon is chosen by currency type. An item of any other currency type leaves
            // iconAndroidResourceId at its default.
            if (moreCoinsScript.currencyType == MoreCoinsItem.CurrencyType.Coins)
            {
                request.iconAndroidResourceId = 2130837505;
            }
            else if (moreCoinsScript.currencyType == MoreCoinsItem.CurrencyType.Grubs)
            {
                request.iconAndroidResourceId = 2130837506;
            }
            
            // The cloners are sent as non-consumable with a fixed product name. Every other
            // product is consumable and keeps the default name.
            if (moreCoinsScript.ProductID == "com.lanvadex.survivalrun.cloner0")
            {
                request.productName = "COIN CLONER";
                request.consumable = false;
            }
            else if (moreCoinsScript.ProductID == "com.lanvadex.survivalrun.cloner1")
            {
                request.productName = "GRUB CLONER";
                request.consumable = false;
            }
            else
            {
                request.consumable = true;
            }
            
			// The outcome is not returned here. It arrives later as a broadcast that Update polls
			// for.
			FortumoPay.Fortumo.MakePayment(request);
		}
		else
		{
			EnablePurchaseProcessing(false);
			GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPErrorNote);
		}
	}
	
	/// <summary>
	/// Checks only cloners that GameState does not yet mark as owned. A Billed status from the
	/// non-consumable query marks them owned and updates their display.
	/// </summary>
	private void CheckForManagedFortumoProducts()
	{
		if (!GameState.Instance.CoinCounterfeit)
		{
			if ((GameState.NOOK && FortumoPay.Fortumo.GetNonConsumablePaymentStatus("NOOK_COIN_CLONER_SERVICE_ID", "NOOK_COIN_CLONER_APP_SECRET", "Coin Cloner") == FortumoPay.MessageStatus.Billed)
				|| (GameState.ANDROID_FORTUMO_BILLING && FortumoPay.Fortumo.GetNonConsumablePaymentStatus("FORTUMO_COIN_CLONER_SERVICE_ID", "FORTUMO_COIN_CLONER_APP_SECRET", "Coin Cloner") == FortumoPay.MessageStatus.Billed)
				)
			{
				GameState.Instance.CoinCounterfeit = true;
				updateCounterfeitItem(coinCounterfeiter, GameState.Instance.CoinCounterfeit);
			}
		}
		
		if (!GameState.Instance.PremiumCounterfeit)
		{
			if ((GameState.NOOK && FortumoPay.Fortumo.GetNonConsumablePaymentStatus("NOOK_GRUB_CLONER_SERVICE_ID", "NOOK_GRUB_CLONER_APP_SECRET", "Grub Cloner") == FortumoPay.MessageStatus.Billed)
				|| (GameState.ANDROID_FORTUMO_BILLING && FortumoPay.Fortumo.GetNonConsumablePaymentStatus("FORTUMO_GRUB_CLONER_SERVICE_ID", "FORTUMO_GRUB_CLONER_APP_SECRET", "Grub Cloner") == FortumoPay.MessageStatus.Billed)
				)
			{
				GameState.Instance.PremiumCounterfeit = true;
				updateCounterfeitItem(premiumCounterfeiter, GameState.Instance.PremiumCounterfeit);
			}
		}
	}

	private void Update()
	{
		if (GameState.NOOK || GameState.ANDROID_FORTUMO_BILLING)
		{
			// Pull received broadcast id once every frame
			long mId = FortumoPay.Fortumo.PullBroadcastMessageId();
			if (mId > 0)
			{
				// Request payment info for a messageId
				FortumoPay.Fortumo.QueryPaymentResponse(
					mId,
					(response) => {
						switch (response.billingStatus)
						{
						case FortumoPay.MessageStatus.Billed:
							GetFortumoProduct(response);
							break;
						// A pending message changes nothing, so the overlay and state stay as they
						// are.
						case FortumoPay.MessageStatus.Pending:
							break;
						case FortumoPay.MessageStatus.Failed:
							EnablePurchaseProcessing(false);
							GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPErrorNote);
							break;
						// Not sent: the overlay is reset without showing any notice.
						case FortumoPay.MessageStatus.NotSent:
							EnablePurchaseProcessing(false);
							break;
						}
					}
				);
			}
		}
	}
	
	/// <summary>
	/// Coin and grub service IDs credit the creditAmount reported by Fortumo. Any other service ID
	/// is matched against each item's Nook or Fortumo service ID, and each matching item is
	/// credited through GetProduct.
	/// </summary>
	private void GetFortumoProduct(FortumoPay.PaymentResponse response)
	{
		if (response.serviceId == "FORTUMO_GRUB_SERVICE_ID")
		{
			// Int32.Parse throws on a missing or non-numeric creditAmount, so the credit and the
			// save are skipped. With "12", GrubCount goes up by 12.
			GameState.Instance.GrubCount += Int32.Parse(response.creditAmount);
			GameState.Instance.WriteSaveDataToMemCard();
			OnGrubsUpdated();
		}
		else if (response.serviceId == "FORTUMO_COIN_SERVICE_ID")
		{
			GameState.Instance.Coins += Int32.Parse(response.creditAmount);
			// Coin credits also raise TotalCoins. A creditAmount of "500" adds 500 to both totals.
			GameState.Instance.TotalCoins += Int32.Parse(response.creditAmount);
			GameState.Instance.WriteSaveDataToMemCard();
			OnCoinsUpdated();
		}
		else
		{
			for( int i = 0; i < ItemGameObjects.Length; ++i )
			{
				MoreCoinsItem moreCoinsScript = ItemGameObjects[i].gameObject.transform.parent.gameObject.GetComponent<MoreCoinsItem>();
				if (((GameState.NOOK && moreCoinsScript.NookServiceID == response.serviceId)
					|| (GameState.ANDROID_FORTUMO_BILLING && moreCoinsScript.FortumoServiceID == response.serviceId)))
				{
					GetProduct(moreCoinsScript.ProductID);
				}
			}
		}
		
		EnablePurchaseProcessing(false);
	}
	
	/// <summary>
	/// Hides the purchase overlay by moving it off to 1110, 1110 and deactivating it. It also
	/// clears isPurchaseProcessing and currentProductID.
	/// </summary>
	private void EnablePurchaseProcessing(bool isEnabled)
    {
		isEnabled = false;
		isPurchaseProcessing = isEnabled;
		PurchaseProcessingGameObject.transform.localPosition = new Vector3(1110.0f, 1110.0f, -7.0f);
		PurchaseProcessingGameObject.gameObject.SetActiveRecursively(false);
		currentProductID = String.Empty;
	}
	
	/// <summary>
	/// Credits every item whose ProductID matches, so duplicate IDs are granted once per item. The
	/// counts are added to GameState in one step, then saved, the labels refreshed and one IAP
	/// counted.
	/// </summary>
	private void GetProduct(string productIdentifier)
    {
		int coinCount = 0;
		int grubCount = 0;
		bool showNotification = true;
		for( int i = 0; i < ItemGameObjects.Length; ++i )
		{
			MoreCoinsItem moreCoinsScript = ItemGameObjects[i].gameObject.transform.parent.gameObject.GetComponent<MoreCoinsItem>();
			if (moreCoinsScript.ProductID == productIdentifier)
			{
				if (moreCoinsScript.Type == MoreCoinsItem.PurchaseType.Rib)
				{
					// The rib takes gear slot 0 if that slot is empty, and slot 1 otherwise.
					if (GameState.Instance.GetGearAtIndex(0) == StoreItem.Gear.None)
						GameState.Instance.SetGearAtIndex(0, StoreItem.Gear.Rib);
					else
						GameState.Instance.SetGearAtIndex(1, StoreItem.Gear.Rib);
					StoreItem.FireEventItemChanged();
					showNotification = false;
					GameState.Instance.SetBool(GameState.SaveKey.GearRib, true);
				}
				else if (moreCoinsScript.currencyType == MoreCoinsItem.CurrencyType.Coins)
				{
					AudioMgr.Instance.PlayAtVolume( SndBuy, 1.0f );
					if (moreCoinsScript.Type == MoreCoinsItem.PurchaseType.Cloner0)
					{
						GameState.Instance.CoinCounterfeit = true;
						updateCounterfeitItem(coinCounterfeiter, GameState.Instance.CoinCounterfeit);
						showNotification = false;
					}

					// A sale amount replaces the item's own Amount only for the product named in
					// currentSaleID and only when saleAmount is above 0. With a sale of 15000 on a
					// 10000-coin item, 15000 is credited.
					if (moreCoinsScript.ProductID == currentSaleID && saleAmount > 0)
					{
						coinCount += saleAmount;
					}
					else
					{
						coinCount += moreCoinsScript.Amount;
					}
				}
				else
				{
					AudioMgr.Instance.PlayAtVolume( SndGrubBuy, 1.0f );
					if (moreCoinsScript.Type == MoreCoinsItem.PurchaseType.Cloner1)
					{
						GameState.Instance.PremiumCounterfeit = true;
						updateCounterfeitItem(premiumCounterfeiter, GameState.Instance.PremiumCounterfeit);
						showNotification = false;
					}

					// Same sale rule as for coins, applied to grub items.
					if (moreCoinsScript.ProductID == currentSaleID && saleAmount > 0)
					{
						grubCount += saleAmount;
					}
					else
					{
						grubCount += moreCoinsScript.Amount;
					}
				}
			}
		}
		
		GameState.Instance.Coins += coinCount;
		GameState.Instance.TotalCoins += coinCount;
		GameState.Instance.GrubCount += grubCount;
		
		GameState.Instance.WriteSaveDataToMemCard();
		OnCoinsUpdated();
		OnGrubsUpdated();
		GameState.Instance.TotalIAPs++;
		SessionStats.Instance.OnCoinStorePurchase( productIdentifier );
		EnablePurchaseProcessing(false);
		
		// Only the Amazon path shows the success notice here.
		if (GameState.AMAZON)
		{
			GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPPurchaseSuccessNote);
		}
	}
	
	/// <summary>
	/// Removes the item whose ProductID equals entry 16 of MoreCoinsItem.ProductIDs while GameState
	/// says the rib cannot be bought.
	/// </summary>
	public void RemoveUsedFreeCoinsElementsFromScrollList()
	{
		for (int i = 0; i < ScrollList.sceneItems.Length; i++)
		{
			IUIListObject item = ScrollList.GetItem(i);
			if (item != null)
			{
				MoreCoinsItem moreCoinsScript = item.gameObject.GetComponent<MoreCoinsItem>();
				if (moreCoinsScript && moreCoinsScript.ProductID == MoreCoinsItem.ProductIDs[16] && !GameState.Instance.IsRibBuyable)
				{
					ScrollList.RemoveItem(i);
					FireEventItemRemovedFromList(moreCoinsScript);
					// RemoveItem shifts the later items down by one, so the index is decremented
					// to look at the item that moved into this slot.
					i--;
				}
			}
		}
	}
	
	/// <summary>
	/// Removes items lacking a service ID or a secret for the current platform, Nook or Fortumo.
	/// The items whose IDs are entries 0 and 1 of MoreCoinsItem.ProductIDs are always kept.
	/// </summary>
	public void RemoveInvalidFortumoItemsFromScrollList()
	{
		for (int i = 0; i < ScrollList.sceneItems.Length; i++)
		{
			IUIListObject item = ScrollList.GetItem(i);
			if (item != null)
			{
				MoreCoinsItem moreCoinsScript = item.gameObject.GetComponent<MoreCoinsItem>();
				if (moreCoinsScript)
				{
					if (GameState.NOOK)
					{
						if (moreCoinsScript.ProductID != MoreCoinsItem.ProductIDs[0] && moreCoinsScript.ProductID != MoreCoinsItem.ProductIDs[1])
						{
							if (moreCoinsScript.NookServiceID == String.Empty
								|| moreCoinsScript.NookInAppSecret == String.Empty
								)
							{
								ScrollList.RemoveItem(i);
								FireEventItemRemovedFromList(moreCoinsScript);
								i--;
							}
						}
					}
					else if (GameState.ANDROID_FORTUMO_BILLING)
					{
						if (moreCoinsScript.ProductID != MoreCoinsItem.ProductIDs[0] && moreCoinsScript.ProductID != MoreCoinsItem.ProductIDs[1])
						{
							if (moreCoinsScript.FortumoServiceID == String.Empty
								|| moreCoinsScript.FortumoInAppSecret == String.Empty
								)
							{
								ScrollList.RemoveItem(i);
								FireEventItemRemovedFromList(moreCoinsScript);
								i--;
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Takes out items marked FortumoCarrierBillingOnly. OnEnable calls this when Fortumo billing
	/// is off.
	/// </summary>
	public void RemoveFortumoOnlyElementsFromScrollList()
	{
		for (int i = 0; i < ScrollList.sceneItems.Length; i++)
		{
			IUIListObject item = ScrollList.GetItem(i);
			if (item != null)
			{
				MoreCoinsItem moreCoinsScript = item.gameObject.GetComponent<MoreCoinsItem>();
				if (moreCoinsScript && moreCoinsScript.FortumoCarrierBillingOnly)
				{
					ScrollList.RemoveItem(i);
					FireEventItemRemovedFromList(moreCoinsScript);
					i--;
				}
			}
		}
	}
	
	/// <summary>
	/// For an owned cloner it clears the price, removes the tap handler so the item cannot be
	/// bought again, and raises the owned event. In both cases it then swaps the buy button and the
	/// bought display. A null item is ignored.
	/// </summary>
	public void updateCounterfeitItem(MoreCoinsItem item, bool counterfeiterOwned)
	{
	    if (item == null) return;

		if (counterfeiterOwned)
		{
			item.priceDisplay.Text = string.Empty;
			
      		UIActionBtn	btn	= item.gameObject.GetComponentInChildren<UIActionBtn>();
			if (btn)
			{
	      		btn.RemoveInputDelegate( OnInput );
			}
			
			FireEventItemMarkedAsOwned(item);
		}
		
		// The not-owned case only swaps the displays back. It does not restore the tap handler.
		displayGameObject(item.buyButton, !counterfeiterOwned);
		displayGameObject(item.boughtDisplay, counterfeiterOwned);
	}
	
	/// <summary>
	/// Stores the sale used by GetProduct. Calling it with saleAmt 0 turns the sale override off.
	/// </summary>
	public void updateSaleInfo( string saleID, int saleAmt )
	{
		currentSaleID = saleID;
		saleAmount = saleAmt;
	}
	
	/// <summary>
	/// Shows or hides by z position instead of activation: -0.75 shows the object, and 1000 pushes
	/// it back so it is hidden.
	/// </summary>
	private void displayGameObject(GameObject gObject, bool display)
	{
		var position = gObject.transform.localPosition;
		position.z = display ? -0.75f : 1000.0f;
		gObject.transform.localPosition = position;
	}

    /// <summary>
    /// Set by requestToBuyItem and read by both PaySdk callbacks. EnumPay.Null means no purchase is
    /// pending.
    /// </summary>
    public EnumPay PayCode { get; set; }
    /// <summary>
    /// Grants the item named by PayCode, shows the success notice and records a price for
    /// analytics. A Null or unknown code grants nothing and records a price of 0.
    /// </summary>
    void Instance_callBackSuccessFunDelegate()
    {
        float price = 0;
        switch (PayCode)
        {
            case EnumPay.CounterfeiterCoins:
                GameState.Instance.CoinCounterfeit = true;
                updateCounterfeitItem(coinCounterfeiter, GameState.Instance.CoinCounterfeit);
                GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPPurchaseSuccessNote);
                price = 20;
                break;
            case EnumPay.CounterfeiterGrubs:
                GameState.Instance.PremiumCounterfeit = true;
                updateCounterfeitItem(premiumCounterfeiter, GameState.Instance.PremiumCounterfeit);
                GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPPurchaseSuccessNote);
                price = 20;
                break;
            case EnumPay.Coins10000:
                GameState.Instance.Coins += 10000;
                OnCoinsUpdated();
                GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPPurchaseSuccessNote);
                price = 2;
                break;
            case EnumPay.Coins200000:
                GameState.Instance.Coins += 200000;
                OnCoinsUpdated();
                GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPPurchaseSuccessNote);
                price = 20;
                break;
            case EnumPay.Coins3000:
                // The 3000-coin pack can be bought only once. The flag is set and item 9 is
                // removed from the list when its name matches, and OnEnable repeats that removal
                // on later visits.
                GameState.Instance.IsDrawLimitCoin = true;
                if ((ScrollList.GetItem(9) as IUIObject).name == "StoreCoins2")
                {
                    ScrollList.RemoveItem(9);
                }
                GameState.Instance.Coins += 3000;
                GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPPurchaseSuccessNote);
                price = 0;
                OnCoinsUpdated();
                break;
            case EnumPay.Coins75000:
                GameState.Instance.Coins += 75000;
                GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPPurchaseSuccessNote);
                price = 12;
                OnCoinsUpdated();
                break;
            case EnumPay.Grubs12:
                GameState.Instance.GrubCount += 12;
                OnGrubsUpdated();
                GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPPurchaseSuccessNote);
                price = 6;
                break;
            case EnumPay.Grubs2:
                GameState.Instance.GrubCount += 2;
                OnGrubsUpdated();
                GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPPurchaseSuccessNote);
                price = 2;
                break;
            case EnumPay.Grubs30:
                GameState.Instance.GrubCount += 30;
                OnGrubsUpdated();
                GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPPurchaseSuccessNote);
                price = 15;
                break;
            case EnumPay.Grubs80:
                // Telecom grants 50 grubs for this pack, the amount shown by the text OnEnable
                // sets.
                if (PaySdk.Instance.GetPlatform == Platform.Telecom)
                {
                    GameState.Instance.GrubCount += 50;
                }
                else
                {
                    GameState.Instance.GrubCount += 80;
                }
                OnGrubsUpdated();
                GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPPurchaseSuccessNote);
                price = 30;
                break;
            default:
                break;
        }
        // On Telecom the recorded price is capped at 20, so the Grubs80 price of 30 is recorded as
        // 20.
        if (PaySdk.Instance.GetPlatform == Platform.Telecom)
        {
            price = price > 20 ? 20 : price;
        }
        // StartCoroutine runs PayAdd up to its first yield right away. PayAdd therefore copies
        // PayCode before the next line resets it to Null.
        StartCoroutine(PayAdd(price));
        PayCode = EnumPay.Null;
    }
    IEnumerator PayAdd(float money)
    {
        EnumPay payCode = PayCode;
        // The analytics call is made one frame later, using the pay code copied before the yield.
        yield return null;
        UmengGameAnalytics.Instance.PayApp(money, PaySdk.Instance.GetPrpoName(payCode), 1, money);
    }
	/// <summary>
	/// Clears the pending pay code and shows the error notice. Nothing is granted.
	/// </summary>
	void Instance_callBackFailFunDelegate()
	{
        PayCode = EnumPay.Null;
        GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPErrorNote);
	}
	
	#region Exposed Variables

    public SpriteText StoreGrub5Text;
    public SpriteText StoreGrub5Price;
	
	/// <summary>
	/// The coin and grub cloner items, updated by updateCounterfeitItem whenever ownership changes.
	/// Either one may be left unset, since updateCounterfeitItem ignores null.
	/// </summary>
	public MoreCoinsItem coinCounterfeiter;
	public MoreCoinsItem premiumCounterfeiter;
	
	public MoreCoinsItem ribItem;

	/// <summary>
	/// Product ID of the item on sale, paired with saleAmount. It is set through updateSaleInfo and
	/// read by GetProduct.
	/// </summary>
	public string currentSaleID;
	public int saleAmount;

	#endregion
	
	public delegate void MoreCoinsEventHandler(MoreCoinsItem item);
}
