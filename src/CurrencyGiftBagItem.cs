using UnityEngine;

/// <summary>
/// A currency entry of a gift bag: which currency it pays, the name shown for it and the icon
/// prefab GiftBagItem copies into the bag. The amount is set on the GiftBagItem.
/// </summary>
public class CurrencyGiftBagItem : MonoBehaviour
{
	public enum GiftBagItemType
	{
		Coins,
		Grubs,
	}
	
	public GiftBagItemType currency;
	
	public string itemName;
	
	public GameObject icon;
}
