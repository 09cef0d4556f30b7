/*
 * Refreshes a scrollable popup of gift bags before it is shown: it adjusts the LocalTyrant price
 * label by platform, scrolls back to the top and refreshes each bag's items.
 */
using UnityEngine;
using System.Collections.Generic;

public class GiftBagPopup : MonoBehaviour 
{
	[SerializeField]
	List<GiftBag> 					_giftBags;
	
	[SerializeField]
	UIScrollList 					_scrollList;

	public SpriteText GiftBagLocalTyrantPrice = null;
	
	public void UpdateGiftBag()
	{
		if (GiftBagLocalTyrantPrice != null)
		{
			if(PaySdk.Instance.GetPlatform == Platform.Telecom)
				{
					// Telecom shows a price of 20, matching the cap GiftBag applies to the logged
					// payment.
					GiftBagLocalTyrantPrice.Text=" 20.00";
				}
			else
				{
					Vector3 startingPosition = GiftBagLocalTyrantPrice.transform.localPosition;
					GiftBagLocalTyrantPrice.transform.localPosition = new Vector3(0.8f, startingPosition.y, startingPosition.z);
				}
		}
		
		if (_scrollList != null && 
			_scrollList.Count > 0)
		{
			_scrollList.ScrollListTo(0f);
		}
		
		for (int i = 0; i < _giftBags.Count; ++i)
		{
			_giftBags[i].UpdateGiftBag();
		}
	}
}
