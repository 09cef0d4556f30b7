using System;
using UnityEngine;
using Xunit;

/// <summary>Paid offers and rewards: coin and grub packs, cloners, gift bags, flash sales, daily rewards, analytics.</summary>
public class OfferTests
{
	static PlayerConsole ToMoreCoins(string dir = null)
	{
		PlayerConsole console = TestGame.ToMainMenu(dir);
		console.Execute("tap OnStorePressed");
		console.Execute("tap OnMoreCoinsPressed");
		Assert.Equal("MoreCoinsPanel", TestGame.CurrentPanel);
		return console;
	}

	// The title of the notification on screen; its OK button closes it.
	static string Note(PlayerConsole console)
	{
		string title = GameObject.Find("NotificationHeader").GetComponent<SpriteText>().Text;
		console.Execute("tap NotificationOkButton");
		return title;
	}

	static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	[Fact]
	public void PacksChargeThroughCarrierBillingAndPayOnlyWhenPaid()
	{
		string dir = TestGame.NewDataDir();
		PlayerConsole console = ToMoreCoins(dir);

		console.Execute("tap StoreCoins3Button");
		Assert.Equal("Pay Coins10000 RecvAndroidMessage", CarrierBilling.Calls[CarrierBilling.Calls.Count - 1]);
		Assert.Equal("Store Unavailable", Note(console));
		Assert.Equal(0, GameState.Instance.Coins);

		CarrierBilling.PayNext(true);
		console.Execute("tap StoreCoins3Button");
		Assert.Equal(10000, GameState.Instance.Coins);
		Assert.Equal("Thank You", Note(console));
		CarrierBilling.PayNext(true);
		console.Execute("tap StoreGrubs4Button");
		Assert.Equal(30, GameState.Instance.GrubCount);
		Assert.Equal("30", Find<MoreCoinsPanel>("MoreCoinsPanel").GrubText.Text);

		// The one-time pack (list item 9) leaves the list once bought.
		MoreCoinsPanel panel = Find<MoreCoinsPanel>("MoreCoinsPanel");
		Assert.Equal(10, panel.ScrollList.Count);
		CarrierBilling.PayNext(true);
		console.Execute("tap StoreCoins2Button");
		Assert.Equal(13000, GameState.Instance.Coins);
		Assert.Equal(9, panel.ScrollList.Count);
		Assert.Null(GameObject.Find("StoreCoins2"));

		// Leaving the phone's app writes the save; the next start reads the purchases back.
		console.Execute("app pause");
		TestGame.NoExceptions();
		TestGame.ToMainMenu(dir);
		Assert.Equal(13000, GameState.Instance.Coins);
		Assert.Equal(30, GameState.Instance.GrubCount);
		Assert.True(GameState.Instance.IsDrawLimitCoin);
		TestGame.NoExceptions();
	}

	[Fact]
	public void ClonersAreOwnedOnceChargedAndPaid()
	{
		PlayerConsole console = ToMoreCoins();
		MoreCoinsItem coinCloner = Find<MoreCoinsItem>("StoreCoinCloner");

		console.Execute("tap StoreCoinClonerButton");
		Assert.Equal("Pay CounterfeiterCoins RecvAndroidMessage", CarrierBilling.Calls[CarrierBilling.Calls.Count - 1]);
		Assert.False(GameState.Instance.CoinCounterfeit);
		Note(console);

		CarrierBilling.PayNext(true);
		console.Execute("tap StoreCoinClonerButton");
		Assert.True(GameState.Instance.CoinCounterfeit);
		Assert.Equal(-0.75f, coinCloner.boughtDisplay.transform.localPosition.z);
		Assert.Equal(1000f, coinCloner.buyButton.transform.localPosition.z);
		Note(console);
		CarrierBilling.PayNext(true);
		console.Execute("tap StoreGrubClonerButton");
		Assert.Equal("Pay CounterfeiterGrubs RecvAndroidMessage", CarrierBilling.Calls[CarrierBilling.Calls.Count - 1]);
		Assert.True(GameState.Instance.PremiumCounterfeit);

		// An owned cloner's button no longer charges.
		int calls = CarrierBilling.Calls.Count;
		console.Execute("tap StoreCoinClonerButton");
		Assert.Equal(calls, CarrierBilling.Calls.Count);
		TestGame.NoExceptions();
	}

	[Fact]
	public void GiftBagShowsOnLevelSelectAndGrantsItsItemsOncePaid()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		console.Execute("tap OnPlayPressed");
		console.Execute("tap ClaimRewardButton");
		console.Execute("tap CloseRewardsButton");
		Assert.Null(GameObject.Find("GiftBagOverflow"));
		// Entering the level select again, with today's reward claimed, offers the overflow bag.
		console.Execute("tap OnGearPressed");
		console.Execute("tap OnBackPressed");
		Assert.Equal("LevelSelectPanel", TestGame.CurrentPanel);
		Assert.NotNull(GameObject.Find("GiftBagOverflow"));
		Assert.Null(GameObject.Find("GiftBagGreen"));

		long coins = GameState.Instance.Coins;
		console.Execute("tap GiftBagOverflowBuyButton");
		Assert.Equal("Pay GiftBagOverflow RecvAndroidMessageGiftBag", CarrierBilling.Calls[CarrierBilling.Calls.Count - 1]);
		Assert.Equal("Store Unavailable", Note(console));
		Assert.Null(GameObject.Find("GiftBagOverflow"));
		Assert.False(GameState.Instance.IsDrawOverflow);
		Assert.Equal(coins, GameState.Instance.Coins);

		// The richest bag, as a purchase short of coins may show it: coins, grubs and three hatchets.
		GameState.PopupLocalTyrant();
		int grubs = GameState.Instance.GrubCount;
		CarrierBilling.PayNext(true);
		console.Execute("tap GiftBagLocalTyrantBuyButton");
		Assert.True(GameState.Instance.IsDrawLocalTyrant);
		Assert.Equal(coins + 50000, GameState.Instance.Coins);
		Assert.Equal(grubs + 80, GameState.Instance.GrubCount);
		Assert.Equal(3, GameState.Instance.HatchetCount);
		Assert.Equal("Thank You", Note(console));
		Assert.Null(GameObject.Find("GiftBagLocalTyrant"));
		// Drawn: never shown again.
		GameState.PopupLocalTyrant();
		Assert.Null(GameObject.Find("GiftBagLocalTyrant"));
		TestGame.NoExceptions();
	}

	/// <summary>A start time for a running sale saved an hour ago.</summary>
	static DateTime RunningSaleStart()
	{
		return DateTime.Now.AddHours(-1);
	}

	// Both daily sale windows start the given hours after this hour (today): 0 opens them now, 2
	// keeps them shut.
	static void MoveSaleWindows(int hours)
	{
		for (int i = 0; i < FlashSaleManager.DailySaleStartTimes.Length; i++)
			FlashSaleManager.DailySaleStartTimes[i] = DateTime.Now.Date.AddHours((DateTime.Now.Hour + hours) % 24);
	}

	// Saves a running sale of the coin counter at 25% off (or, given a pack's product id, of that
	// pack at 50% more) that began at start, with 5000 coins, and starts again on that save.
	static PlayerConsole RestartWithSavedSale(DateTime start, string packProductID = null)
	{
		string dir = TestGame.NewDataDir();
		TestGame.ToMainMenu(dir);
		GameState state = GameState.Instance;
		state.TotalCoins = 100;
		state.Coins = 5000;
		state.FSIAP = packProductID != null;
		state.FSReferenceString = packProductID ?? "GearCoinCounter";
		state.FSPercentage = packProductID != null ? -0.5f : 0.25f;
		state.FSPremiumCurrency = false;
		state.FSSoldOut = false;
		state.FSPopupDisplayed = false;
		state.FSStartTime = start.ToString();
		state.WriteSaveDataToMemCard();
		return TestGame.ToMainMenu(dir);
	}

	[Fact]
	public void SavedFlashSaleResumesAfterRestartAndSellsAtItsPrice()
	{
		PlayerConsole console = RestartWithSavedSale(RunningSaleStart());
		console.Execute("tap OnPlayPressed");
		FlashSale sale = GameObject.Find("FlashSaleManager").GetComponent<FlashSaleManager>().currentSale;
		Assert.True(sale.started);
		Assert.Equal(1875, sale.saleItemCost);
		Assert.Contains(1875.ToString("n0") + " coins", Find<FlashSalePopup>("FlashSalePopup").bodyText.Text);
		Assert.True(GameState.Instance.FSPopupDisplayed);

		console.Execute("tap FlashSaleYes");
		Assert.Equal("StorePanel", TestGame.CurrentPanel);
		Assert.Null(GameObject.Find("FlashSalePopup"));
		UIScrollList storeList = Find<StorePanel>("StorePanel").ScrollList;
		Assert.Equal("FlashSaleHeader", storeList.GetItem(0).name);
		Assert.Equal("FlashSaleItem", storeList.GetItem(1).name);
		console.Execute("wait 0.1");
		string header = Find<SpriteText>("storeItemHeaderText").Text;
		Assert.StartsWith("Sale ends in ", header);
		// The countdown runs to the start hour + 6.
		TimeSpan left = TimeSpan.Parse(header.Substring("Sale ends in ".Length));
		Assert.InRange(left, TimeSpan.Zero, TimeSpan.FromHours(6));

		console.Execute("tap FlashSaleBuyButton");
		Assert.Equal(5000 - 1875, GameState.Instance.Coins);
		Assert.True(GameState.Instance.GetBool(GameState.SaveKey.GearCoinCounter));
		Assert.True(sale.soldOut);
		Assert.True(GameState.Instance.FSSoldOut);
		// Sold out: another tap charges nothing.
		console.Execute("tap FlashSaleBuyButton");
		Assert.Equal(5000 - 1875, GameState.Instance.Coins);
		TestGame.NoExceptions();
	}

	// A sale on the 10,000-coin pack, bought from the sale row, charges that pack through carrier
	// billing: unpaid grants nothing; paid grants what a paid charge of that pack grants.
	[Fact]
	public void PackSaleRowChargesThePack()
	{
		PlayerConsole console = RestartWithSavedSale(RunningSaleStart(), MoreCoinsItem.ProductIDs[(int)MoreCoinsItem.PurchaseType.CoinPack3]);
		console.Execute("tap OnPlayPressed");
		console.Execute("tap FlashSaleYes");
		console.Execute("tap CloseRewardsButton");
		console.Execute("wait 0.1");
		Assert.Equal(15000, Find<FlashSaleManager>("FlashSaleManager").currentSale.saleItemCost);
		int calls = CarrierBilling.Calls.Count;
		console.Execute("tap FlashSaleBuyButton");
		Assert.Equal(calls + 1, CarrierBilling.Calls.Count);
		Assert.Equal("Pay Coins10000 RecvAndroidMessage", CarrierBilling.Calls[calls]);
		Assert.Equal("Store Unavailable", Note(console));
		Assert.Equal(5000, GameState.Instance.Coins);

		CarrierBilling.PayNext(true);
		console.Execute("tap FlashSaleBuyButton");
		Assert.Equal(15000, GameState.Instance.Coins);
		Assert.Equal("Thank You", Note(console));
		TestGame.NoExceptions();
	}

	[Fact]
	public void RunningSaleLeavesTheStoreListWhenItExpires()
	{
		DateTime now = DateTime.Now;
		DateTime start = DateTime.Parse(now.AddHours(-6).AddSeconds(8).ToString());
		PlayerConsole console = RestartWithSavedSale(start);
		// No new sale takes the expired one's place.
		MoveSaleWindows(2);
		console.Execute("tap OnPlayPressed");
		console.Execute("tap FlashSaleYes");
		FlashSale sale = Find<FlashSaleManager>("FlashSaleManager").currentSale;
		UIScrollList storeList = Find<StorePanel>("StorePanel").ScrollList;
		Assert.False(sale.expired);
		Assert.Equal("FlashSaleItem", storeList.GetItem(1).name);
		int count = storeList.Count;

		// The store stays open past the sale's end (six hours after its start, by the wall clock).
		while (DateTime.Now <= start.AddHours(6))
			console.Execute("wait 0.1");
		console.Execute("wait 0.1");
		Assert.True(sale.expired);
		Assert.Equal(count - 2, storeList.Count);
		Assert.NotEqual("FlashSaleHeader", storeList.GetItem(0).name);
		Assert.Null(GameObject.Find("FlashSaleItem"));
		Assert.Null(GameObject.Find("FlashSaleHeader"));
		TestGame.NoExceptions();
	}

	// A sale from a slot at 18:00 or later ends on the next day: one saved from 23:00 yesterday
	// runs until 05:00 (no window is open to start another).
	[Fact]
	public void SaleFromALateSlotRunsIntoTheNextDay()
	{
		PlayerConsole console = RestartWithSavedSale(DateTime.Now.Date.AddHours(-1));
		MoveSaleWindows(2);
		console.Execute("tap OnPlayPressed");
		Assert.Equal(DateTime.Now.Hour < 5, Find<FlashSaleManager>("FlashSaleManager").currentSale.started);
		TestGame.NoExceptions();
	}

	// The sale a player with these coins and grubs (who has played) gets on entering the level
	// select in an open window: a store item's, its out-of-reach roll won.
	static FlashSale NewStoreSale(long coins, int grubs)
	{
		PlayerConsole console = TestGame.ToMainMenu();
		GameState.Instance.TotalCoins = 100;
		GameState.Instance.Coins = coins;
		GameState.Instance.GrubCount = grubs;
		FlashSaleManager manager = Find<FlashSaleManager>("FlashSaleManager");
		manager.chanceOfIAPSale = 0;
		manager.currentSale.chanceOfJustOutOfReach = 100;
		MoveSaleWindows(0);
		console.Execute("tap OnPlayPressed");
		return manager.currentSale;
	}

	[Fact]
	public void SaleInGrubsIsPricedInGrubsAndKeptOutOfReach()
	{
		// Every coin price is in reach, so the sale is in grubs; 17 grubs leave only the 20-grub
		// characters out of reach, and only at 10% off (18 grubs).
		FlashSale sale = NewStoreSale(1000000, 17);
		Assert.True(sale.usesPremium);
		Assert.Equal(10f, sale.percentChanged);
		Assert.Equal(18, sale.saleItemCost);
		Assert.Contains("18 grubs", Find<FlashSalePopup>("FlashSalePopup").bodyText.Text);
		TestGame.NoExceptions();

		// With grubs for every item at every percent, the sale starts all the same.
		Assert.True(NewStoreSale(1000000, 1000).started);
		TestGame.NoExceptions();
	}

	static bool Shown(string popup)
	{
		return GameObject.Find(popup).transform.localPosition == new Vector3(0, 7, -12);
	}

	[Fact]
	public void DailyRewardIsClaimedOnceAndMissedDaysCost100Coins()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		console.Execute("tap OnPlayPressed");
		Assert.True(Shown("DailyRewardsPopup"));
		Assert.Null(GameObject.Find("ReCheckin"));
		console.Execute("tap ClaimRewardButton");
		Assert.Equal(200, GameState.Instance.Coins);
		Assert.True(GameState.Instance.GetDailyRewardRecord(0));
		Assert.Null(GameObject.Find("ClaimRewardButton"));
		console.Execute("tap CloseRewardsButton");

		// Three days after the first check-in: days 1 and 2 were missed; one is bought back.
		GameState.Instance.FirstCheckinTime = DateTime.Now.AddDays(-3).ToString();
		console.Execute("tap OnGearPressed");
		console.Execute("tap OnBackPressed");
		Assert.Equal(3, GameState.Instance.DRConsecutiveRewards);
		Assert.True(Shown("DailyRewardsPopup"));
		console.Execute("tap ReCheckinButton");
		Assert.True(GameState.Instance.GetDailyRewardRecord(1));
		Assert.False(GameState.Instance.GetDailyRewardRecord(2));
		Assert.Equal(1, GameState.Instance.GrubCount);
		Assert.Equal(100, GameState.Instance.Coins);
		console.Execute("tap ClaimRewardButton");
		Assert.Equal(600, GameState.Instance.Coins);
		console.Execute("tap CloseRewardsButton");

		// From the eighth day the week is over: no slot is today's.
		GameState.Instance.FirstCheckinTime = DateTime.Now.AddDays(-8).ToString();
		console.Execute("tap OnGearPressed");
		console.Execute("tap OnBackPressed");
		Assert.Equal(-1, GameState.Instance.DRConsecutiveRewards);
		Assert.True(Shown("DailyRewardsPopup"));
		Assert.Null(GameObject.Find("ClaimRewardButton"));
		TestGame.NoExceptions();
	}

	// Today's reward (day 3) left unclaimed, and the week over by the next visit: no slot is
	// today's, so the claim button goes.
	[Fact]
	public void UnclaimedRewardsButtonGoesWhenTheWeekIsOver()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		console.Execute("tap OnPlayPressed");
		console.Execute("tap ClaimRewardButton");
		console.Execute("tap CloseRewardsButton");
		foreach (int days in new[] { 3, 8 })
		{
			GameState.Instance.FirstCheckinTime = DateTime.Now.AddDays(-days).ToString();
			console.Execute("tap OnGearPressed");
			console.Execute("tap OnBackPressed");
		}
		Assert.True(Shown("DailyRewardsPopup"));
		Assert.Null(GameObject.Find("ClaimRewardButton"));
		console.Execute("tap ClaimRewardButton");
		TestGame.NoExceptions();
	}

	[Fact]
	public void AnalyticsReportOnlyWithANetwork()
	{
		PlayerConsole console = TestGame.Start();
		console.Execute("net on");
		console.Execute("wait 3");
		Assert.Contains("StartWithAppKeyAndChannelId(YOUR_UMENG_APP_KEY, 中国移动)", Umeng.Analytics.Events);
		Assert.Contains("ProfileSignIn(" + SystemInfo.deviceUniqueIdentifier + "-Move)", Umeng.Analytics.Events);
		Assert.Contains("ProfileSignOff()", Umeng.Analytics.Events);
		// The Umeng sample starts too.
		Assert.Contains("StartWithAppKeyAndChannelId(app key, App Store)", Umeng.Analytics.Events);
		// Its two buttons (150 and 350 px from the top) report a level start and finish when touched.
		console.Execute("touch 400 810");
		Assert.Equal("StartLevel(your level name)", Umeng.Analytics.Events[Umeng.Analytics.Events.Count - 1]);
		console.Execute("touch 400 610");
		Assert.Equal("FinishLevel(your level name)", Umeng.Analytics.Events[Umeng.Analytics.Events.Count - 1]);

		console.Execute("tap OnStorePressed");
		console.Execute("tap OnMoreCoinsPressed");
		CarrierBilling.PayNext(true);
		console.Execute("tap StoreGrubs3Button");
		console.Execute("wait 0.1");
		Assert.Equal("Pay(6, Move, 12 Grubs, 1, 6)", Umeng.Analytics.Events[Umeng.Analytics.Events.Count - 1]);

		console.Execute("net off");
		int count = Umeng.Analytics.Events.Count;
		CarrierBilling.PayNext(true);
		console.Execute("tap StoreGrubs3Button");
		console.Execute("wait 0.1");
		Assert.Equal(24, GameState.Instance.GrubCount);
		Assert.Equal(count, Umeng.Analytics.Events.Count);
		TestGame.NoExceptions();
	}

	[Fact]
	public void GameOverReportsTheLevelAndTheRunsCoins()
	{
		PlayerConsole console = TestGame.Start();
		console.Execute("net on");
		console.Execute("wait 3");
		GameState.Instance.IsTutorialActive = false;
		console.Execute("tap OnPlayNowPressed");
		for (float t = 0; t < 20 && TestGame.CurrentPanel != "SaveMePanel"; t += 1 / 60f)
			Host.Step();
		console.Execute("tap BackButton");
		console.Execute("wait 0.1");

		Assert.Equal("GameOverPanel", TestGame.CurrentPanel);
		Assert.Contains("SetUserLevel(" + GameState.Instance.CurrentLevel + ")", Umeng.Analytics.Events);
		Assert.Contains("Bonus(" + GameState.Instance.CurrentCoins + ", 1)", Umeng.Analytics.Events);
		// SessionStats counted the session's run.
		Assert.Equal(1, SessionStats.Instance.NumberOfRuns);
		Assert.Equal(GameState.Instance.TotalNumberOfRuns, SessionStats.Instance.LifeTimeNumberOfRuns);
		TestGame.NoExceptions();
	}

	[Fact]
	public void ExpiredSavedSaleGivesWayToANewSaleInsideAWindow()
	{
		string dir = TestGame.NewDataDir();
		TestGame.ToMainMenu(dir);
		DateTime now = DateTime.Now;
		GameState.Instance.TotalCoins = 100;
		GameState.Instance.FSReferenceString = "GearCoinCounter";
		GameState.Instance.FSPercentage = 0.25f;
		GameState.Instance.FSStartTime = (now.Hour >= 7 ? now.Date : now.Date.AddDays(-1).AddHours(10)).ToString();
		GameState.Instance.FSPopupDisplayed = true;
		GameState.Instance.WriteSaveDataToMemCard();

		PlayerConsole console = TestGame.ToMainMenu(dir);
		// Outside 10:00-22:00 the test opens the day's windows at this hour.
		if (!FlashSaleManager.currentTimeHasSale())
			MoveSaleWindows(0);
		console.Execute("tap OnPlayPressed");

		FlashSaleManager manager = Find<FlashSaleManager>("FlashSaleManager");
		FlashSale sale = manager.currentSale;
		Assert.True(sale.started);
		UIScrollList list = sale.IAPSale ? manager.IAPScrollList : manager.StoreScrollList;
		Assert.Equal("FlashSaleHeader", list.GetItem(0).name);
		Assert.Equal("FlashSaleItem", list.GetItem(1).name);
		Assert.Equal(FlashSaleManager.getCurrentSaleStartTime().ToString(), GameState.Instance.FSStartTime);
		Assert.NotNull(GameObject.Find("FlashSalePopup"));
		TestGame.NoExceptions();
	}
}
