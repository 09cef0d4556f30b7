/*
 * Routes a payment callback key to PaySdk: 100000 reports failure, 10000 does nothing, any other
 * key reports success.
 */
using UnityEngine;

public class RecvAndroidMessage : MonoBehaviour {

	//return key values
	private void OnCallback(string key)
	{  
		Debug.Log("pay CallBack");
		switch (key) 
		{
		case "100000":
			PaySdk.Instance.CallBackFailFun();
			break;
		case "10000":
			
			break;
		default:
			PaySdk.Instance.CallBackSuccessFun();
			break;
		}
	}
	
}
