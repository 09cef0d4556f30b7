/*
 * Sells a fixed set of items as one purchase through PaySdk. A tap on the buy button subscribes
 * this bag's success and fail handlers, maps the name of IsWhichGiftBag to a pay code and requests
 * the fee. PayCode carries the chosen code from that request to the callback. On success every
 * GiftBagItem is granted, the matching draw flag is set in GameState, all gift bags are cancelled
 * and the payment is logged a frame later. On failure an error note is shown instead. Both
 * handlers unsubscribe themselves, so each attempt is answered by one callback pair.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GiftBag : MonoBehaviour 
{	
	[SerializeField]
	string 							_productID;
	
	[SerializeField]
	List<GiftBagItem> 				_items;
	
	[SerializeField]
	UIActionBtn 					_buyButton;
	
	public GameObject IsWhichGiftBag=null;
	public EnumPay PayCode { get; set; }

	static Dictionary<string, int> productCounts;
	
	public void UpdateGiftBag()
	{
		for (int i = 0; i < _items.Count; ++i)
		{
			_items[i].UpdateItem();	
		}
		
		_buyButton.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
	}
	
	public void OnInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			OnBuyButtonPressed();
		}	
	}
	
	void Awake () 
	{
		_buyButton.AddInputDelegate(OnInput);
	}

	void OnBuyButtonPressed()
	{
		if(PaySdk.Instance.IsHaveCallBackSuccessFun())
		{
			PaySdk.Instance.callGiftBagBackSuccessFunDelegate+=Instance_callBackSuccessFunDelegate;
		}
		if (PaySdk.Instance.IsHaveCallBackFailFun())
		{
			PaySdk.Instance.callGiftBagBackFailFunDelegate+=Instance_callBackFailFunDelegate;
		}

		PayCode=EnumPay.Null;
		// Only these three object names yield a pay code; any other name leaves PayCode at Null,
		// and no fee is requested.
		switch (IsWhichGiftBag.name) {
		case "GiftBagGreen":
			PayCode=EnumPay.GiftBagGreen;
			break;
		case "GiftBagOverflow":
			PayCode=EnumPay.GiftBagOverflow;
			break;
		case "GiftBagLocalTyrant":
			PayCode=EnumPay.GiftBagLocalTyrant;
			break;
		default:
			break;
				}
		if (PayCode != EnumPay.Null) {
			PaySdk.Instance.GetFee(PayCode,"RecvAndroidMessageGiftBag");
		}
	}

	private void Instance_callBackSuccessFunDelegate ()
	{
			float payment=0f;
		
		switch(PayCode)
		{
		case EnumPay.GiftBagGreen:
			GameState.Instance.IsDrawGreen = true;
			payment=10;
			break;
		case EnumPay.GiftBagOverflow:
			GameState.Instance.IsDrawOverflow = true;
			payment=20;
			break;
		case EnumPay.GiftBagLocalTyrant:
			GameState.Instance.IsDrawLocalTyrant = true;
			payment=30;
			break;
		default:
			break;
		}
		for (int i = 0; i < _items.Count; ++i)
		{
			_items[i].BuyItem();
		}
		
			GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPPurchaseSuccessNote);
			GameState.CancelAllGiftBag();

		// Caps the logged amount on Telecom: a LocalTyrant purchase logs 20 there instead of 30,
		// while Green (10) and Overflow (20) are unchanged.
		if(PaySdk.Instance.GetPlatform==Platform.Telecom && payment>20)
			{
				payment=20;
			}
			// The code is passed as an argument because PayCode is cleared below, before the
			// coroutine resumes on the next frame.
			StartCoroutine(PayAdd(payment, PayCode));

		PayCode=EnumPay.Null;
		PaySdk.Instance.callGiftBagBackSuccessFunDelegate-=Instance_callBackSuccessFunDelegate;
		PaySdk.Instance.callGiftBagBackFailFunDelegate-=Instance_callBackFailFunDelegate;
		}

	IEnumerator PayAdd(float money, EnumPay code)
	{
		yield return null;
		UmengGameAnalytics.Instance.PayApp(money,PaySdk.Instance.GetPrpoName(code), 1,money );
	}

	private void Instance_callBackFailFunDelegate ()
	{

		PayCode=EnumPay.Null;
		GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPErrorNote);
		GameState.CancelAllGiftBag();
		PaySdk.Instance.callGiftBagBackSuccessFunDelegate-=Instance_callBackSuccessFunDelegate;
		PaySdk.Instance.callGiftBagBackFailFunDelegate-=Instance_callBackFailFunDelegate;
	}
}
