// Stand-in for the Android carrier-billing SDK (the Java side behind the game's PaySdk bridge).
// It answers as the native SDK would, by sending "OnCallback" with a key to the named receiver
// object (delivered at once): a charge answers unpaid ("100000", the key the game's
// RecvAndroidMessage* receivers treat as failed) unless a test has called PayNext(true); the exit
// dialog answers "exit"; the music setting is on; "more games" is only recorded.
using System.Collections.Generic;
using UnityEngine;

public static class CarrierBilling
{
	// Keys the native side sends; the receivers treat "100000" as failed, "10000" as cancelled
	// (ignored) and any other key as paid.
	public const string FailKey = "100000";
	public const string PaidKey = "0";
	public const string ExitKey = "exit";

	// The carrier this SDK bills through (host/tests may change it).
	public static Platform Carrier = Platform.Move;

	// Test hook: whether the next charge answers paid (one charge only).
	static bool payNext;

	// Every call the bridge made, e.g. "Pay Coins3000 RecvAndroidMessage" or "MoreGames".
	public static List<string> Calls = new List<string>();

	public static void PayNext(bool paid)
	{
		payNext = paid;
	}

	public static bool Init()
	{
		Calls.Add("Init");
		return true;
	}

	public static bool IsMusicEnabled()
	{
		Calls.Add("IsMusicEnabled");
		return true;
	}

	public static void Pay(string productCode, string receiverName)
	{
		Calls.Add("Pay " + productCode + " " + receiverName);
		string key = payNext ? PaidKey : FailKey;
		payNext = false;
		Answer(receiverName, key);
	}

	public static void ShowExitDialog(string receiverName)
	{
		Calls.Add("ShowExitDialog " + receiverName);
		Answer(receiverName, ExitKey);
	}

	public static void MoreGames()
	{
		Calls.Add("MoreGames");
	}

	// As UnitySendMessage: a missing receiver object drops the message.
	static void Answer(string receiverName, string key)
	{
		GameObject receiver = GameObject.Find(receiverName);
		if (receiver != null)
		{
			receiver.SendMessage("OnCallback", key);
		}
	}
}
