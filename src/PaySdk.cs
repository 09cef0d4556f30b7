using UnityEngine;

/// <summary>
/// Bridge to the carrier-billing SDK. A charge is started with GetFee(payCode, receiver); the SDK
/// answers by sending "OnCallback" with a key to the receiver object (RecvAndroidMessage,
/// RecvAndroidMessagePlay, RecvAndroidMessageGiftBag, RecvAndroidMessageGoOn), which calls back
/// into the matching Call*Fun here, and that raises the delegate the screen subscribed to.
/// </summary>
public class PaySdk
{
	public delegate void CallBackDelegate();

	// Store screen (MoreCoinsPanel)
	public event CallBackDelegate callBackSuccessFunDelegate;
	public event CallBackDelegate callBackFailFunDelegate;
	// Cloner purchase during a run (GameplayPanel)
	public event CallBackDelegate callPlayBackSuccessFunDelegate;
	public event CallBackDelegate callPlayBackFailFunDelegate;
	// Gift bags
	public event CallBackDelegate callGiftBagBackSuccessFunDelegate;
	public event CallBackDelegate callGiftBagBackFailFunDelegate;
	// Paid continue (SaveMePanel)
	public event CallBackDelegate callGoOnBackSuccessFunDelegate;
	public event CallBackDelegate callGoOnBackFailFunDelegate;

	private static PaySdk instance = null;

	// Set once the billing SDK has started; analytics report nothing before that.
	public bool isStartSdk = false;

	private bool isMusic = true;

	public static PaySdk Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new PaySdk();
			}
			return instance;
		}
	}

	private PaySdk()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			isStartSdk = CarrierBilling.Init();
		}
	}

	/// <summary>
	/// The carrier the SDK bills through.
	/// </summary>
	public Platform GetPlatform
	{
		get { return CarrierBilling.Carrier; }
	}

	/// <summary>
	/// The carrier's music setting, as last read by IsMusicEnabled (on until then).
	/// </summary>
	public bool IsMusic
	{
		get { return isMusic; }
	}

	public bool IsReachability
	{
		get { return Application.internetReachability != NetworkReachability.NotReachable; }
	}

	/// <summary>
	/// Reads the carrier's music setting into IsMusic.
	/// </summary>
	public void IsMusicEnabled()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			isMusic = CarrierBilling.IsMusicEnabled();
		}
	}

	/// <summary>
	/// Starts a charge. The answer comes as "OnCallback" to the object named receiverObjectName.
	/// Without the SDK (not Android) the charge fails at once.
	/// </summary>
	public void GetFee(EnumPay payCode, string receiverObjectName)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			CarrierBilling.Pay(payCode.ToString(), receiverObjectName);
		}
		else
		{
			GameObject receiver = GameObject.Find(receiverObjectName);
			if (receiver != null)
			{
				receiver.SendMessage("OnCallback", "100000");
			}
		}
	}

	/// <summary>
	/// The item name reported to analytics for a pay point.
	/// </summary>
	public string GetPrpoName(EnumPay payCode)
	{
		switch (payCode)
		{
		case EnumPay.Continue:
			return "Continue";
		case EnumPay.CounterfeiterCoins:
			return "Coin Cloner";
		case EnumPay.CounterfeiterGrubs:
			return "Grub Cloner";
		case EnumPay.Coins3000:
			return "3000 Coins";
		case EnumPay.Coins10000:
			return "10000 Coins";
		case EnumPay.Coins75000:
			return "75000 Coins";
		case EnumPay.Coins200000:
			return "200000 Coins";
		case EnumPay.Grubs2:
			return "2 Grubs";
		case EnumPay.Grubs12:
			return "12 Grubs";
		case EnumPay.Grubs30:
			return "30 Grubs";
		case EnumPay.Grubs80:
			return "80 Grubs";
		case EnumPay.GiftBagGreen:
			return "Green Gift Bag";
		case EnumPay.GiftBagOverflow:
			return "Overflow Gift Bag";
		case EnumPay.GiftBagLocalTyrant:
			return "Local Tyrant Gift Bag";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Shows the carrier's exit dialog; it answers "exit" to the receiver when the player leaves.
	/// </summary>
	public void ExitGame(string receiverObjectName)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			CarrierBilling.ShowExitDialog(receiverObjectName);
		}
	}

	public void MoreGame()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			CarrierBilling.MoreGames();
		}
	}

	/// <summary>
	/// True while no gift bag waits on the success callback, so a bag subscribes only once.
	/// </summary>
	public bool IsHaveCallBackSuccessFun()
	{
		return callGiftBagBackSuccessFunDelegate == null;
	}

	/// <summary>
	/// True while no gift bag waits on the fail callback, so a bag subscribes only once.
	/// </summary>
	public bool IsHaveCallBackFailFun()
	{
		return callGiftBagBackFailFunDelegate == null;
	}

	public void CallBackSuccessFun()
	{
		if (callBackSuccessFunDelegate != null)
			callBackSuccessFunDelegate();
	}

	public void CallBackFailFun()
	{
		if (callBackFailFunDelegate != null)
			callBackFailFunDelegate();
	}

	public void CallPlayBackSuccessFun()
	{
		if (callPlayBackSuccessFunDelegate != null)
			callPlayBackSuccessFunDelegate();
	}

	public void CallPlayBackFailFun()
	{
		if (callPlayBackFailFunDelegate != null)
			callPlayBackFailFunDelegate();
	}

	public void CallGiftBagBackSuccessFun()
	{
		if (callGiftBagBackSuccessFunDelegate != null)
			callGiftBagBackSuccessFunDelegate();
	}

	public void CallGiftBagBackFailFun()
	{
		if (callGiftBagBackFailFunDelegate != null)
			callGiftBagBackFailFunDelegate();
	}

	public void CallGoOnBackSuccessFun()
	{
		if (callGoOnBackSuccessFunDelegate != null)
			callGoOnBackSuccessFunDelegate();
	}

	public void CallGoOnBackFailFun()
	{
		if (callGoOnBackFailFunDelegate != null)
			callGoOnBackFailFunDelegate();
	}
}
