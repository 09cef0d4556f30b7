/*
 * Routes a payment callback key to PaySdk's GoOn handlers: 100000 calls the fail one, 10000 is
 * ignored, anything else calls success.
 */
using UnityEngine;

public class RecvAndroidMessageGoOn : MonoBehaviour
{
	
	//return key values
	private void OnCallback(string key)
	{  
		Debug.Log("pay CallBack");
		switch (key) 
		{
		case "100000":
			PaySdk.Instance.CallGoOnBackFailFun();
			break;
		case "10000":
			
			break;
		default:
			PaySdk.Instance.CallGoOnBackSuccessFun();
			break;
		}
	}
}
