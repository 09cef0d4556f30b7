/*
 * Sets up one store entry whose product ID and amount come from static tables indexed by its
 * PurchaseType. Awake finds the child button, registers OnInput for its input, and looks up this
 * item's ID and amount. On the Telecom platform it first changes one shared amount, so every item
 * sees the new value. Static CoinsUpdated and GrubsUpdated events let other code be told when a
 * currency changes, through the two Fire methods.
 */
using UnityEngine;

public class MoreCoinsItem : MonoBehaviour {
    /// <summary>
    /// Indexed by the int value of PurchaseType, so entries must stay in that enum's order; both
    /// hold 19 entries.
    /// </summary>
    public static string[] ProductIDs = new string[] {
        "LikeSurvivalRun",
        "LikeF84Games",
        "com.f84games.survivalrun.newcoinpack0",
        "com.f84games.survivalrun.newcoinpack1",
        "com.f84games.survivalrun.newcoinpack2",
        "com.f84games.survivalrun.newcoinpack3",
        "com.f84games.survivalrun.newcoinpack4",
        "com.f84games.survivalrun.newcoinpack5",
        "com.f84games.survivalrun.grubpack0",
        "com.f84games.survivalrun.grubpack1",
        "com.f84games.survivalrun.grubpack2",
        "com.f84games.survivalrun.grubpack3",
        "com.f84games.survivalrun.grubpack4",
        "com.f84games.survivalrun.grubpack5",
        "com.lanvadex.survivalrun.cloner0",
        "com.lanvadex.survivalrun.cloner1",
        "com.f84games.survivalrun.rib3",
        "com.fortumo.survivalrun.coins",
        "com.fortumo.survivalrun.grubs"
    };
    /// <summary>
    /// Amount for each PurchaseType at the same index, for example CoinPack2 (index 4) gives 3000
    /// and GrubPack2 (index 10) gives 2.
    /// </summary>
    static int[] ProductAmounts = new int[] {500, 500, 0, 0, 3000, 10000, 75000, 200000, 0, 0, 2, 12, 30, 80, 0, 0, 0, 0, 0};

    public enum PurchaseType : int {
        LikeSurvivalRun,
        LikeF84Games,
        CoinPack0,
        CoinPack1,
        CoinPack2,
        CoinPack3,
        CoinPack4,
        CoinPack5,
        GrubPack0,
        GrubPack1,
        GrubPack2,
        GrubPack3,
        GrubPack4,
        GrubPack5,
        Cloner0,
        Cloner1,
        Rib,
        FortumoCoins,
        FortumoGrubs
    }

    public static event ItemEventHandler CoinsUpdated;
    public static event ItemEventHandler GrubsUpdated;
    /// <summary>
    /// The null check skips the call when nothing has subscribed, since invoking a null event
    /// throws NullReferenceException.
    /// </summary>
    public static void FireEventCoinsUpdated() {
        if (CoinsUpdated != null) {
            CoinsUpdated();
        }
    }
    public static void FireEventGrubsUpdated() {
        if (GrubsUpdated != null) {
            GrubsUpdated();
        }
    }
    public delegate void ItemEventHandler();
    public enum CurrencyType {
        Coins,
        Grubs
    }

    public CurrencyType currencyType;
    public string ProductID;
	public int Amount;
	public string NookServiceID;
	public string NookInAppSecret;
    public string FortumoServiceID;
    public string FortumoInAppSecret;
    public bool FortumoCarrierBillingOnly;
    public PurchaseType Type;
	public GameObject Icon;
	UIActionBtn button;
	public SpriteText priceDisplay;
	public GameObject boughtDisplay;
	public GameObject buyButton;
	public SpriteText DescriptionText;
	
	void Awake()
	{
		// Needs a UIActionBtn on this object or a child; without one the next line throws
		// NullReferenceException.
		button = GetComponentInChildren<UIActionBtn>();
		button.AddInputDelegate(OnInput);
        // Type must already be set before Awake; a value outside the enum's range throws
        // IndexOutOfRangeException here.
        ProductID = ProductIDs[(int)Type];
        // This writes to the static array, so this lookup and every later one read 50 for
        // GrubPack5.
        if (PaySdk.Instance.GetPlatform == Platform.Telecom) {
            ProductAmounts[(int)PurchaseType.GrubPack5] = 50;
        }
        Amount = ProductAmounts[(int)Type];
	}
	
	void OnInput(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
		}
	}
}
