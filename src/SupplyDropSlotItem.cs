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
}
