/*
 * Builds gamepad navigation groups for the store panel. Start makes one group for each
 * non-wallpaper StoreItem found among the scroll list's scene items, then adds a one-button group
 * for the more-coins button and another for the home button. On enable, a FlashSale found under
 * the scroll list gets its own group at the front. Action sends the selected store button's method
 * name as a Unity message to its item's GameObject, then runs the base handling.
 */
using UnityEngine;


public class StorePanelGamepadController : PanelGamepadController
{
	public UIScrollList storeScrollList;
	public GameObject moreCoinsGameObject;
	public GameObject homeGameObject;
	
	private FlashSale _flashSale;

	[System.Serializable]
	public class StorePanelButton : ScrollPanelButton
	{
		public MonoBehaviour storeItem;
		/// <summary>
		/// Name of the message Action sends to storeItem's GameObject; it is cleared to an empty
		/// string once a flash sale sells out.
		/// </summary>
		public string methodToInvoke;
		
		public StorePanelButton(MonoBehaviour item)
		{
			storeItem = item;
		}
	}
	
	/// <summary>
	/// Holds the buttons for one StoreItem; the constructor calls updateGroup, so the group is
	/// filled as soon as it is created.
	/// </summary>
	public class StorePanelButtonGroup : PanelButtonGroup
	{
		private StoreItem storeItem;
		private UIScrollList scrollList;
		
		public StorePanelButtonGroup(StoreItem item, UIScrollList list)
		{
			storeItem = item;
			scrollList = list;
			updateGroup();
		}
		
		public override void updateGroup()
		{
			// Builds only when empty. An owned item gets one button highlighting its long buy bar.
			// An unowned item gets a coin button and a grub button only where the matching price
			// text exists, so the group can hold zero, one or two buttons.
			if (buttons.Count == 0)
			{
				if (storeItem.isOwned)
				{
					StorePanelButton cashButton = new StorePanelButton(storeItem);
					cashButton.button = storeItem.gameObject.GetComponentInChildren<UIActionBtn>();
					cashButton.highlightObject = storeItem.LongBuyBar.gameObject;
					cashButton.scrollList = scrollList;
					cashButton.listItemContainer = storeItem.gameObject.GetComponent<UIListItemContainer>();
					cashButton.methodToInvoke = "buyItemWithCoins";
					buttons.Add(cashButton);
				}
				else
				{

					if (storeItem.PriceText != null)
					{
						StorePanelButton cashButton = new StorePanelButton(storeItem);
						cashButton.button = storeItem.gameObject.GetComponentInChildren<UIActionBtn>();
						cashButton.highlightObject = storeItem.PriceText.transform.parent.gameObject;
						cashButton.scrollList = scrollList;
						cashButton.listItemContainer = storeItem.gameObject.GetComponent<UIListItemContainer>();
						cashButton.methodToInvoke = "buyItemWithCoins";
						buttons.Add(cashButton);
					}
					if (storeItem.GrubPriceText != null)
					{
						StorePanelButton grubButton = new StorePanelButton(storeItem);
						grubButton.button = storeItem.gameObject.GetComponentInChildren<UIActionBtn>();
						grubButton.highlightObject = storeItem.GrubPriceText.transform.parent.gameObject;
						grubButton.scrollList = scrollList;
						grubButton.listItemContainer = storeItem.gameObject.GetComponent<UIListItemContainer>();
						grubButton.methodToInvoke = "buyItemWithGrubs";
						buttons.Add(grubButton);
					}
				}
			}
			else if (storeItem.isOwned && buttons[0].highlightObject != storeItem.LongBuyBar.gameObject)
			{
				// if the gear item is changes from unowned to owned by the PurchaseComplete event,
				// we may need to update the buttons so that the gear equip button replaces the currency purchase buttons
				buttons.Clear();
				// The highlight comparison detects the change to owned, so this rebuild runs once;
				// afterwards the first button already points at the long buy bar.
				StorePanelButton cashButton = new StorePanelButton(storeItem);
				cashButton.button = storeItem.gameObject.GetComponentInChildren<UIActionBtn>();
				cashButton.highlightObject = storeItem.LongBuyBar.gameObject;
				cashButton.scrollList = scrollList;
				cashButton.listItemContainer = storeItem.gameObject.GetComponent<UIListItemContainer>();
				cashButton.methodToInvoke = "buyItemWithCoins";
				buttons.Add(cashButton);
			}
		}
	}

	/// <summary>
	/// Holds at most one button, for the flash sale. It is added only while the sale is not sold
	/// out and is not an IAP sale, so an IAP sale's group stays empty.
	/// </summary>
	public class FlashSalePanelButtonGroup : PanelButtonGroup
	{
		private FlashSale flashSale;
		private UIScrollList scrollList;

		public FlashSalePanelButtonGroup(FlashSale sale, UIScrollList list)
		{
			flashSale = sale;
			scrollList = list;

			updateGroup();
		}

		public override void updateGroup()
		{
			if (buttons.Count == 0 && flashSale.soldOut == false/* only one button*/)
			{
				if (flashSale.IAPSale == true)
				{
				}
				else
				{
					StorePanelButton cashButton = new StorePanelButton(flashSale);
					cashButton.scrollList = scrollList;
					cashButton.listItemContainer = flashSale.gameObject.GetComponent<UIListItemContainer>();
					cashButton.highlightObject = flashSale.storeItemBar;
					cashButton.methodToInvoke = "purchaseSale";
					if (flashSale.usesPremium == true)
					{
						cashButton.button = flashSale.gameObject.GetComponentInChildren<UIActionBtn>();
					}
					else
					{
						cashButton.button = flashSale.gameObject.GetComponentInChildren<UIActionBtn>();
					}
					buttons.Add(cashButton);
				}
			}
			else if (flashSale.soldOut == true)
			{
				// After a sellout the existing buttons stay in the group, but their message name
				// is cleared.
				foreach (StorePanelButton b in buttons)
				{
					b.methodToInvoke = string.Empty;
				}
			}
		}
	}

	protected override void Start()
	{
		storeScrollList.repositionOnEnable = false;
		// Groups follow the order of sceneItems. Null entries, entries with no StoreItem beneath
		// them and wallpaper items get no group.
		for (int i = 0, z = storeScrollList.sceneItems.Length ; i < z ; ++i)
		{
			GameObject storeItemOrSpriteText = storeScrollList.sceneItems[i];
			if (storeItemOrSpriteText == null)
			{
				continue;
			}
			StoreItem storeItem = storeItemOrSpriteText.gameObject.GetComponentInChildren<StoreItem>();
			if (storeItem != null)
			{
				if (storeItem.Type == StoreItem.ItemType.Wallpaper)
				{
					continue;
				}
				PanelButtonGroup storeItemGroup = new StorePanelButtonGroup(storeItem, storeScrollList);
				buttonGroups.Add(storeItemGroup);
			}
		}
		
		// The more-coins and home groups are added after every item group, so they come last in
		// navigation order.
		PanelButtonGroup coinsGroup = new PanelButtonGroup();
		PanelButton coinsButton = new PanelButton();
		coinsButton.button = moreCoinsGameObject.GetComponent<UIActionBtn>();
		coinsGroup.buttons.Add(coinsButton);
		buttonGroups.Add(coinsGroup);
		
		PanelButtonGroup homeGroup = new PanelButtonGroup();
		PanelButton homeButton = new PanelButton();
		homeButton.button = homeGameObject.GetComponent<UIActionBtn>();
		homeGroup.buttons.Add(homeButton);
		buttonGroups.Add(homeGroup);
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// Because _flashSale is cached, the sale group is inserted only the first time a FlashSale
		// is found. While none is found, the search repeats on every enable.
		if (_flashSale == null)
		{
			_flashSale = storeScrollList.gameObject.GetComponentInChildren<FlashSale>();
			if (_flashSale)
			{
				FlashSalePanelButtonGroup sale = new FlashSalePanelButtonGroup(_flashSale, storeScrollList);
				buttonGroups.Insert(0, sale);
			}
		}
	}

	/// <summary>
	/// DontRequireReceiver means a GameObject with no matching method raises no error. For example,
	/// an unowned item's grub button sends buyItemWithGrubs.
	/// </summary>
	protected override void Action()
	{
		if (_selectedButton is StorePanelButton)
		{
			StorePanelButton selectedPanelButton = _selectedButton as StorePanelButton;
			selectedPanelButton.storeItem.gameObject.SendMessage(selectedPanelButton.methodToInvoke, SendMessageOptions.DontRequireReceiver);
		}
		base.Action();
	}
}
