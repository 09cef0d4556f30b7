using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The spinner of the supply-drop popup, on the same object as SupplyDropPopup. StorePanel sends
/// startSpin when a drop is bought: one highlight runs over the currency slots and another over
/// the store-item slots. requestStop (the cancel button), or the end of SpinTime, stops both,
/// each on a slot drawn by its weight; both rewards are granted and reported, and CloseDelay
/// later the popup is closed through StorePanel's CloseSupplyDrop. Times are real time, so the
/// spin runs whatever the time scale.
/// </summary>
public class SupplyDropSpinner : MonoBehaviour
{
	public SupplyDropSlotItem[] Slots;
	public StorePanel StorePanel;
	public float StepTime = 0.08f;		// seconds the highlight stays on a slot while spinning
	public float SpinTime = 4.0f;		// the spin stops by itself after this long
	public float CloseDelay = 1.5f;		// the won slots stay shown this long before the popup closes
	
	private List<SupplyDropSlotItem> currencySlots = new List<SupplyDropSlotItem>();
	private List<SupplyDropSlotItem> itemSlots = new List<SupplyDropSlotItem>();
	private int currencyIndex;
	private int itemIndex;
	private bool isSpinning;
	private bool isClosing;
	private float spinStartTime;
	private float lastStepTime;
	private float closeTime;
	
	void Awake()
	{
		foreach (SupplyDropSlotItem slot in Slots)
		{
			if (slot.Type == SupplyDropSlotItem.ItemType.Currency)
				currencySlots.Add(slot);
			else
				itemSlots.Add(slot);
		}
	}
	
	void startSpin()
	{
		if (isSpinning)
			return;
		
		isSpinning = true;
		isClosing = false;
		spinStartTime = Time.realtimeSinceStartup;
		lastStepTime = spinStartTime;
		ShowHighlights();
		SessionStats.Instance.UpdateGameFlow(name);
	}
	
	void requestStop()
	{
		if (!isSpinning)
			return;
		
		isSpinning = false;
		
		SupplyDropSlotItem currencySlot = Draw(currencySlots);
		SupplyDropSlotItem itemSlot = Draw(itemSlots);
		currencyIndex = currencySlots.IndexOf(currencySlot);
		itemIndex = itemSlots.IndexOf(itemSlot);
		ShowHighlights();
		
		if (currencySlot != null)
			currencySlot.GiveReward();
		if (itemSlot != null)
			itemSlot.GiveReward();
		
		isClosing = true;
		closeTime = Time.realtimeSinceStartup + CloseDelay;
	}
	
	void Update()
	{
		if (isSpinning)
		{
			if (Time.realtimeSinceStartup - spinStartTime >= SpinTime)
			{
				requestStop();
			}
			else if (Time.realtimeSinceStartup - lastStepTime >= StepTime)
			{
				lastStepTime = Time.realtimeSinceStartup;
				if (currencySlots.Count > 0)
					currencyIndex = (currencyIndex + 1) % currencySlots.Count;
				if (itemSlots.Count > 0)
					itemIndex = (itemIndex + 1) % itemSlots.Count;
				ShowHighlights();
			}
		}
		else if (isClosing && Time.realtimeSinceStartup >= closeTime)
		{
			isClosing = false;
			StorePanel.gameObject.SendMessage("CloseSupplyDrop");
		}
	}
	
	/// <summary>A slot of the list that can still be won, drawn with a chance in proportion to its weight.</summary>
	private SupplyDropSlotItem Draw(List<SupplyDropSlotItem> slots)
	{
		List<SupplyDropSlotItem> available = new List<SupplyDropSlotItem>();
		int totalWeight = 0;
		foreach (SupplyDropSlotItem slot in slots)
		{
			if (slot.IsAvailable && slot.DropWeight > 0)
			{
				available.Add(slot);
				totalWeight += slot.DropWeight;
			}
		}
		
		int pick = Random.Range(0, totalWeight);
		foreach (SupplyDropSlotItem slot in available)
		{
			if (pick < slot.DropWeight)
				return slot;
			pick -= slot.DropWeight;
		}
		return null;
	}
	
	private void ShowHighlights()
	{
		for (int i = 0; i < currencySlots.Count; i++)
			currencySlots[i].SetHighlighted(i == currencyIndex);
		for (int i = 0; i < itemSlots.Count; i++)
			itemSlots[i].SetHighlighted(i == itemIndex);
	}
}
