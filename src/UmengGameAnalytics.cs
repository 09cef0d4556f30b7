/*
 * Wraps Umeng analytics calls for payments, purchases, item use, sign-in and sign-off, user level
 * and bonuses behind a static instance created with new. Every call is sent only on Android, and
 * only when the pay SDK has started and the network is reachable. Before sending, a call starts
 * the SDK if that has not yet succeeded. The channel and user id are taken from the pay SDK's
 * platform.
 */
using UnityEngine;
using Umeng;

public class UmengGameAnalytics : MonoBehaviour
{ 
	private static UmengGameAnalytics _instance = null;
	private bool isInit;
	
	/// <summary>
	/// Starting the SDK here means it may start the first time Instance is read; if the checks fail
	/// at that point, later calls retry.
	/// </summary>
	public UmengGameAnalytics()
	{
		InitializeApp();
	}
	
	public static UmengGameAnalytics Instance
	{
		get
		{
			// Compared as a plain reference: the engine counts a component made with new as
			// null, which would build a new instance and start the SDK again on every call.
			if((object)_instance == null)
			{
				_instance = new UmengGameAnalytics();
			}
			return _instance;
		}
	}
		
	private static string Key
	{
		get
		{
			return "YOUR_UMENG_APP_KEY";
		}
	}

    	/// <summary>
    	/// Returns false when the pay SDK has not started. Otherwise it returns true only for
    	/// carrier-data or local-network reachability, and false for every other state.
    	/// </summary>
    	private static bool IsReachability
    	{
        		get
        		{
           			 if (PaySdk.Instance.isStartSdk == false)
            			 {
                			return false;
           			 }
					
					 if (Application.internetReachability == NetworkReachability.NotReachable) 
       			 	 {
       			 	 	return false;
        		  	 }
                	else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) 
        		  	 {
              		  	return true;
        		  	 }
           			 else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) 
            		 {
              		  	return true;
           			 }

            		 return false;
        		}
   	}
		
	//设备标识
	private static string UserId
	{
		get
		{
			// Joins the device identifier and the platform's enum name with a dash, for example
			// "abc-Move".
			return SystemInfo.deviceUniqueIdentifier + "-" + PaySdk.Instance.GetPlatform.ToString();
		}	
	}

    	private static string Channel
    	{
        	get
        	{
			// Maps the three carrier platforms to fixed channel strings; any other platform gives
			// an empty channel.
			switch (PaySdk.Instance.GetPlatform)
        		{
        		case Platform.Link:
        		return "中国联通";
        
       		case Platform.Move:
        		return "中国移动";
        
        		case Platform.Telecom:
       		 	return "中国电信";
        
        		default:
       		 	return string.Empty;
        		}
        	}
   	}
		
	/// <summary>
	/// isInit is set only when this check passes, so each reporting method calls this again until a
	/// start succeeds.
	/// </summary>
	public void InitializeApp()
	{
		if (Application.platform == RuntimePlatform.Android && IsReachability)
		{
			Analytics.StartWithAppKeyAndChannelId(Key, Channel);
			Analytics.SetLogEnabled(true);
			isInit = true;
		}
	}		

	public void PayApp(double cash, double coin)
	{
		if (Application.platform == RuntimePlatform.Android && IsReachability)
		{
			if (isInit == false)
				InitializeApp();
			
			// This overload passes the platform as an int; the other overload passes the enum
			// value itself.
			GA.Pay(cash,(int)PaySdk.Instance.GetPlatform,coin);
		}
	}

	public void PayApp(double cash, string item, int num, double price)
	{
		if (Application.platform == RuntimePlatform.Android && IsReachability)
		{
			if (isInit == false)
				InitializeApp();
			
			GA.Pay(cash, PaySdk.Instance.GetPlatform, item, num, price);
		}
	}

	public void BuyApp(string item, int amount, double price)
	{
		if (Application.platform == RuntimePlatform.Android && IsReachability)
		{
			if (isInit == false)
				InitializeApp();
			
			GA.Buy(item, amount, price);
		}
	}

	public void UseApp(string item, int amount, double price)
	{
		if (Application.platform == RuntimePlatform.Android && IsReachability)
		{
			if (isInit == false)
				InitializeApp();
			
			GA.Use(item, amount, price);
		}
	}

	public void ProfileSignInApp()
	{
		if (Application.platform == RuntimePlatform.Android && IsReachability)
		{
			if (isInit == false)
				InitializeApp();
			
			GA.ProfileSignIn(UserId);
		}
	}

	public void ProfileSignOffApp()
	{
		if (Application.platform == RuntimePlatform.Android && IsReachability)
		{
			if (isInit == false)
				InitializeApp();
			
			GA.ProfileSignOff();
		}
	}

	public void SetUserLevelApp(int level)
	{
		if (Application.platform == RuntimePlatform.Android && IsReachability)
		{
			if (isInit == false)
				InitializeApp();
			
			GA.SetUserLevel(level);
		}
	}

	public void BonusApp(double coin)
	{
		if (Application.platform == RuntimePlatform.Android && IsReachability)
		{
			if (isInit == false)
				InitializeApp();
			
			// The bonus is always reported with a fixed second argument of 1.
			GA.Bonus(coin, 1);
		}
	}
}
