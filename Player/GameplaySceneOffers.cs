using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The paid offers and rewards of GameplayScene: the MoreCoinsPanel's packs and cloners, the three
/// gift bags ("GiftBagGreen", "GiftBagOverflow", "GiftBagLocalTyrant", outside the panels so that
/// the store and the daily rewards can show them too) and the level select's plain gift-bag popup,
/// the flash sale (manager, popup and its two list rows), the daily rewards popup with its seven
/// rewards, and the object with the Umeng sample. Buttons are named so that `tap NAME` finds them.
/// </summary>
public static partial class GameplayScene
{
	/// <summary>Builds the offers beside the panels (the UIPanelManager object); new roots go into roots.</summary>
	static void BuildOffers(GameObject panels, List<GameObject> roots)
	{
		LevelSelectPanel levelSelect = panels.transform.Find("LevelSelectPanel").GetComponent<LevelSelectPanel>();
		MoreCoinsPanel moreCoins = panels.transform.Find("MoreCoinsPanel").GetComponent<MoreCoinsPanel>();
		StorePanel store = panels.transform.Find("StorePanel").GetComponent<StorePanel>();

		GameObject root = new GameObject("Offers");
		roots.Add(root);
		BuildGiftBags(root, levelSelect);
		BuildMoreCoins(moreCoins);
		BuildFlashSale(root, store, moreCoins, roots);
		BuildDailyRewards(root);
		Child(root, "Example", Vector3.zero).AddComponent<Example>();
	}

	static UIButton Button(GameObject parent, string name, MonoBehaviour script, string method)
	{
		UIButton button = Child(parent, name, Vector3.zero).AddComponent<UIButton>();
		button.scriptWithMethodToInvoke = script;
		button.methodToInvoke = method;
		return button;
	}

	// An icon the offers copy: a blank object with the renderer they switch on.
	static GameObject Icon(GameObject parent, string name)
	{
		GameObject go = Child(parent, name, Vector3.zero);
		go.AddComponent<MeshRenderer>();
		return go;
	}

	// ---- gift bags ----

	/// <summary>
	/// The level select's plain gift-bag popup and the three bags it registers; each bag holds a
	/// coins and a grubs item (the local tyrant bag also three hatchets) and a buy button
	/// "&lt;bag&gt;BuyButton"; the three bags also carry the close button the level select wires
	/// ("greenGiftBagBtn", "overflowGiftBagBtn", "localTyrantGiftBagBtn").
	/// </summary>
	static void BuildGiftBags(GameObject root, LevelSelectPanel levelSelect)
	{
		levelSelect.giftBagPopup = GiftBagPopupObject(levelSelect.gameObject, "GiftBagPopup", 500, 5, null);
		levelSelect.greenGiftBag = GiftBagPopupObject(root, "GiftBagGreen", 5000, 10, null);
		levelSelect.overflowGiftBag = GiftBagPopupObject(root, "GiftBagOverflow", 20000, 30, null);
		levelSelect.localTyrantGiftBag = GiftBagPopupObject(root, "GiftBagLocalTyrant", 50000, 80,
			RewardStoreItem("GiftBagHatchet", GameState.SaveKey.HatchetCount));
		levelSelect.greenGiftBagBtn = CloseButton(levelSelect.greenGiftBag, "greenGiftBagBtn");
		levelSelect.overflowGiftBagBtn = CloseButton(levelSelect.overflowGiftBag, "overflowGiftBagBtn");
		levelSelect.localTyrantGiftBagBtn = CloseButton(levelSelect.localTyrantGiftBag, "localTyrantGiftBagBtn");
	}

	static UIActionBtn CloseButton(GiftBagPopup bag, string name)
	{
		return Child(bag.gameObject, name, Vector3.zero).AddComponent<UIActionBtn>();
	}

	static GiftBagPopup GiftBagPopupObject(GameObject parent, string name, int coins, int grubs, StoreItem hatchet)
	{
		GameObject go = Child(parent, name, new Vector3(1000f, 1000f, 1000f));
		GiftBagPopup popup = go.AddComponent<GiftBagPopup>();
		GameObject bagObject = Child(go, "GiftBag", Vector3.zero);
		GiftBag bag = bagObject.AddComponent<GiftBag>();
		bag.IsWhichGiftBag = go;
		UIActionBtn button = Child(bagObject, name + "BuyButton", Vector3.zero).AddComponent<UIActionBtn>();
		Scenes.Wire(bag, "_buyButton", button);
		List<GiftBagItem> items = new List<GiftBagItem>
		{
			CurrencyGiftBagItemObject(bagObject, "Coins", CurrencyGiftBagItem.GiftBagItemType.Coins, coins),
			CurrencyGiftBagItemObject(bagObject, "Grubs", CurrencyGiftBagItem.GiftBagItemType.Grubs, grubs),
		};
		if (hatchet != null)
		{
			GiftBagItem hatchets = Child(bagObject, "Hatchets", Vector3.zero).AddComponent<GiftBagItem>();
			Scenes.Wire(hatchets, "storeItem", hatchet);
			Scenes.Wire(hatchets, "amount", 3);
			Scenes.Wire(hatchets, "iconParent", Child(hatchets.gameObject, "Icon", Vector3.zero));
			items.Add(hatchets);
		}
		Scenes.Wire(bag, "_items", items);
		Scenes.Wire(popup, "_giftBags", new List<GiftBag> { bag });
		return popup;
	}

	static GiftBagItem CurrencyGiftBagItemObject(GameObject parent, string name, CurrencyGiftBagItem.GiftBagItemType type, int amount)
	{
		GameObject go = Child(parent, name, Vector3.zero);
		CurrencyGiftBagItem currency = go.AddComponent<CurrencyGiftBagItem>();
		currency.currency = type;
		currency.itemName = name;
		currency.icon = Icon(go, name + "Icon");
		GiftBagItem item = go.AddComponent<GiftBagItem>();
		Scenes.Wire(item, "currencyItem", currency);
		Scenes.Wire(item, "amount", amount);
		Scenes.Wire(item, "iconParent", Child(go, "Icon", Vector3.zero));
		return item;
	}

	/// <summary>
	/// A store item handed out by an offer (as the store's own items are): kept under a prefab
	/// holder, so it takes no part in the store's lifecycle.
	/// </summary>
	static StoreItem RewardStoreItem(string name, GameState.SaveKey key)
	{
		GameObject holder = Host.CreatePrefab(name);
		StoreItem item = holder.AddComponent<StoreItem>();
		item.Type = StoreItem.ItemType.Utility;
		item.SaveKey = key;
		item.ItemNameKey = "Hatchet";
		item.Icon = Icon(holder, name + "Icon");
		Placeholders.Fill(holder);
		return item;
	}

	// ---- more coins ----

	static readonly string[] MoreCoinsNames =
	{
		"StoreCoinCloner", "StoreGrubCloner", "StoreCoins5", "StoreCoins4", "StoreCoins3",
		"StoreGrubs5", "StoreGrubs4", "StoreGrubs3", "StoreGrubs2", "StoreCoins2",
	};

	static readonly MoreCoinsItem.PurchaseType[] MoreCoinsTypes =
	{
		MoreCoinsItem.PurchaseType.Cloner0, MoreCoinsItem.PurchaseType.Cloner1, MoreCoinsItem.PurchaseType.CoinPack5,
		MoreCoinsItem.PurchaseType.CoinPack4, MoreCoinsItem.PurchaseType.CoinPack3, MoreCoinsItem.PurchaseType.GrubPack5,
		MoreCoinsItem.PurchaseType.GrubPack4, MoreCoinsItem.PurchaseType.GrubPack3, MoreCoinsItem.PurchaseType.GrubPack2,
		MoreCoinsItem.PurchaseType.CoinPack2,
	};

	/// <summary>
	/// The coin store's scroll list: the two cloners, the packs, and as item 9 the one-time
	/// "StoreCoins2" pack. Each item's buy button is "&lt;item&gt;Button".
	/// </summary>
	static void BuildMoreCoins(MoreCoinsPanel moreCoins)
	{
		moreCoins.ScrollList = Child(moreCoins.gameObject, "ScrollList", Vector3.zero).AddComponent<UIScrollList>();
		GameObject[] items = new GameObject[MoreCoinsNames.Length];
		moreCoins.ItemGameObjects = new GameObject[MoreCoinsNames.Length];
		for (int i = 0; i < items.Length; i++)
		{
			GameObject go = Child(moreCoins.ScrollList.gameObject, MoreCoinsNames[i], Vector3.zero);
			MoreCoinsItem item = go.AddComponent<MoreCoinsItem>();
			item.Type = MoreCoinsTypes[i];
			item.currencyType = item.Type == MoreCoinsItem.PurchaseType.Cloner1 || MoreCoinsNames[i].StartsWith("StoreGrubs")
				? MoreCoinsItem.CurrencyType.Grubs : MoreCoinsItem.CurrencyType.Coins;
			item.Icon = Icon(go, MoreCoinsNames[i] + "Icon");
			GameObject button = Child(go, MoreCoinsNames[i] + "Button", Vector3.zero);
			button.AddComponent<UIActionBtn>();
			item.buyButton = button;
			items[i] = go;
			moreCoins.ItemGameObjects[i] = button;
		}
		moreCoins.ScrollList.sceneItems = items;
		moreCoins.coinCounterfeiter = items[0].GetComponent<MoreCoinsItem>();
		moreCoins.premiumCounterfeiter = items[1].GetComponent<MoreCoinsItem>();
	}

	// ---- flash sale ----

	/// <summary>
	/// The manager with its popup ("FlashSaleYes", "FlashSaleNo" buttons) and the sale's two list
	/// rows, kept out of the lists (inactive, unparented) until a sale inserts them at the top of
	/// the store's or the coin store's list. The row carries the FlashSale and its
	/// "FlashSaleBuyButton".
	/// </summary>
	static void BuildFlashSale(GameObject root, StorePanel store, MoreCoinsPanel moreCoins, List<GameObject> roots)
	{
		if (store.ScrollList == null)
			store.ScrollList = Child(store.gameObject, "ScrollList", Vector3.zero).AddComponent<UIScrollList>();
		// The sale copies the icon of the item it picks and switches its renderer on.
		Placeholders.Fill(store.gameObject);
		foreach (StoreItem item in store.GetComponentsInChildren<StoreItem>())
		{
			if (item.Icon != null && item.Icon.GetComponent<MeshRenderer>() == null)
				item.Icon.AddComponent<MeshRenderer>();
		}

		FlashSaleManager manager = Child(root, "FlashSaleManager", Vector3.zero).AddComponent<FlashSaleManager>();
		manager.StoreScrollList = store.ScrollList;
		manager.IAPScrollList = moreCoins.ScrollList;

		// Off screen to the right: the manager shows it at x 0, keeping this height and depth.
		GameObject popupObject = Child(root, "FlashSalePopup", new Vector3(1000f, 0f, -7f));
		manager.flashSalePopup = popupObject.AddComponent<FlashSalePopup>();
		Button(popupObject, "FlashSaleYes", manager, "onYesPressed");
		Button(popupObject, "FlashSaleNo", manager, "hideFlashSalePopup");

		GameObject header = new GameObject("FlashSaleHeader");
		GameObject row = new GameObject("FlashSaleItem");
		FlashSale sale = row.AddComponent<FlashSale>();
		Child(row, "FlashSaleBuyButton", Vector3.zero).AddComponent<UIActionBtn>();
		sale.flashSaleManager = manager;
		sale.moreCoinsPanel = moreCoins;
		sale.storeItemHeader = header.AddComponent<UIListItemContainer>();
		sale.storeItemObject = row.AddComponent<UIListItemContainer>();
		manager.currentSale = sale;
		roots.Add(header);
		roots.Add(row);
		header.SetActive(false);
		row.SetActive(false);
		popupObject.SetActive(false);
	}

	// ---- daily rewards ----

	/// <summary>
	/// The check-in popup (off screen until shown) with its seven rewards (coins, grubs and a
	/// hatchet), their seven slots, today's "ClaimRewardButton", the "ReCheckinButton" that buys a
	/// missed day and "CloseRewardsButton".
	/// </summary>
	static void BuildDailyRewards(GameObject root)
	{
		GameObject go = Child(root, "DailyRewardsPopup", new Vector3(1000f, 1000f, 1000f));
		DailyRewardsPopup popup = go.AddComponent<DailyRewardsPopup>();
		popup.rewoards = new List<GameObject>();
		popup.rewardItems = new List<RewardItem>();
		GameObject rewards = Host.CreatePrefab("DailyRewards");
		int[] coins = { 200, 0, 0, 500, 0, 1000, 0 };
		int[] grubs = { 0, 1, 0, 0, 2, 0, 5 };
		for (int day = 0; day < 7; day++)
		{
			GameObject reward;
			if (day == 2)
				reward = RewardStoreItem("DailyRewardHatchet", GameState.SaveKey.HatchetCount).gameObject;
			else
			{
				reward = Child(rewards, "Reward" + day, Vector3.zero);
				CurrencyReward currency = reward.AddComponent<CurrencyReward>();
				currency.currency = coins[day] > 0 ? CurrencyReward.CurrencyType.Coins : CurrencyReward.CurrencyType.Grubs;
				currency.amount = coins[day] + grubs[day];
				currency.itemName = currency.amount + " " + currency.currency;
				currency.icon = Icon(reward, "Icon");
			}
			popup.rewoards.Add(reward);
			popup.rewardItems.Add(Child(go, "RewardItem" + day, Vector3.zero).AddComponent<RewardItem>());
		}
		popup.reCheckinGameObject = Child(go, "ReCheckin", Vector3.zero);
		popup.reCheckinButton = Child(popup.reCheckinGameObject, "ReCheckinButton", Vector3.zero).AddComponent<UIActionBtn>();
		popup.rewardButtonGameObject = Child(go, "TodaysReward", Vector3.zero);
		Button(popup.rewardButtonGameObject, "ClaimRewardButton", popup, "giveTodaysReward");
		Button(go, "CloseRewardsButton", popup, "hidePopup");
	}
}
