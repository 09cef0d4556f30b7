/*
 * Quits the application on the exit key, or on any key when PaySdk reports no reachability.
 */
using UnityEngine;

public class RecvAndroidExitMessage : MonoBehaviour
{
	
	private void OnCallback(string key)
	{  
		Debug.Log("pay CallBack");
		
		if (key == "exit")
		{
			Application.Quit();
		}
		else if (!PaySdk.Instance.IsReachability)
		{
			Application.Quit();
		}
	}
}
