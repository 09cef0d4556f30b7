using UnityEngine;

/// <summary>
/// One slot of a supply drop. A drop has a currency slot and a store item slot; each reports its
/// reward to SessionStats.GotSupplyDropReward with its ItemType.
/// </summary>
public class SupplyDropSlotItem : MonoBehaviour
{
	public enum ItemType
	{
		Currency,
		StoreItem,
	}
	
	public ItemType Type;
	
	public CurrencyReward Currency;		// what a Currency slot pays: coins or grubs, and how many
	public StoreItem Item;				// what a StoreItem slot gives free, from the store's own list
	public int Amount = 1;				// how many of Item (utilities count up by this)
	public int Weight = 1;				// a Currency slot's weight in the draw; a StoreItem slot weighs Item.SupplyDropWeight
	public GameObject Highlight;		// shown while the spin is on this slot, and on the slot it stops on
	
	public int DropWeight
	{
		get { return Type == ItemType.StoreItem ? Item.SupplyDropWeight : Weight; }
	}
	
	/// <summary>
	/// An item already owned (character, gear, flag) can't be won again; currency and counted items
	/// always can.
	/// </summary>
	public bool IsAvailable
	{
		get { return Type == ItemType.Currency || !Item.isOwned; }
	}
	
	public string RewardName
	{
		get
		{
			if (Type == ItemType.Currency)
				return Currency.amount.ToString() + " " + Currency.itemName;
			return Amount.ToString() + " " + Item.ItemName;
		}
	}
	
	public void SetHighlighted(bool highlighted)
	{
		Highlight.SetActiveRecursively(highlighted);
	}
	
	/// <summary>Grants this slot's reward and reports it to the session stats.</summary>
	public void GiveReward()
	{
		if (Type == ItemType.Currency)
		{
			if (Currency.currency == CurrencyReward.CurrencyType.Coins)
			{
				GameState.Instance.Coins += Currency.amount;
				StoreItem.FireEventCoinsUpdated();
			}
			else
			{
				GameState.Instance.GrubCount += Currency.amount;
				StoreItem.FireEventGrubsUpdated();
			}
		}
		else
		{
			Item.buyItemFree(Amount);
		}
		
		SessionStats.Instance.GotSupplyDropReward(Type, RewardName);
	}
}
