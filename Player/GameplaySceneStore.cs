using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store's content in GameplayScene: StorePanel's scroll list of StoreItems (power-ups,
/// utilities, gear, characters, flags, the sherpa's level and the supply drop), its tabs, the
/// sherpa and supply-drop popups (the supply drop's spinner with its slots) and the badges
/// (StoreCounter on the level select's store button, MoreCoinsCounter on the store's own).
/// Each item is an object "Store&lt;Key&gt;" whose buy bar is the button "Buy&lt;Key&gt;" (Key: the
/// item's SaveKey; "Sherpa" and "SupplyDrop" for those two). The buy bar sits at world x 0: a tap
/// there is the coin side; a tap at world x 1 (`tap BuyKey 1`) is the grub side, right of 0.86.
/// </summary>
public static partial class GameplayScene
{
	const int MeterLength = 10;		// power-up levels: MeterCosts' last entry is the unbuyable top

	static void BuildStore(StorePanel store)
	{
		GameObject go = store.gameObject;
		UIPanel storeUI = go.GetComponent<UIPanel>();
		store.ScrollList = Child(go, "StoreScrollList", Vector3.zero).AddComponent<UIScrollList>();
		Dictionary<GameState.SaveKey, StoreItem> byKey = new Dictionary<GameState.SaveKey, StoreItem>();
		List<GameObject> items = new List<GameObject>();

		foreach (GameState.SaveKey key in new[] { GameState.SaveKey.CoinMagnetLevel, GameState.SaveKey.MegaCoinLevel, GameState.SaveKey.BoostLevel, GameState.SaveKey.CoinValueLevel })
			StoreItemObject(store, storeUI, items, byKey, key.ToString(), key, StoreItem.ItemType.PowerUp, 0, 0);

		// Chopper, super chopper, head start (paraglider), super head start, spirit of adventure, hercules, hatchet.
		StoreItemObject(store, storeUI, items, byKey, "ResurrectCount", GameState.SaveKey.ResurrectCount, StoreItem.ItemType.Utility, 500, 1);
		StoreItemObject(store, storeUI, items, byKey, "SuperChopperCount", GameState.SaveKey.SuperChopperCount, StoreItem.ItemType.Utility, 2500, 3);
		StoreItemObject(store, storeUI, items, byKey, "HeadStartCount", GameState.SaveKey.HeadStartCount, StoreItem.ItemType.Utility, 1000, 1);
		StoreItemObject(store, storeUI, items, byKey, "SuperHeadStartCount", GameState.SaveKey.SuperHeadStartCount, StoreItem.ItemType.Utility, 5000, 3);
		StoreItemObject(store, storeUI, items, byKey, "SpiritOfAdventureCount", GameState.SaveKey.SpiritOfAdventureCount, StoreItem.ItemType.Utility, 1500, 2);
		StoreItemObject(store, storeUI, items, byKey, "HerculesCount", GameState.SaveKey.HerculesCount, StoreItem.ItemType.Utility, 2000, 2);
		StoreItemObject(store, storeUI, items, byKey, "HatchetCount", GameState.SaveKey.HatchetCount, StoreItem.ItemType.Utility, 1000, 1);

		// Gear in the enum's order; the boat (Rib) is sold through the more-coins panel.
		for (StoreItem.Gear gear = StoreItem.Gear.CoinCounter; gear <= StoreItem.Gear.Rib; gear++)
		{
			GameState.SaveKey key = SaveKeyStoreItemMap.GetSaveKeyByGear(gear);
			int cost = gear == StoreItem.Gear.Rib ? 0 : 2500 * (1 + (int)gear / 4);
			StoreItemObject(store, storeUI, items, byKey, key.ToString(), key, StoreItem.ItemType.Gear, cost, gear == StoreItem.Gear.Rib ? 0 : 10);
		}
		store.GearScrollToItem = byKey[GameState.SaveKey.GearCoinCounter].GetComponent<UIListItemContainer>();
		store.RibItem = byKey[GameState.SaveKey.GearRib].GetComponent<UIListItemContainer>();

		for (int i = 0; i < CharacterCount; i++)
		{
			GameState.SaveKey key = i < 7 ? GameState.SaveKey.Character0 + i : GameState.SaveKey.Character7 + (i - 7);
			StoreItemObject(store, storeUI, items, byKey, key.ToString(), key, StoreItem.ItemType.Character, 10000 + 2500 * i, 20);
		}

		for (GameState.SaveKey key = GameState.SaveKey.FlagDefault; key <= GameState.SaveKey.FlagUSA; key++)
			StoreItemObject(store, storeUI, items, byKey, key.ToString(), key, StoreItem.ItemType.Flag, 2000, 5);

		StoreItemObject(store, storeUI, items, byKey, "Sherpa", GameState.SaveKey.CurrentLevel, StoreItem.ItemType.LevelUp, 1, 0);
		StoreItemObject(store, storeUI, items, byKey, "SupplyDrop", GameState.SaveKey.SupplyDropsBought, StoreItem.ItemType.SupplyDrop, 1, 0);
		store.ScrollList.sceneItems = items.ToArray();

		// Tabs: power-ups, utilities, gear, characters, flags.
		List<GameObject> tabs = new List<GameObject>();
		foreach (string tab in new[] { "PowerupTab", "UtilitieTab", "GearTab", "CharacterTab", "FlagTab" })
			tabs.Add(Child(go, tab, Vector3.zero));
		Scenes.Wire(store, "_tabs", tabs);

		// The popups start parked off-screen.
		Vector3 away = new Vector3(1000f, 1000f, 1000f);
		GameObject sherpa = Child(go, "SherpaPopup", away);
		store.SherpaPopup = sherpa.transform;
		store.SherpaScript = sherpa.AddComponent<SherpaPopup>();
		store.SherpaScript.Sherpa = Child(sherpa, "Sherpa", Vector3.zero);
		store.SherpaScript.Sherpa.AddComponent<MeshRenderer>();
		store.SherpaScript.SherpaBackground = Child(sherpa, "SherpaBackground", Vector3.zero);
		store.SherpaScript.SherpaBackground.AddComponent<MeshRenderer>();

		BuildSupplyDrop(store, byKey, away);

		// Badges: affordable items on the level select's store button; the store's more-coins button.
		Transform levelSelect = go.transform.parent.Find("LevelSelectPanel");
		StoreCounter badge = Child(levelSelect.gameObject, "StoreBadge", Vector3.zero).AddComponent<StoreCounter>();
		badge.storePanel = store;
		Child(go, "MoreCoinsBadge", Vector3.zero).AddComponent<MoreCoinsCounter>();
	}

	static StoreItem StoreItemObject(StorePanel store, UIPanel storeUI, List<GameObject> items, Dictionary<GameState.SaveKey, StoreItem> byKey,
		string label, GameState.SaveKey key, StoreItem.ItemType type, int cost, int grubCost)
	{
		GameObject go = Child(store.ScrollList.gameObject, "Store" + label, new Vector3(0f, -items.Count, 0f));
		go.AddComponent<UIListItemContainer>();
		StoreItem item = go.AddComponent<StoreItem>();
		item.ItemNameKey = "StorePanel.Item." + label;
		item.SaveKey = key;
		item.Type = type;
		item.Cost = cost;
		item.GrubCost = grubCost;
		item.StorePanel = storeUI;
		if (type == StoreItem.ItemType.PowerUp)
			item.MeterFills = new GameObject[MeterLength];
		item.Icon = Child(go, "Icon", Vector3.zero);
		item.Icon.AddComponent<MeshRenderer>();
		Child(go, "Buy" + label, Vector3.zero).AddComponent<UIButtonForScrollList>();
		items.Add(go);
		byKey[key] = item;
		return item;
	}

	/// <summary>
	/// The supply-drop popup: the crate, and the spinner with its slots: coins and grubs, and
	/// items of the store's own list.
	/// </summary>
	static void BuildSupplyDrop(StorePanel store, Dictionary<GameState.SaveKey, StoreItem> byKey, Vector3 away)
	{
		GameObject popup = Child(store.gameObject, "SupplyDropPopup", away);
		store.SupplyDropPopup = popup.transform;
		store.SupplyDropCrate = Child(popup, "SupplyDropCrate", Vector3.zero);
		store.SupplyDropCrate.AddComponent<MeshRenderer>();
		popup.AddComponent<SupplyDropPopup>();
		SupplyDropSpinner spinner = popup.AddComponent<SupplyDropSpinner>();
		spinner.StorePanel = store;

		List<SupplyDropSlotItem> slots = new List<SupplyDropSlotItem>();
		slots.Add(CurrencySlot(popup, slots.Count, CurrencyReward.CurrencyType.Coins, 250, 40));
		slots.Add(CurrencySlot(popup, slots.Count, CurrencyReward.CurrencyType.Coins, 1000, 30));
		slots.Add(CurrencySlot(popup, slots.Count, CurrencyReward.CurrencyType.Coins, 5000, 10));
		slots.Add(CurrencySlot(popup, slots.Count, CurrencyReward.CurrencyType.Grubs, 1, 15));
		slots.Add(CurrencySlot(popup, slots.Count, CurrencyReward.CurrencyType.Grubs, 3, 5));
		slots.Add(ItemSlot(popup, slots.Count, byKey[GameState.SaveKey.ResurrectCount], 2, 0));
		slots.Add(ItemSlot(popup, slots.Count, byKey[GameState.SaveKey.HeadStartCount], 1, 0));
		slots.Add(ItemSlot(popup, slots.Count, byKey[GameState.SaveKey.HatchetCount], 2, 0));
		slots.Add(ItemSlot(popup, slots.Count, byKey[GameState.SaveKey.SpiritOfAdventureCount], 1, 0));
		slots.Add(ItemSlot(popup, slots.Count, byKey[GameState.SaveKey.GearGPS], 1, -4500));
		slots.Add(ItemSlot(popup, slots.Count, byKey[GameState.SaveKey.Character3], 1, -17000));
		slots.Add(ItemSlot(popup, slots.Count, byKey[GameState.SaveKey.FlagChina], 1, -1500));
		spinner.Slots = slots.ToArray();
	}

	static SupplyDropSlotItem CurrencySlot(GameObject popup, int index, CurrencyReward.CurrencyType currency, int amount, int weight)
	{
		GameObject go = Child(popup, "SupplyDropSlot" + index, Vector3.zero);
		CurrencyReward reward = go.AddComponent<CurrencyReward>();
		reward.currency = currency;
		reward.amount = amount;
		reward.itemName = currency.ToString();
		SupplyDropSlotItem slot = go.AddComponent<SupplyDropSlotItem>();
		slot.Type = SupplyDropSlotItem.ItemType.Currency;
		slot.Currency = reward;
		slot.Weight = weight;
		return slot;
	}

	static SupplyDropSlotItem ItemSlot(GameObject popup, int index, StoreItem item, int amount, int weightOffset)
	{
		SupplyDropSlotItem slot = Child(popup, "SupplyDropSlot" + index, Vector3.zero).AddComponent<SupplyDropSlotItem>();
		slot.Type = SupplyDropSlotItem.ItemType.StoreItem;
		slot.Item = item;
		slot.Amount = amount;
		item.SupplyDropWeightOffset = weightOffset;
		return slot;
	}
}
