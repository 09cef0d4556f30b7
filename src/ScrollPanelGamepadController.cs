/*
 * Adds scroll-list entries to the base controller's buttonGroups, each wrapped in its own
 * single-button group placed at the front. Start inserts the listed scrollButtons. When
 * auto-population is on, OnEnable also builds entries from the UIScrollList children, either one
 * frame later by searching for UIListItemContainer components or at once from each list's
 * sceneItems. OnDisable then removes every group holding a ScrollPanelButton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScrollPanelGamepadController : PanelGamepadController
{	
	public List<ScrollPanelButton> scrollButtons;	// List of ScrollPanelButtons to be build into Panel Gamepad Controller
	
	public bool autoPopulateScrollItems = false;	// Should this ScrollPanelGamepadController automatically populate itself with UIScrollList Items?
	public PopulationMethod populationMethod 		// Method to be used to find the UIScrollList Items
		= PopulationMethod.Search;
	public enum PopulationMethod
	{
		Search,
		SceneItems
	};
	
	protected override void Start()
	{
		insertScrollButtons();
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		// Auto-Populate Scroll Items for controller if option is enabled
		if (autoPopulateScrollItems)
		{
			if (populationMethod == PopulationMethod.Search)
				StartCoroutine("FindAndAddScrollButtons");
			else
				AddScrollButtonsFromSceneItems();
		}
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		
		if (autoPopulateScrollItems)
		{
			clearAllScrollItems();
		}
	}
	
	private void AddScrollButtonsFromSceneItems()
	{
		UIScrollList[] lists = gameObject.GetComponentsInChildren<UIScrollList>();
		
		foreach(UIScrollList list in lists)
		{
			// Walking backwards while inserting at index 0 keeps each list's order; with lists L1
			// [a,b] then L2 [c,d], buttonGroups starts c, d, a, b.
			for(int i = list.sceneItems.Length - 1; i >=0; i--)
			{
				insertScrollButtonWithGroup(list, list.sceneItems[i].GetComponent<UIListItemContainer>());
			}
		}
	}
	
	private IEnumerator FindAndAddScrollButtons()
	{
		// Runs the search one frame after OnEnable, so it sees the list children present at that
		// point.
		yield return null;
		
		UIScrollList[] lists = gameObject.GetComponentsInChildren<UIScrollList>();
		
		foreach(UIScrollList list in lists)
		{
			UIListItemContainer[] listItemContainers = list.GetComponentsInChildren<UIListItemContainer>();
			int numItems = listItemContainers.Length;
			
			// Insert a scroll button + ButtonGroup for each item
			for(int i = (numItems -1); i >= 0; --i)
			{
				insertScrollButtonWithGroup(list, listItemContainers[i]);
			}
		}
	}

	private void insertScrollButtonWithGroup(UIScrollList list, UIListItemContainer listItemContainer)
	{
		PanelButtonGroup btnGroup = new PanelButtonGroup();
		ScrollPanelButton scrollButton = new ScrollPanelButton();
		
		scrollButton.highlightObject = listItemContainer.gameObject;
		scrollButton.scrollList = list;
		scrollButton.listItemContainer = listItemContainer;
		
		UIActionBtn btn = listItemContainer.GetComponentInChildren<UIActionBtn>();
		// Items without a UIActionBtn still get a group; only their button field stays unset.
		if (btn)
			scrollButton.button = btn;
		
		btnGroup.buttons.Add(scrollButton);
		buttonGroups.Insert(0, btnGroup);
	}
	
	protected virtual void insertScrollButtons()
	{
		int numScrollButtons = scrollButtons.Count;
		// Same reverse walk: inserting at 0 from the last entry keeps scrollButtons in order ahead
		// of the existing groups.
		for(int i = (numScrollButtons-1); i >= 0; i--)
		{
			PanelButtonGroup btnGroup = new PanelButtonGroup();
			btnGroup.buttons.Add(scrollButtons[i]);
			buttonGroups.Insert(0, btnGroup);
		}
	}
	
	public void clearAllScrollItems()
	{
		// Identify all the PanelButtonGroups that contain ScrollPanelButtons
		List<PanelButtonGroup> scrollGroups = new List<PanelButtonGroup>();
		for (int i = 0; i < buttonGroups.Count; i++)
		{
			bool hasScroll = false;
			for (int j = 0; j < buttonGroups[i].buttons.Count; j++)
			{
				if (buttonGroups[i].buttons[j] is ScrollPanelButton)
					hasScroll = true;
			}
			
			if (hasScroll)
				scrollGroups.Add(buttonGroups[i]);
		}
		
		// Remove those groups
		while (scrollGroups.Count > 0)
		{
			// Matches were gathered in a separate pass, so groups are removed only after the scan
			// over buttonGroups has finished.
			PanelButtonGroup group = scrollGroups[0];
			removeButtonGroup(group);
			scrollGroups.RemoveAt(0);
		}
		scrollGroups = null;
		
		// Also empties the scrollButtons list that insertScrollButtons reads.
		scrollButtons.Clear();
	}
}
