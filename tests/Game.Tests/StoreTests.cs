/*
 * Tests the store screen through the player. Data writes a save past the tutorial with a chosen
 * soft currency and optional profile edits, Store enters the store by tapping through the league
 * and enemy selection and returns the log from there, and Screens cuts out each look's listing for
 * the asserts. Some tests also reach into the store's objects, building StoreData entries with
 * Entry and Pack to drive BuyHelper directly. Results are read from both the live profile and the
 * save file, so purchases are checked as saved too.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The store, entered from the enemy selection of the tournament tapped on a save past the tutorial (hard 20; Gladius and
// leather gear equipped).
public class StoreTests
{
	/// <summary>
	/// Path prefix of the store list's cards as look prints them.
	/// </summary>
	private const string L = "StoreController/List/";

	/// <summary>
	/// The soft currency is written into the save rather than added later, so the store shows it
	/// from its first screen; change runs on the profile object in the same edit.
	/// </summary>
	private static string Data(int soft, Action<SaveObject> change = null)
	{
		string data = PlayerRun.NewPlayerData();
		SaveTests.WritePastTutorialSave(data);
		SaveTests.ChangeSave(data, root =>
		{
			SaveObject profile = SaveTests.Profile(root);
			profile["CurrentSoftCurrency"] = soft;
			if (change != null)
				change(profile);
		});
		return data;
	}

	// Sets the owned amount of an item; with equip, it is the equipped weapon.
	private static void Own(SaveObject profile, string itemId, int amount, bool equip = false)
	{
		// Items is rebuilt without any entry whose first element is the id, then one [id, amount]
		// entry is added, so the amount replaces any owned amount rather than adding to it.
		SaveObject inventory = (SaveObject)profile["Inventory"];
		SaveArray items = new SaveArray();
		foreach (SaveArray item in (SaveArray)inventory["Items"])
			if ((string)item[0] != itemId)
				items.Add(item);
		items.Add(SaveTests.List(itemId, amount));
		inventory["Items"] = items;
		if (!equip)
			return;
		// Equipment keeps its first three slots and gets the item as its fourth, the slot the
		// saved weapon id sits in.
		SaveArray equipment = new SaveArray();
		for (int i = 0; i < 3; i++)
			equipment.Add(((SaveArray)profile["PlayerEquipment"])[i]);
		equipment.Add(itemId);
		profile["PlayerEquipment"] = equipment;
	}

	// Enters the store, runs the commands; the log from the store on.
	private static string Store(string commands, string data)
	{
		string log = PlayerRun.Run("wait 2\ntap Bronze Cup\nwait 1\ntap Store\nwait 1\n" + commands, data);
		// Cutting at the first "> tap Store" drops the navigation's output; if that tap was never
		// logged, IndexOf gives -1 and Substring throws.
		return log.Substring(log.IndexOf("> tap Store", StringComparison.Ordinal));
	}

	// The screens `look` printed, each up to the next command.
	private static string[] Screens(string log)
	{
		// The text before the first "screen:" is element 0, so the first look is screens[1]; each
		// piece is cut at the next echoed command line.
		string[] screens = log.Split("screen:");
		for (int i = 0; i < screens.Length; i++)
			screens[i] = screens[i].Split("\n> ")[0];
		return screens;
	}

	private static PlayerProfile Profile
	{
		get { return GameManager.Instance.PlayerProfile; }
	}

	private static int Saved(string data, string key)
	{
		return (int)SaveTests.SavedProfile(data)[key];
	}

	private static string PopupText
	{
		get
		{
			UnityEngine.Object[] popups = UnityEngine.Object.FindObjectsOfType(typeof(PopupControl));
			// The text of the last PopupControl FindObjectsOfType returns; with no popup open the
			// index is -1 and this throws.
			return ((PopupControl)popups[popups.Length - 1])._text.Text;
		}
	}

	private static StoreData Entry(ItemData item, int soft, int hard, string iap = null)
	{
		// Id and name come from the item's type and prices, e.g. an ItemWeapon at 1200 soft and 0
		// hard becomes "ItemWeapon12000", so same-type entries with different costs stay apart.
		item._id = item._name = item.GetType().Name + soft + hard;
		StoreData entry = new StoreData { _id = "test", _sugestedItem = true, _buyCost = new Cost { SoftCurrency = soft, HardCurrency = hard } };
		entry._iapCost = new IAPCost { _iapIdAndroid = iap };
		entry._requirement = new Requirement { _requiredTags = new string[0], _excludedTags = new string[0] };
		entry.ItemData = item;
		return entry;
	}

	private static StoreData Pack(int soft, int hard, string iap = "test.pack")
	{
		// A currency pack has no price of its own and is bought in-app under iap; Pack(750, 0,
		// null) gives one with no Android id.
		return Entry(new ItemCurrency { _softCurrency = soft, _hardCurrency = hard }, 0, 0, iap);
	}

	[Fact]
	public void StoreListsTheFirstCategoryWithPricesAndASwipeTurnsThePage()
	{
		// screens[1] is the store's first page; after the filter panel is opened and the list
		// swiped left, screens[2] shows the next category with the panel gone.
		string[] screens = Screens(Store("look\ntap Filters/BtnFilter\nswipe left\nwait 1\nlook\n", Data(500)));
		Assert.Contains("\"500\" StoreController/SoftCurrency", screens[1]);
		Assert.Contains("\"Gladius\" " + L + "Card0/Name", screens[1]);
		Assert.Contains("\"Drusus Sword\" " + L + "Card1/Name", screens[1]);
		Assert.Contains("[300] " + L + "Card1/BtnBuy", screens[1]);
		Assert.Contains("\"Bronze Armour\" " + L + "Card0/Name", screens[2]);
		Assert.DoesNotContain("Filters/Panel/", screens[2]);
	}

	// A filter goes to its category's first item, or to the equipped one in a category aligned by it.
	[Fact]
	public void CategoryFilterScrollsToTheCategoryOrItsEquippedItem()
	{
		string[] screens = Screens(Store("tap Filters/Panel/Shield/Button\nwait 4.5\nlook\ntap Filters/BtnFilter\ntap Filters/Panel/Weapon/Button\nwait 4.5\nlook\n",
			Data(500, p => Own(p, "WeaponDrusus", 1, true))));
		Assert.Contains("\"Wooden Shield\" " + L + "Card0/Name", screens[1]);
		Assert.Contains("[Shields] StoreController/Filters/BtnFilter", screens[1]);
		Assert.Contains("\"Drusus Sword\" " + L + "Card0/Name", screens[2]);
	}

	[Fact]
	public void BuyingAnAffordableWeaponPaysEquipsAndSaves()
	{
		string data = Data(500);
		// Drusus costs 300 of the 500 coins, leaving 200 on screen and in the save, and the bought
		// weapon is equipped at once.
		string[] screens = Screens(Store("tap Card1/BtnBuy\nwait 0.2\nlook\ntap Yes\nwait 0.2\nlook\n", data));
		Assert.Contains("\"Buy Drusus Sword?\" flowPopup(Clone)/Text", screens[1]);
		Assert.Contains("\"200\" StoreController/SoftCurrency", screens[2]);
		Assert.Contains("\"Equipped!\" " + L + "Card1/Feedback", screens[2]);
		Assert.Equal(200, Saved(data, "CurrentSoftCurrency"));
		Assert.Equal("WeaponDrusus", Profile.PlayerEquipment.Weapon.Id);
	}

	[Fact]
	public void TooFewCoinsSuggestTheCoinPack()
	{
		string log = Store("tap Card1/BtnBuy\nwait 0.2\nlook\ntap No\nwait 0.2\nlook\n", Data(100));
		// With 100 coins the 300 price is 200 short; No to the suggested pack ends the purchase as
		// FailedSugestedItemCancel.
		Assert.Contains("\"You need 200 more coins. Buy the Bag of Coins?\" flowPopup(Clone)/Text", Screens(log)[1]);
		Assert.Contains("BuyProcessCompleted {Item=CurrencyPackSoft, Result=FailedSugestedItemCancel", log);
	}

	// The billing stand-in ends a purchase cancelled: no popup, currencies unchanged; an approved one grants the pack.
	[Fact]
	public void InAppPackIsGrantedOnlyWhenPaid()
	{
		string data = Data(500);
		string log = Store("tap Filters/Panel/Bank/Button\nwait 4.5\ntap Card0/BtnBuyIAP\nwait 0.2\nlook\n", data);
		Assert.Contains("BuyProcessCompleted {Item=CurrencyPackSoft, Result=FailedIAPCancelled", log);
		Assert.DoesNotContain("flowPopup", Screens(log)[1]);
		Assert.Contains("\"500\" StoreController/SoftCurrency", Screens(log)[1]);
		// Once approved, the Bank's first pack adds 5000 coins, taking 500 to 5500 on screen and
		// in the save.
		IABAndroidManager.ApproveNextPurchase();
		log = PlayerRun.Do("tap Card0/BtnBuyIAP\nwait 0.2\nlook\n");
		Assert.Contains("\"Thank you for your purchase!\" flowPopup(Clone)/Text", log);
		Assert.Contains("\"5500\" StoreController/SoftCurrency", log);
		Assert.Equal(5500, Saved(data, "CurrentSoftCurrency"));
	}

	// Compare shows the equipped and the store card, whose stat has risen; a subscription (never listed) shows its
	// card alone, without the in-app button once subscribed.
	[Fact]
	public void CompareAndSubscriptionDetailShowTheirCards()
	{
		string[] screens = Screens(Store("tap Card1/BtnCompare\nwait 0.2\nlook\ntap Close\nwait 0.2\nlook\n", Data(500)));
		Assert.Contains("\"Gladius\" storeCompareWindow(Clone)/Equipped/storeCard(Clone)/Name", screens[1]);
		Assert.Contains("[300] storeCompareWindow(Clone)/Store/storeCard(Clone)/BtnBuy", screens[1]);
		Assert.DoesNotContain("storeCompareWindow", screens[2]);
		// The _statUp marker on card 1 is visible, showing Drusus raises a stat over the equipped
		// Gladius.
		Assert.True(GameObject.Find("List/Card1/_statUp").renderer.enabled);
		StoreData subscription = GameManager.Instance.StoreDatabase["SubscriptionGold_store"];
		ItemCardController card = GameObject.Find("List/Card0").GetComponent<ItemCardController>();
		// The detail popup is opened through the card's event because the subscription is never
		// listed; after Subscribe the same popup comes without its in-app button.
		card.EventDetailPopup(null, subscription);
		Assert.Contains("[Buy] storeDetailWindow(Clone)/Store/storeCard(Clone)/BtnBuyIAP", PlayerRun.Do("wait 0.2\nlook\ntap Close\nwait 0.2\n"));
		Profile.Subscribe("monthly.gold");
		card.EventDetailPopup(null, subscription);
		string log = PlayerRun.Do("wait 0.2\nlook\n");
		Assert.Contains("\"Gold Membership\" storeDetailWindow(Clone)/Store/storeCard(Clone)/Name", log);
		Assert.DoesNotContain("BtnBuyIAP", log);
	}

	[Fact]
	public void EquippingAnOwnedWeaponChangesTheSlot()
	{
		// With one Drusus owned, its owned button equips it: card 1 reads Equipped and Gladius on
		// card 0 goes back to Equip.
		string[] screens = Screens(Store("tap Card1/BtnOwned\nwait 0.2\nlook\n", Data(500, p => Own(p, "WeaponDrusus", 1))));
		Assert.Contains("[Equipped] " + L + "Card1/BtnEquipped", screens[1]);
		Assert.Contains("[Equip] " + L + "Card0/BtnOwned", screens[1]);
		Assert.Equal("WeaponDrusus", Profile.PlayerEquipment.Weapon.Id);
	}

	[Fact]
	public void RespecTomeReturnsSpentPointsAndOpensTheStats()
	{
		// Three points in StatAttack are what the tome gives back: the stats screen and the saved
		// buffer show 3, and the tome's price takes soft currency from 500 to 250.
		string data = Data(500, p => p["StatAttack"] = 3);
		string[] screens = Screens(Store("tap Filters/Panel/Stats/Button\nwait 4.5\ntap Card0/BtnBuy\nwait 0.2\nlook\ntap Reset\nwait 1\nlook\n", data));
		Assert.Contains("\"Reset Stats\" flowPopup(Clone)/Title", screens[1]);
		Assert.Contains("\"3\" StatsController/Points", screens[2]);
		Assert.Equal(3, Saved(data, "StatPointBuffer"));
		Assert.Equal(250, Saved(data, "CurrentSoftCurrency"));
	}

	[Fact]
	public void OfferTagScrollsToItsItemAndTheOfferWallOpens()
	{
		string log = Store("tap Filters/BtnFilter\ntap Special Offer\nwait 4.5\nlook\ntap Free Gems\n", Data(500));
		// The special offer tag lands on Drusus as the first card; Free Gems then opens the offer
		// wall, logged as showOffers.
		Assert.Contains("\"Drusus Sword\" " + L + "Card0/Name", Screens(log)[1]);
		Assert.Contains("TapjoyAndroid.showOffers", log);
	}

	// Back closes the filter panel, then the compare window, then goes to the enemy selection.
	[Fact]
	public void BackKeyClosesPanelsThenLeaves()
	{
		// Each Escape undoes one layer: screens[1] follows the panel closing, screens[2] the
		// compare window closing with the list still shown, and the third Escape leaves to enemy
		// selection.
		string[] screens = Screens(Store("key Escape\nlook\ntap Card1/BtnCompare\nwait 0.2\nkey Escape\nlook\nkey Escape\nwait 2\n", Data(500)));
		Assert.DoesNotContain("Filters/Panel/", screens[1]);
		Assert.DoesNotContain("storeCompareWindow", screens[2]);
		Assert.Contains(L + "Card0/Name", screens[2]);
		Assert.Equal(GameManager.State.ENEMY_SELECT, GameManager.Instance.CurrentState);
	}

	// The level requirement; the smallest suggested in-app pack of the missing currency that covers the shortfall,
	// else a popup with what is missing, reporting the failed item.
	[Fact]
	public void BuyHelperChecksTheLevelThenSuggestsTheSmallestFittingPack()
	{
		// With no commands Store only enters the store, so its controller's BuyHelper can be
		// called on a level-2 entry.
		Store("", Data(500));
		StoreData sword = Entry(new ItemWeapon(), 10, 0);
		sword._requirement._minimumLevel = 2;
		GameObject.Find("StoreController").GetComponent<StoreController>().BuyHelperWrapper.BuyItem(sword);
		Assert.Equal("Your level is too low for this item.", PopupText);

		List<StoreData> packs = new List<StoreData> { Pack(2000, 0), Pack(800, 0), Pack(600, 0), Pack(750, 0, null), Pack(0, 40) };
		// From here the helper works on five packs of the test's own: soft packs of 2000, 800, 600
		// and a 750 one with no in-app id, and a 40-gem pack.
		BuyHelperFactory.Instance.Init(Profile, packs);
		BuyHelper helper = BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.Store);
		List<StoreData> reported = new List<StoreData>();
		helper.EventBuyProcessCompleted += (item, result) => reported.Add(item);
		// Worked case: 1200 against 500 is 700 short; 600 falls short and 750 has no in-app id, so
		// 800 is the smallest fitting pack and packs[1] is reported. 50 gems against 20 is 30
		// short, covered by the 40-gem pack. 5000 is 4500 short, beyond every pack, so the popup
		// only states the shortfall and the shield itself is reported.
		helper.BuyItem(Entry(new ItemWeapon(), 1200, 0));
		Assert.StartsWith("You need 700 more coins.", PopupText);
		// Each popup is closed before the next buy so PopupText reads the new one.
		PopupManager.Instance.TryCloseCurrent();
		helper.BuyItem(Entry(new ItemWeapon(), 0, 50));
		Assert.StartsWith("You need 30 more gems.", PopupText);
		PopupManager.Instance.TryCloseCurrent();
		StoreData shield = Entry(new ItemShield(), 5000, 0);
		helper.BuyItem(shield);
		Assert.Equal("You need 4500 more coins.", PopupText);
		Assert.Equal(new[] { packs[1], packs[4], shield }, reported);
	}

	// A "no" to the buying confirmation buys nothing (the options tests turn it off). Potions show at most x99.
	[Fact]
	public void NoToTheBuyingConfirmationBuysNothing()
	{
		string log = Store("tap Filters/Panel/Consumable/Button\nwait 4.5\ntap Card0/BtnBuy\nwait 0.2\nlook\ntap No\nwait 0.2\n",
			Data(500, p => Own(p, "HealthPotion", 150)));
		Assert.Contains("\"Buy Health Potion?\" flowPopup(Clone)/Text", log);
		Assert.Contains("\"x99\" " + L + "Card0/Amount", log);
		Assert.Contains("Result=FailedCancel", log);
		Assert.Equal(150, Profile.PlayerInventory.GetItemAmount(GameManager.Instance.ItemDatabase["HealthPotion"]));
		Assert.Equal(500, Profile.CurrentSoftCurrency);
	}
}
