/*
 * Builds gamepad button groups for the store scroll list, one group per MoreCoinsItem. On Action
 * it sends the selected item to MoreCoinsPanel as a purchase request. When the panel reports an
 * item removed or owned, it drops that item's group.
 */
using UnityEngine;

public class MoreCoinsPanelGamepadController : PanelGamepadController {
	
	public UIScrollList storeScrollList;
	public MoreCoinsPanel moreCoinsPanel;
	
	private bool _itemsAdded;
	
	protected override void Awake() {
		base.Awake();
		
		// Walking sceneItems backwards while inserting at index 0 keeps the new groups in list
		// order, ahead of any groups buttonGroups already holds; null entries and items without a
		// MoreCoinsItem are skipped.
		if (!_itemsAdded) {
			int count = storeScrollList.sceneItems.Length;
			for (int i = count - 1; i >= 0; --i)
			{
				if (storeScrollList.sceneItems[i] == null || (storeScrollList.sceneItems[i].gameObject) == null)
				{
					continue;
				}
				
				MoreCoinsItem moreCoinsItem = storeScrollList.sceneItems[i].gameObject.GetComponent<MoreCoinsItem>();
				if (moreCoinsItem != null) 
				{
					PanelGamepadController.PanelButtonGroup group = new PanelGamepadController.PanelButtonGroup();
					
					MoreCoinsPanelButton panelButton = new MoreCoinsPanelButton(moreCoinsItem);
					panelButton.button = moreCoinsItem.gameObject.GetComponentInChildren<UIActionBtn>();
					panelButton.highlightObject = moreCoinsItem.buyButton;
					panelButton.scrollList = this.storeScrollList;
					panelButton.listItemContainer = moreCoinsItem.gameObject.GetComponent<UIListItemContainer>();
					
					group.buttons.Add(panelButton);
					buttonGroups.Insert(0, group);
				}
			}
			_itemsAdded = true;
		}

		// These subscriptions keep the button groups in step with the items the panel removes or
		// marks as owned.
		MoreCoinsPanel.itemRemovedFromList += OnItemRemovedFromList;
		MoreCoinsPanel.itemMarkedAsOwned += OnItemMarkedAsOwned;
	}
	
	protected override void Action()
	{
		// The buy request goes out before base.Action runs, and base.Action runs whatever kind of
		// button is selected.
		if (_selectedButton is MoreCoinsPanelButton) {
			MoreCoinsPanelButton panelButton = _selectedButton as MoreCoinsPanelButton;
			moreCoinsPanel.requestToBuyItem(panelButton.moreCoinsItem);
		}
		
		base.Action();
	}
	
	void OnItemRemovedFromList(MoreCoinsItem item) {
		RemoveItem(item);
	}
	
	void OnItemMarkedAsOwned(MoreCoinsItem item) {
		RemoveItem(item);
	}
	
	void RemoveItem(MoreCoinsItem item) {
		// Removes the whole group holding the first button bound to the item, then stops; an item
		// with no matching button leaves the groups unchanged.
		for (int i = 0; i < buttonGroups.Count; ++i)
		{
			for (int j = 0; j < buttonGroups[i].buttons.Count; ++j)
			{
				if (buttonGroups[i].buttons[j] is MoreCoinsPanelButton) {
					MoreCoinsPanelButton panelButton = buttonGroups[i].buttons[j] as MoreCoinsPanelButton;
					if (panelButton.moreCoinsItem == item) {
						removeButtonGroup(buttonGroups[i]);
						return;
					}
				}
			}
		}
	}
	
	[System.Serializable]
	public class MoreCoinsPanelButton: PanelGamepadController.ScrollPanelButton {
		public MoreCoinsItem moreCoinsItem;
		public string methodToInvoke;
		
		public MoreCoinsPanelButton(MoreCoinsItem item) {
			moreCoinsItem = item;
		}
	}
}
