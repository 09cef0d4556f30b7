/*
 * Routes a payment result by key: one key reports failure, one does nothing, and any other key
 * reports success.
 */
using UnityEngine;


public class RecvAndroidMessagePlay : MonoBehaviour {

	
	void OnCallback(string key)
	{
		Debug.Log("pay CallBack");
		if(key=="100000")
		{
			PaySdk.Instance.CallPlayBackFailFun();
		}
		else if(key=="10000")
		{
		}
		else
		{
			PaySdk.Instance.CallPlayBackSuccessFun();
		}    
	}
	
}
