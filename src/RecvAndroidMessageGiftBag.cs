/*
 * Routes a gift bag payment callback key to PaySdk: 100000 reports failure, 10000 does nothing,
 * anything else reports success.
 */
using UnityEngine;

public class RecvAndroidMessageGiftBag : MonoBehaviour
{
	
	//return key values
	private void OnCallback(string key)
	{  
		Debug.Log("pay CallBack");
		switch (key) 
		{
		case "100000":
			PaySdk.Instance.CallGiftBagBackFailFun();
			break;
		case "10000":
			
			break;
		default:
			PaySdk.Instance.CallGiftBagBackSuccessFun();
			break;
		}
	}
}
