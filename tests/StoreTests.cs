/*
 * Store tests start each case through ToStore with a chosen wallet and drive the store by tapping
 * buttons by name through the console. After each tap they check the save keys, the GameState
 * fields, the price and label texts, and where the popups sit. Popups are judged only by comparing
 * their localPosition with Shown. A test that restarts on the same data folder checks what was
 * saved.
 */
using UnityEngine;
using Xunit;

/// <summary>The store: upgrades, utilities, characters, gear, flags, the sherpa, supply drops, the badge.</summary>
public class StoreTests
{
	/// <summary>
	/// The local position a store popup takes while it is on screen. Tests tell an open popup from
	/// a closed one only by comparing against this value.
	/// </summary>
	static readonly Vector3 Shown = new Vector3(0, 1, -7);

	/// <summary>
	/// The wallet is set on the main menu before the store opens, so the store reads these balances
	/// when it builds its prices and texts. Passing dataDir starts the game again on an earlier
	/// save.
	/// </summary>
	static PlayerConsole ToStore(int coins, int grubs, string dataDir = null)
	{
		PlayerConsole console = TestGame.ToMainMenu(dataDir);
		GameState.Instance.Coins = coins;
		GameState.Instance.GrubCount = grubs;
		console.Execute("tap OnStorePressed");
		Assert.Equal("StorePanel", TestGame.CurrentPanel);
		return console;
	}

	/// <summary>
	/// Coins only, with no grubs, for tests that buy nothing with grubs.
	/// </summary>
	static PlayerConsole ToStore(int coins)
	{
		return ToStore(coins, 0);
	}

	/// <summary>
	/// Store item objects are named "Store" plus the label, such as StoreCoinMagnetLevel.
	/// GameObject.Find sees only active objects, so an item on a page that is not shown gives null,
	/// and the GetComponent call then throws.
	/// </summary>
	static StoreItem Item(string label)
	{
		return GameObject.Find("Store" + label).GetComponent<StoreItem>();
	}

	/// <summary>
	/// Looked up by child name under the panel manager each time it is read, so it also works while
	/// another panel is current.
	/// </summary>
	static StorePanel Store
	{
		get { return UIPanelManager.instance.transform.Find("StorePanel").GetComponent<StorePanel>(); }
	}

	[Fact]
	public void PowerUpUpgradeTakesTheMeterCostUpToTheLastLevelThenGiftBagsOrMoreCoins()
	{
		// Two coin magnet levels take 1500 down to 250, so they cost 1250 together. The price
		// shown for the next level is then 2,500.
		PlayerConsole console = ToStore(1500);
		console.Execute("tap BuyCoinMagnetLevel");
		console.Execute("tap BuyCoinMagnetLevel");
		Assert.Equal(2, GameState.Instance.GetInt(GameState.SaveKey.CoinMagnetLevel));
		Assert.Equal(2, GameState.Instance.CoinMagnetLevel);
		Assert.Equal(250, GameState.Instance.Coins);
		Assert.Equal("2,500", Item("CoinMagnetLevel").PriceText.Text);

		// At the last level nothing is bought.
		GameState.Instance.SetInt(GameState.SaveKey.BoostLevel, 10);
		GameState.Instance.Coins = 2000000;
		// Going back and in through the gear button shows the boost item again, now at the level
		// written straight into the save. The buy tap that follows must leave both the level and
		// the two million coins untouched.
		console.Execute("tap OnBackPressed");
		console.Execute("tap OnGearPressed");
		console.Execute("tap BuyBoostLevel");
		Assert.Equal(10, GameState.Instance.GetInt(GameState.SaveKey.BoostLevel));
		Assert.Equal(2000000, GameState.Instance.Coins);
		Assert.Equal("Fully Upgraded", Item("BoostLevel").UpgradeText.Text);

		// Short of coins: the green bag, then the overflow bag, then the more-coins popup.
		GameState.Instance.Coins = 100;
		// With 100 coins the first short tap opens the green gift bag. The IsDrawGreen and
		// IsDrawOverflow flags set below mark each bag as already drawn, which moves the next tap
		// on to the next fallback.
		console.Execute("tap BuyMegaCoinLevel");
		Assert.True(GameState.greenGiftBag.gameObject.activeSelf);
		GameState.Instance.IsDrawGreen = true;
		console.Execute("tap BuyMegaCoinLevel");
		Assert.True(GameState.overflowGiftBag.gameObject.activeSelf);
		GameState.Instance.IsDrawOverflow = true;
		console.Execute("tap BuyMegaCoinLevel");
		// After both bags, the third tap buys nothing and moves the more-coins popup into view.
		// Its confirm button leads to the coin store panel.
		Assert.Equal(0, GameState.Instance.GetInt(GameState.SaveKey.MegaCoinLevel));
		Assert.Equal(Shown, Store.MoreCoinsPopup.localPosition);
		console.Execute("tap OnMoreCoinsConfirmed");
		Assert.Equal("MoreCoinsPanel", TestGame.CurrentPanel);
		TestGame.NoExceptions();
	}

	[Fact]
	public void GiftBagShownOverTheStoreClosesWithItsOwnButton()
	{
		PlayerConsole console = ToStore(100);
		console.Execute("tap BuyMegaCoinLevel");
		Assert.True(GameState.greenGiftBag.gameObject.activeSelf);
		// The billing call count is taken before the bag closes. The buy button of the closed bag
		// must then add no call.
		int calls = CarrierBilling.Calls.Count;
		console.Execute("tap greenGiftBagBtn");
		Assert.False(GameState.greenGiftBag.gameObject.activeSelf);
		console.Execute("tap GiftBagGreenBuyButton");
		Assert.Equal(calls, CarrierBilling.Calls.Count);
		TestGame.NoExceptions();
	}

	[Fact]
	public void UtilityTapSidePicksCoinsOrGrubsAndShortGrubsShowTheirPopup()
	{
		PlayerConsole console = ToStore(600, 1);
		// With no side argument the chopper is paid in coins: 600 becomes 100, a cost of 500. The
		// argument 1 on the hatchet tap picks the grub side, which spends the single grub.
		console.Execute("tap BuyResurrectCount");
		console.Execute("tap BuyHatchetCount 1");
		Assert.Equal(1, GameState.Instance.GetInt(GameState.SaveKey.ResurrectCount));
		Assert.Equal(1, GameState.Instance.GetInt(GameState.SaveKey.HatchetCount));
		Assert.Equal(100, GameState.Instance.Coins);
		Assert.Equal(0, GameState.Instance.GrubCount);
		Assert.Equal("1", Item("HatchetCount").UtilityCountText.Text);
		Assert.Equal("0", Store.GrubText.Text);

		// With no grubs left the hatchet count stays at 1, and the more-grubs popup shows instead.
		console.Execute("tap BuyHatchetCount 1");
		Assert.Equal(1, GameState.Instance.GetInt(GameState.SaveKey.HatchetCount));
		Assert.Equal(Shown, Store.MoreGrubsPopup.localPosition);
		TestGame.NoExceptions();
	}

	[Fact]
	public void CharacterIsBoughtOrSelectedAndTheNextRunWearsItsMesh()
	{
		PlayerConsole console = ToStore(20000);
		// Buying character 1 takes 12,500 from the 20,000 and selects the character.
		console.Execute("tap BuyCharacter1");
		Assert.True(GameState.Instance.GetBool(GameState.SaveKey.Character1));
		Assert.Equal(1, GameState.Instance.CurrentCharacter);
		Assert.Equal(7500, GameState.Instance.Coins);

		console.Execute("tap BuyCharacter0");
		Assert.Equal(0, GameState.Instance.CurrentCharacter);
		// Tapping an owned character again only selects it, so the coins stay at 7500. After a
		// short wait the adventurer's mesh prefab has been swapped.
		console.Execute("tap BuyCharacter1");
		Assert.Equal(7500, GameState.Instance.Coins);
		console.Execute("wait 0.1");
		Assert.Equal("AdventurerMesh-1", Adventurer.Instance.AdventurerMeshPrefab.name);

		console.Execute("tap OnBackPressed");
		console.Execute("tap OnPlayPressed");
		console.Execute("wait 1");
		Assert.Equal("GameplayPanel", TestGame.CurrentPanel);
		// The next run builds its mesh from that prefab, so the instance name starts with the
		// prefab's name.
		Assert.StartsWith("AdventurerMesh-1", Adventurer.Instance.CurrentAdventurerMesh.name);
		TestGame.NoExceptions();
	}

	[Fact]
	public void GearFillsFreeSlotsThenAsksWhichToReplaceAndIsStillEquippedAfterARestart()
	{
		string dir = TestGame.NewDataDir();
		PlayerConsole console = ToStore(100000, 0, dir);
		console.Execute("tap BuyGearCoinCounter");
		console.Execute("tap BuyGearHikingBoots");
		Assert.Equal(StoreItem.Gear.CoinCounter, GameState.Instance.GetGearAtIndex(0));
		Assert.Equal(StoreItem.Gear.HikingBoots, GameState.Instance.GetGearAtIndex(1));

		// Both gear slots are full, so the flare is bought but not equipped yet. The popup then
		// asks which slot to give up, and slot 1 replaces the hiking boots.
		console.Execute("tap BuyGearFlare");
		Assert.True(GameState.Instance.GetBool(GameState.SaveKey.GearFlare));
		Assert.Equal(Shown, Store.GearPopup.localPosition);
		Assert.Contains("replace Flare.", Store.GearEquipText.Text);
		console.Execute("tap OnSlot1Pressed");
		Assert.Equal(StoreItem.Gear.Flare, GameState.Instance.GetGearAtIndex(1));
		Assert.NotEqual(Shown, Store.GearPopup.localPosition);
		Assert.Equal("Unequip", Item("GearFlare").UpgradeText.Text);
		Assert.Equal("Equip", Item("GearHikingBoots").UpgradeText.Text);
		console.Execute("tap OnBackPressed");	// leaving the store saves
		TestGame.NoExceptions();

		// A new start on the same folder shows that the slots written when leaving the store were
		// read back.
		TestGame.ToMainMenu(dir);
		Assert.Equal(StoreItem.Gear.CoinCounter, GameState.Instance.GetGearAtIndex(0));
		Assert.Equal(StoreItem.Gear.Flare, GameState.Instance.GetGearAtIndex(1));
		Assert.True(GameState.Instance.IsGearEquipped(StoreItem.Gear.Flare));
		TestGame.NoExceptions();
	}

	[Fact]
	public void FlagIsBoughtThenSelectedOnceOwned()
	{
		PlayerConsole console = ToStore(5000);
		// A flag costs 2000 here (5000 to 3000) and is selected as soon as it is bought. Selecting
		// an owned flag again costs nothing.
		console.Execute("tap BuyFlagChina");
		Assert.True(GameState.Instance.GetBool(GameState.SaveKey.FlagChina));
		Assert.Equal(GameState.SaveKey.FlagChina, GameState.Instance.CurrentFlag);
		Assert.Equal(3000, GameState.Instance.Coins);

		console.Execute("tap BuyFlagDefault");
		Assert.Equal(GameState.SaveKey.FlagDefault, GameState.Instance.CurrentFlag);
		console.Execute("tap BuyFlagChina");
		Assert.Equal(GameState.SaveKey.FlagChina, GameState.Instance.CurrentFlag);
		Assert.Equal(3000, GameState.Instance.Coins);
		Assert.Equal("Equipped", Item("FlagChina").UpgradeText.Text);
		TestGame.NoExceptions();
	}

	[Fact]
	public void SherpaSellsALevelForGrubsAndShowsAHint()
	{
		PlayerConsole console = ToStore(0, 2);
		// The material is taken before the purchase, so Assert.Same can show that the flash ends
		// with that same material restored.
		Material background = Store.SherpaScript.SherpaBackground.GetComponent<Renderer>().material;
		// Two grubs buy one level, taking level 1 to 2 for a single grub. The hint text must be
		// looked up rather than left as its key.
		console.Execute("tap BuySherpa");
		Assert.Equal(2, GameState.Instance.CurrentLevel);
		Assert.Equal(1, GameState.Instance.GrubCount);
		Assert.Equal(Shown, Store.SherpaPopup.localPosition);
		Assert.NotEmpty(Store.SherpaScript.FactText.Text);
		Assert.DoesNotContain("Sherpa.Hint", Store.SherpaScript.FactText.Text);
		console.Execute("wait 1");
		Assert.Equal("2", Store.SherpaScript.LevelText.Text);
		// The background flashes white and gets its own material back.
		Assert.Same(background, Store.SherpaScript.SherpaBackground.GetComponent<Renderer>().material);
		console.Execute("tap OnCancelSherpaPopupPressed");
		Assert.NotEqual(Shown, Store.SherpaPopup.localPosition);
		TestGame.NoExceptions();
	}

	[Fact]
	public void SherpaCostGrowsWithTheLevelAndStopsAt75()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		GameState.Instance.CurrentLevel = 74;
		GameState.Instance.GrubCount = 3;
		console.Execute("tap OnStorePressed");
		// At level 74 a level costs 2 grubs. At 75 the purchase is refused without opening the
		// more-grubs popup, even though a grub is left.
		Assert.Equal("2 Grubs", Item("Sherpa").PriceText.Text);
		console.Execute("tap BuySherpa");
		Assert.Equal(75, GameState.Instance.CurrentLevel);
		Assert.Equal(1, GameState.Instance.GrubCount);

		console.Execute("tap BuySherpa");
		Assert.Equal(75, GameState.Instance.CurrentLevel);
		Assert.Equal(1, GameState.Instance.GrubCount);
		Assert.NotEqual(Shown, Store.MoreGrubsPopup.localPosition);
		Assert.Equal("Max Level Reached", Item("Sherpa").UpgradeText.Text);
		TestGame.NoExceptions();
	}

	[Fact]
	public void SupplyDropSpinsStopsOnACurrencyAndAnItemSlotGrantsBothAndCloses()
	{
		PlayerConsole console = ToStore(0, 1);
		// One grub pays for the drop. While it spins, the set of lit slots changes between frames,
		// which shows the spin is running.
		console.Execute("tap BuySupplyDrop");
		Assert.Equal(0, GameState.Instance.GrubCount);
		Assert.Equal(1, GameState.Instance.SupplyDropsBought);
		Assert.Equal(Shown, Store.SupplyDropPopup.localPosition);
		SupplyDropSlotItem[] slots = Store.SupplyDropPopup.GetComponent<SupplyDropSpinner>().Slots;
		SupplyDropSlotItem[] first = Lit(slots);
		console.Execute("wait 0.5");
		Assert.NotEqual(first, Lit(slots));

		// Cancelling stops the spin on exactly two lit slots, a currency and then a store item.
		// Both balances started at zero, so the prize amount equals the new balance.
		console.Execute("tap OnCancelSupplyDropPopupPressed");
		SupplyDropSlotItem[] won = Lit(slots);
		Assert.Equal(2, won.Length);
		Assert.Equal(SupplyDropSlotItem.ItemType.Currency, won[0].Type);
		Assert.Equal(SupplyDropSlotItem.ItemType.StoreItem, won[1].Type);
		int amount = won[0].Currency.amount;
		if (won[0].Currency.currency == CurrencyReward.CurrencyType.Coins)
			Assert.Equal(amount, GameState.Instance.Coins);
		else
			Assert.Equal(amount, GameState.Instance.GrubCount);
		StoreItem item = won[1].Item;
		if (item.Type == StoreItem.ItemType.Utility)
			Assert.Equal(won[1].Amount, GameState.Instance.GetInt(item.SaveKey));
		else
			Assert.True(GameState.Instance.GetBool(item.SaveKey));

		// The popup stays for about a second after the win, then leaves the screen.
		console.Execute("wait 1");
		Assert.Equal(Shown, Store.SupplyDropPopup.localPosition);
		console.Execute("wait 1");
		Assert.NotEqual(Shown, Store.SupplyDropPopup.localPosition);

		// Left alone, a spin stops by itself.
		GameState.Instance.GrubCount = 1;
		// The balances are taken after the grub is given back, so the later check allows for the
		// grub the second drop spends.
		long coins = GameState.Instance.Coins;
		int grubs = GameState.Instance.GrubCount;
		console.Execute("tap BuySupplyDrop");
		console.Execute("wait 7");
		Assert.NotEqual(Shown, Store.SupplyDropPopup.localPosition);
		Assert.True(GameState.Instance.Coins > coins || GameState.Instance.GrubCount > grubs - 1);
		TestGame.NoExceptions();
	}

	/// <summary>
	/// The lit slots are the ones whose Highlight object is active.
	/// </summary>
	static SupplyDropSlotItem[] Lit(SupplyDropSlotItem[] slots)
	{
		return System.Array.FindAll(slots, slot => slot.Highlight.activeSelf);
	}

	[Fact]
	public void StoreBadgeCountsTheItemsTheWalletCanAfford()
	{
		PlayerConsole console = TestGame.ToMainMenu();
		// The badge on the level select panel counts affordable items at 2600 coins. Its z of -0.5
		// places it in front.
		GameState.Instance.Coins = 2600;
		console.Execute("tap OnPlayPressed");
		Assert.Equal("LevelSelectPanel", TestGame.CurrentPanel);
		GameObject badge = GameObject.Find("StoreBadge");
		// 4 power-ups at 250, 6 utilities up to 2,500, 3 gear at 2,500, 16 flags at 2,000.
		Assert.Equal("29", badge.GetComponent<StoreCounter>().countText.Text);
		Assert.Equal(-0.5f, badge.transform.localPosition.z);

		console.Execute("tap OnGearPressed");
		// The wallet changes while the gear page is open, and coming back recounts the badge for
		// 20 grubs and no coins.
		GameState.Instance.Coins = 0;
		GameState.Instance.GrubCount = 20;
		console.Execute("tap OnBackPressed");
		// 20 grubs: 7 utilities, 12 gear, 12 characters, 16 flags.
		Assert.Equal("47", badge.GetComponent<StoreCounter>().countText.Text);
		TestGame.NoExceptions();
	}
}
