/*
 * Fills one row of a daily reward list from a reward object. A today row gets the highlight and
 * its own title in place of the normal one, and a checked-in row shows its mark. The description
 * and a freshly instantiated icon come from a StoreItem component or, failing that, a
 * CurrencyReward component.
 */
using UnityEngine;

public class RewardItem : MonoBehaviour 
{
	[SerializeField]
	private GameObject highlightBackground;
	[SerializeField]
	private GameObject iconParent;
	[SerializeField]
	private SpriteText description;
	[SerializeField]
	private SpriteText title;
	[SerializeField]
	private GameObject todayTitle;
	[SerializeField]
	private GameObject checkin;

	public void UpdateItem(GameObject reward, bool today, bool isCheckin)
	{
		checkin.SetActive(isCheckin);
		
		highlightBackground.SetActive(today);
		
		todayTitle.SetActive(today);
		title.gameObject.SetActive(!today);
		
		description.text = getRewardName(reward);
		
		GameObject icon = getIcon(reward);
		// The icon is reparented under iconParent and centred on its origin, so placement comes
		// from iconParent alone.
		icon.transform.parent = iconParent.transform;
		icon.transform.localPosition = Vector3.zero;
		icon.GetComponent<MeshRenderer>().enabled = true;
	}
	
	/// <summary>
	/// Marks the row as claimed: shows the check mark and drops the highlight, leaving both titles
	/// as they are.
	/// </summary>
	public void Checkin()
	{
		checkin.SetActive(true);
		highlightBackground.SetActive(false);
	}
	
	private GameObject getIcon(GameObject gObject)
	{
		StoreItem storeItem = gObject.GetComponent<StoreItem>();
		// StoreItem is checked before CurrencyReward, so an object with both uses the store item's
		// icon and name.
		if(storeItem)
		{
			return (GameObject)Instantiate(storeItem.Icon);
		}
		
		CurrencyReward currency = gObject.GetComponent<CurrencyReward>();
		if(currency)
		{
			return (GameObject)Instantiate(currency.icon);
		}
		
		// A blank icon, with the renderer UpdateItem turns on.
		return new GameObject().AddComponent<MeshRenderer>().gameObject;
	}
	
	private string getRewardName(GameObject gObject)
	{
		StoreItem storeItem = gObject.GetComponent<StoreItem>();
		if(storeItem)
		{
			return storeItem.ItemName;
		}
		
		CurrencyReward currency = gObject.GetComponent<CurrencyReward>();
		if(currency)
		{
			return currency.itemName;
		}
		
		// With neither component the description is empty, matching the blank icon from getIcon.
		return string.Empty;
	}

}
