// Stand-in for the Google Play in-app billing plug-in's event hub. No Google Play here: nothing
// answers, so no event is ever raised and nothing is ever granted.
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0067
public class GoogleIABManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;
}
#pragma warning restore 0067
