/*
 * One entry of a gift bag: it shows an icon and a count, and on purchase grants amount units of
 * either a currency or a store item. The currency takes precedence when both are set.
 */
using UnityEngine;

public class GiftBagItem : MonoBehaviour
{	
	[SerializeField]
	StoreItem 					storeItem;
	
	[SerializeField]
	CurrencyGiftBagItem 		currencyItem;
	
	[SerializeField]
	int 						amount;
	
	[SerializeField]
	GameObject 					iconParent;
	
	[SerializeField]
	SpriteText 					description;
	
	public void UpdateItem()
	{
		string itemName = string.Empty;
		GameObject itemIcon = null;
		if(currencyItem != null)
		{
			itemName = currencyItem.itemName;
			// A new copy of the icon is made on every call and parented below.
			itemIcon = (GameObject)Instantiate(currencyItem.icon);
		}
	    else if(storeItem != null)
		{
			itemName = storeItem.ItemName;
			itemIcon = (GameObject)Instantiate(storeItem.Icon);
		}
		
		// With amount 5 the label reads " x 5".
		description.Text = 
			    " x " + amount.ToString();
		
		itemIcon.transform.parent = iconParent.transform;
		itemIcon.transform.localPosition = new Vector3(Vector3.zero.x,
													   Vector3.zero.y,
													   Vector3.zero.z-0.5f);
		itemIcon.transform.localScale = Vector3.one;	
		
		((MeshRenderer)itemIcon.GetComponent(typeof(MeshRenderer))).enabled = true;
	}
	
	public void BuyItem()
	{
		OnPurchaseSuccessful();	
	}
	
	void OnPurchaseSuccessful()
	{
		if(currencyItem != null)
		{
			// Any currency type other than Coins adds to GrubCount.
			if(currencyItem.currency == CurrencyGiftBagItem.GiftBagItemType.Coins)
			{
				GameState.Instance.Coins += amount;
			}
			else
			{
				GameState.Instance.GrubCount += amount;
			}
		}
		else if (storeItem != null)
		{
			storeItem.buyItemFree(amount);
		}

	}
}
