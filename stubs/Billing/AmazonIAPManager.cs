// Stand-in for the Amazon in-app purchasing plug-in's event hub. Only the failure of an item data
// request is ever raised (by AmazonIAP); no purchase ever succeeds.
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0067
public class AmazonIAPManager : MonoBehaviour
{
	public static event Action itemDataRequestFailedEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	public static event Action purchaseUpdatesRequestFailedEvent;
	public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
	public static event Action<bool> onSdkAvailableEvent;
	public static event Action<string> onGetUserIdResponseEvent;

	internal static void RaiseItemDataRequestFailed()
	{
		if (itemDataRequestFailedEvent != null)
		{
			itemDataRequestFailedEvent();
		}
	}
}
#pragma warning restore 0067
