using UnityEngine;

/// <summary>
/// A currency reward of the daily check-in: the currency and amount it pays, and the name and
/// icon prefab RewardItem shows for it.
/// </summary>
public class CurrencyReward : MonoBehaviour
{
	public enum CurrencyType
	{
		Coins,
		Grubs,
	}
	
	public CurrencyType currency;
	
	public int amount;
	
	public string itemName;
	
	public GameObject icon;
}
