using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The store, entered from the league menu of a save past the tutorial: hard 20, Gladius and the leather armour,
// leather helmet and wooden shield equipped; the soft currency and the profile changed per test.
public class StoreTests
{
	private static string Data(int soft, Action<SaveObject> change = null)
	{
		string data = PlayerRun.NewPlayerData();
		SaveTests.WritePastTutorialSave(data);
		SaveDocument doc = SaveDocument.Load(SaveTests.SavePath(data));
		SaveObject profile = (SaveObject)doc.Root["PlayerProfile"];
		profile["CurrentSoftCurrency"] = soft;
		if (change != null)
			change(profile);
		Assert.True(doc.Save(SaveTests.SavePath(data)));
		return data;
	}

	// Sets the owned amount of an item in the save's inventory.
	private static void Own(SaveObject profile, string itemId, int amount)
	{
		SaveObject inventory = (SaveObject)profile["Inventory"];
		SaveArray items = new SaveArray();
		foreach (SaveArray item in (SaveArray)inventory["Items"])
			if ((string)item[0] != itemId)
				items.Add(item);
		SaveArray entry = new SaveArray();
		entry.Add(itemId);
		entry.Add(amount);
		items.Add(entry);
		inventory["Items"] = items;
	}

	// Drusus owned and equipped.
	private static void WithDrusus(SaveObject profile)
	{
		Own(profile, "WeaponDrusus", 1);
		SaveArray equipment = new SaveArray();
		foreach (string id in new[] { "ArmorLeather", "HelmetLeather", "ShieldWood", "WeaponDrusus" })
			equipment.Add(id);
		profile["PlayerEquipment"] = equipment;
	}

	// Enters the store from the league menu, runs the commands and returns the log from the store on.
	private static string Store(string commands, string data)
	{
		string log = SaveTests.Run("wait 2\ntap Store\nwait 1\n" + commands, data);
		return log.Substring(log.IndexOf("> tap Store", StringComparison.Ordinal));
	}

	// Runs more commands in the world the last run left, returning their log.
	private static string More(string commands)
	{
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try
		{
			foreach (string line in commands.Split('\n'))
				EnginePlayer.Do(line);
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}

	// The screens printed by `look`, each up to the next command.
	private static string[] Screens(string log)
	{
		string[] screens = log.Split("screen:");
		for (int i = 0; i < screens.Length; i++)
		{
			int end = screens[i].IndexOf("\n> ", StringComparison.Ordinal);
			if (end >= 0)
				screens[i] = screens[i].Substring(0, end);
		}
		return screens;
	}

	private static PlayerProfile Profile
	{
		get { return GameManager.Instance.PlayerProfile; }
	}

	private static SaveObject Saved(string data)
	{
		return (SaveObject)SaveDocument.Load(SaveTests.SavePath(data)).Root["PlayerProfile"];
	}

	private static int Owned(string itemId)
	{
		return Profile.PlayerInventory.GetItemAmount(GameManager.Instance.ItemDatabase[itemId]);
	}

	private static StoreController Controller
	{
		get { return GameObject.Find("StoreController").GetComponent<StoreController>(); }
	}

	private static string PopupText
	{
		get
		{
			UnityEngine.Object[] popups = UnityEngine.Object.FindObjectsOfType(typeof(PopupControl));
			return ((PopupControl)popups[popups.Length - 1])._text.Text;
		}
	}

	private static StoreData Entry(ItemData item, int soft, int hard, string iap, bool suggested)
	{
		item._id = item.GetType().Name + soft + hard;
		item._name = item._id;
		StoreData entry = new StoreData();
		entry._id = "test";
		entry._sugestedItem = suggested;
		entry._buyCost = new Cost { SoftCurrency = soft, HardCurrency = hard };
		entry._iapCost = new IAPCost { _iapIdAndroid = iap };
		entry._requirement = new Requirement { _requiredTags = new string[0], _excludedTags = new string[0] };
		entry.ItemData = item;
		return entry;
	}

	private static StoreData Pack(int soft, int hard, string iap = "test.pack", bool suggested = true)
	{
		ItemCurrency pack = new ItemCurrency();
		pack._softCurrency = soft;
		pack._hardCurrency = hard;
		return Entry(pack, 0, 0, iap, suggested);
	}

	[Fact]
	public void StoreListsTheFirstCategoryWithPricesAndASwipeTurnsThePage()
	{
		string[] screens = Screens(Store("look\ntap Filters/BtnFilter\nswipe left\nwait 1\nlook\n", Data(500)));
		Assert.Contains("\"500\" StoreController/SoftCurrency", screens[1]);
		Assert.Contains("\"20\" StoreController/HardCurrency", screens[1]);
		Assert.Contains("[Weapons] StoreController/Filters/BtnFilter", screens[1]);
		Assert.Contains("[Potions] StoreController/Filters/Panel/Consumable/Button", screens[1]);
		Assert.Contains("\"Gladius\" StoreController/List/Card0/Name", screens[1]);
		Assert.Contains("[Equipped] StoreController/List/Card0/BtnEquipped", screens[1]);
		Assert.Contains("\"Drusus Sword\" StoreController/List/Card1/Name", screens[1]);
		Assert.Contains("\"8\" StoreController/List/Card1/StatValue", screens[1]);
		Assert.Contains("[300] StoreController/List/Card1/BtnBuy", screens[1]);
		Assert.Contains("\"Leather Armour\" StoreController/List/Card2/Name", screens[1]);
		Assert.Contains("\"Bronze Armour\" StoreController/List/Card0/Name", screens[2]);
		Assert.Contains("[Armour] StoreController/Filters/BtnFilter", screens[2]);
		Assert.DoesNotContain("Filters/Panel/", screens[2]);
	}

	// A filter goes to its category's first item, or to the equipped one in a category aligned by it.
	[Fact]
	public void CategoryFilterScrollsToTheCategoryOrItsEquippedItem()
	{
		string log = Store("tap Filters/Panel/Shield/Button\nwait 4.5\nlook\ntap Filters/BtnFilter\ntap Filters/Panel/Weapon/Button\nwait 4.5\nlook\n",
			Data(500, WithDrusus));
		string[] screens = Screens(log);
		Assert.Contains("\"Wooden Shield\" StoreController/List/Card0/Name", screens[1]);
		Assert.Contains("[Shields] StoreController/Filters/BtnFilter", screens[1]);
		Assert.DoesNotContain("Filters/Panel/", screens[1]);
		Assert.Contains("\"Drusus Sword\" StoreController/List/Card0/Name", screens[2]);
		Assert.Contains("[Equipped] StoreController/List/Card0/BtnEquipped", screens[2]);
		Assert.Contains("Flurry event: StoreCategory {Category=FLOW_CATEGORY_SHIELD}", log);
	}

	[Fact]
	public void BuyingAnAffordableWeaponPaysEquipsAndSaves()
	{
		string data = Data(500);
		string[] screens = Screens(Store("tap Card1/BtnBuy\nwait 0.2\nlook\ntap Yes\nwait 0.2\nlook\n", data));
		Assert.Contains("\"Buy Drusus Sword?\" flowPopup(Clone)/Text", screens[1]);
		Assert.Contains("\"200\" StoreController/SoftCurrency", screens[2]);
		Assert.Contains("\"Equipped!\" StoreController/List/Card1/Feedback", screens[2]);
		Assert.Contains("[Equipped] StoreController/List/Card1/BtnEquipped", screens[2]);
		Assert.Contains("[Equip] StoreController/List/Card0/BtnOwned", screens[2]);
		Assert.Equal(1, Owned("WeaponDrusus"));
		Assert.Equal("WeaponDrusus", Profile.PlayerEquipment.Weapon.Id);
		SaveObject saved = Saved(data);
		Assert.Equal(200, (int)saved["CurrentSoftCurrency"]);
		Assert.Equal("WeaponDrusus", (string)((SaveArray)saved["PlayerEquipment"])[3]);
	}

	[Fact]
	public void TooFewCoinsSuggestTheCoinPack()
	{
		string log = Store("tap Card1/BtnBuy\nwait 0.2\nlook\ntap No\nwait 0.2\nlook\n", Data(100));
		string[] screens = Screens(log);
		Assert.Contains("\"You need 200 more coins. Buy the Bag of Coins?\" flowPopup(Clone)/Text", screens[1]);
		Assert.Contains("BuyProcessCompleted {Item=CurrencyPackSoft, Result=FailedSugestedItemCancel", log);
		Assert.DoesNotContain("flowPopup", screens[2]);
		Assert.Contains("\"100\" StoreController/SoftCurrency", screens[2]);
		Assert.Equal(0, Owned("WeaponDrusus"));
	}

	[Fact]
	public void UnpaidInAppPackLeavesTheCurrenciesAlone()
	{
		string log = Store("tap Filters/Panel/Bank/Button\nwait 4.5\nlook\ntap Card0/BtnBuyIAP\nwait 0.2\nlook\n", Data(500));
		string[] screens = Screens(log);
		Assert.Contains("\"Bag of Coins\" StoreController/List/Card0/Name", screens[1]);
		Assert.Contains("[Buy] StoreController/List/Card0/BtnBuyIAP", screens[1]);
		Assert.Contains("IABAndroid.purchaseProduct: flow.pack.soft", log);
		Assert.Contains("BuyProcessCompleted {Item=CurrencyPackSoft, Result=FailedIAPCancelled", log);
		Assert.DoesNotContain("flowPopup", screens[2]);
		Assert.Contains("\"500\" StoreController/SoftCurrency", screens[2]);
		Assert.Contains("\"20\" StoreController/HardCurrency", screens[2]);
	}

	[Fact]
	public void PaidInAppPackGrantsItsCoinsAndSaves()
	{
		string data = Data(500);
		Store("tap Filters/Panel/Bank/Button\nwait 4.5\n", data);
		IABAndroidManager.ApproveNextPurchase();
		string[] screens = Screens(More("tap Card0/BtnBuyIAP\nwait 0.2\nlook\n"));
		Assert.Contains("\"Thank you for your purchase!\" flowPopup(Clone)/Text", screens[1]);
		Assert.Contains("\"5500\" StoreController/SoftCurrency", screens[1]);
		Assert.Equal(5500, (int)Saved(data)["CurrentSoftCurrency"]);
	}

	[Fact]
	public void CompareShowsTheEquippedAndTheStoreCard()
	{
		string log = Store("tap Card1/BtnCompare\nwait 0.2\nlook\ntap Close\nwait 0.2\nlook\n", Data(500));
		string[] screens = Screens(log);
		Assert.Contains("StoreItemCompare {Equipped=WeaponGladius, Item=WeaponDrusus}", log);
		Assert.Contains("\"Gladius\" storeCompareWindow(Clone)/Equipped/storeCard(Clone)/Name", screens[1]);
		Assert.Contains("\"Drusus Sword\" storeCompareWindow(Clone)/Store/storeCard(Clone)/Name", screens[1]);
		Assert.Contains("[300] storeCompareWindow(Clone)/Store/storeCard(Clone)/BtnBuy", screens[1]);
		Assert.DoesNotContain("storeCard(Clone)/BtnCompare", screens[1]);
		Assert.DoesNotContain("storeCompareWindow", screens[2]);
	}

	// The subscription detail (subscriptions are not listed; a card raises it) shows the one card, whose in-app
	// button goes once subscribed.
	[Fact]
	public void SubscriptionDetailShowsItsCardUntilSubscribed()
	{
		Store("", Data(500));
		StoreData subscription = GameManager.Instance.StoreDatabase["SubscriptionGold_store"];
		ItemCardController card = GameObject.Find("StoreController/List/Card0").GetComponent<ItemCardController>();
		card.EventDetailPopup(null, subscription);
		string[] screens = Screens(More("wait 0.2\nlook\ntap Close\nwait 0.2\n"));
		Assert.Contains("\"Gold Membership\" storeDetailWindow(Clone)/Store/storeCard(Clone)/Name", screens[1]);
		Assert.Contains("[Buy] storeDetailWindow(Clone)/Store/storeCard(Clone)/BtnBuyIAP", screens[1]);
		Profile.Subscribe("monthly.gold");
		card.EventDetailPopup(null, subscription);
		screens = Screens(More("wait 0.2\nlook\n"));
		Assert.Contains("\"Gold Membership\" storeDetailWindow(Clone)/Store/storeCard(Clone)/Name", screens[1]);
		Assert.DoesNotContain("BtnBuyIAP", screens[1]);
	}

	[Fact]
	public void EquippingAnOwnedWeaponChangesTheSlot()
	{
		string[] screens = Screens(Store("look\ntap Card1/BtnOwned\nwait 0.2\nlook\n", Data(500, p => Own(p, "WeaponDrusus", 1))));
		Assert.Contains("[Equip] StoreController/List/Card1/BtnOwned", screens[1]);
		Assert.Contains("[Equipped] StoreController/List/Card1/BtnEquipped", screens[2]);
		Assert.Contains("[Equip] StoreController/List/Card0/BtnOwned", screens[2]);
		Assert.Equal("WeaponDrusus", Profile.PlayerEquipment.Weapon.Id);
	}

	[Fact]
	public void RespecTomeReturnsSpentPointsAndOpensTheStats()
	{
		string data = Data(500, p => p["StatAttack"] = 3);
		string[] screens = Screens(Store("tap Filters/Panel/Stats/Button\nwait 4.5\ntap Card0/BtnBuy\nwait 0.2\nlook\ntap Reset\nwait 1\nlook\n", data));
		Assert.Contains("\"Return all spent stat points so you can spend them again?\" flowPopup(Clone)/Text", screens[1]);
		Assert.Contains("\"3\" StatsController/Points", screens[2]);
		Assert.Equal(GameManager.State.PLAYER_STATUS, GameManager.Instance.CurrentState);
		SaveObject saved = Saved(data);
		Assert.Equal(3, (int)saved["StatPointBuffer"]);
		Assert.Equal(0, (int)saved["StatAttack"]);
		Assert.Equal(250, (int)saved["CurrentSoftCurrency"]);
	}

	[Fact]
	public void OfferTagScrollsToItsItemAndTheOfferWallOpens()
	{
		string log = Store("tap Filters/BtnFilter\ntap Special Offer\nwait 4.5\nlook\ntap Free Gems\n", Data(500));
		Assert.Contains("\"Drusus Sword\" StoreController/List/Card0/Name", Screens(log)[1]);
		Assert.Contains("TapjoyAndroid.showOffers", log);
	}

	// Back closes the filter panel, then the compare window, then leaves: to the enemy selection, or to the league
	// menu once the tournament has ended.
	[Fact]
	public void BackKeyClosesPanelsThenLeaves()
	{
		string[] screens = Screens(Store("key Escape\nlook\ntap Card1/BtnCompare\nwait 0.2\nkey Escape\nlook\nkey Escape\nwait 2\n", Data(500)));
		Assert.DoesNotContain("Filters/Panel/", screens[1]);
		Assert.Contains("StoreController/List/Card0/Name", screens[1]);
		Assert.DoesNotContain("storeCompareWindow", screens[2]);
		Assert.Contains("StoreController/List/Card0/Name", screens[2]);
		Assert.Equal(GameManager.State.ENEMY_SELECT, GameManager.Instance.CurrentState);

		string data = PlayerRun.NewPlayerData();
		SaveTests.WritePastTutorialSave(data);
		SaveDocument doc = SaveDocument.Load(SaveTests.SavePath(data));
		((SaveObject)doc.Root["Tournament"])["TournamentEnd"] = true;
		Assert.True(doc.Save(SaveTests.SavePath(data)));
		Store("key Escape\nkey Escape\nwait 2\n", data);
		Assert.Equal(GameManager.State.LEAGUE_SELECT, GameManager.Instance.CurrentState);
	}

	// The card: the arrow against the same-slot equipped item, the potion count capped at 99.
	[Fact]
	public void CardShowsTheArrowAgainstTheEquippedItemAndCapsPotions()
	{
		Store("", Data(500, p =>
		{
			WithDrusus(p);
			Own(p, "HealthPotion", 150);
		}));
		Transform gladius = GameObject.Find("StoreController/List/Card0").transform;
		Assert.Equal("FLOW_ITEM_WEAPONGLADIUS", gladius.Find("Name").GetComponent<SpriteText>().Text);
		Assert.True(gladius.Find("_statDown").renderer.enabled);
		Assert.False(gladius.Find("_statUp").renderer.enabled);
		Assert.Equal(Color.red, gladius.Find("StatValue").GetComponent<SpriteText>().Color);
		Assert.Contains("\"x99\" StoreController/List/Card0/Amount", More("tap Filters/Panel/Consumable/Button\nwait 4.5\nlook\n"));
	}

	// Requirements and cost checks, and the store's answer to a level too low.
	[Fact]
	public void RequirementsAndCostsBlockTheBuy()
	{
		Store("", Data(500));
		BuyHelper helper = Controller.BuyHelperWrapper;
		Requirement requirement = new Requirement { _minimumLevel = 2, _requiredTags = new[] { "vip" }, _excludedTags = new[] { "banned" } };
		Assert.Equal(Requirement.CheckResult.FailedMinimumLevel | Requirement.CheckResult.FailedRequiredTags, helper.CheckRequirements(requirement));
		Profile.AddTag("vip");
		Profile.AddTag("banned");
		Assert.Equal(Requirement.CheckResult.FailedMinimumLevel | Requirement.CheckResult.FailedExcludedTags, helper.CheckRequirements(requirement));
		Assert.Equal(Cost.CheckResult.FailedSoftCurrency | Cost.CheckResult.FailedHardCurrency, helper.CheckCost(new Cost { SoftCurrency = 501, HardCurrency = 21 }));
		Assert.Equal(Cost.CheckResult.Success, helper.CheckCost(new Cost { SoftCurrency = 500, HardCurrency = 20 }));

		StoreData sword = Entry(new ItemWeapon(), 10, 0, null, false);
		sword._requirement._minimumLevel = 2;
		helper.BuyItem(sword);
		Assert.Equal("Your level is too low for this item.", PopupText);
		Assert.Equal(500, Profile.CurrentSoftCurrency);
	}

	// The suggestion takes the smallest suggested in-app pack of the missing currency that covers the shortfall;
	// with none, a popup says how much is missing and the failed item is reported.
	[Fact]
	public void SuggestionTakesTheSmallestFittingPackElseSaysWhatIsMissing()
	{
		Store("", Data(500));
		List<StoreData> packs = new List<StoreData> { Pack(2000, 0), Pack(800, 0), Pack(600, 0), Pack(750, 0, null), Pack(700, 0, "test.pack", false), Pack(0, 40) };
		BuyHelperFactory.Instance.Init(Profile, packs);
		BuyHelper helper = BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.Store);
		List<KeyValuePair<StoreData, BuyHelper.BuyResult>> results = new List<KeyValuePair<StoreData, BuyHelper.BuyResult>>();
		helper.EventBuyProcessCompleted += (item, result) => results.Add(new KeyValuePair<StoreData, BuyHelper.BuyResult>(item, result));

		helper.BuyItem(Entry(new ItemWeapon(), 1200, 0, null, false));
		Assert.StartsWith("You need 700 more coins.", PopupText);
		PopupManager.Instance.TryCloseCurrent();
		Assert.Same(packs[1], results[0].Key);
		Assert.Equal(BuyHelper.BuyResult.FailedSugestedItemCancel, results[0].Value);

		helper.BuyItem(Entry(new ItemWeapon(), 0, 50, null, false));
		Assert.StartsWith("You need 30 more gems.", PopupText);
		PopupManager.Instance.TryCloseCurrent();
		Assert.Same(packs[5], results[1].Key);

		StoreData shield = Entry(new ItemShield(), 5000, 0, null, false);
		helper.BuyItem(shield);
		Assert.Equal("You need 4500 more coins.", PopupText);
		Assert.Same(shield, results[2].Key);
		Assert.Equal(BuyHelper.BuyResult.FailedCostSoftCurrency, results[2].Value);
		Assert.Equal(500, Profile.CurrentSoftCurrency);
	}

	// With the buying confirmation off an affordable item is bought at once; a "no" to the confirmation buys nothing.
	[Fact]
	public void BuyingConfirmationSettingDecidesThePopup()
	{
		string log = Store("tap Filters/Panel/Consumable/Button\nwait 4.5\ntap Card0/BtnBuy\nwait 0.2\nlook\ntap No\nwait 0.2\n", Data(500));
		Assert.Contains("\"Buy Health Potion?\" flowPopup(Clone)/Text", log);
		Assert.Contains("Result=FailedCancel", log);
		Assert.Equal(3, Owned("HealthPotion"));
		SettingsManager.Instance.BuyingConfirmation = false;
		log = More("tap Card0/BtnBuy\nwait 0.2\nlook\n");
		SettingsManager.Instance.BuyingConfirmation = true;
		Assert.DoesNotContain("flowPopup", log);
		Assert.Contains("\"Added!\" StoreController/List/Card0/Feedback", log);
		Assert.Contains("\"x4\" StoreController/List/Card0/Amount", log);
		Assert.Equal(450, Profile.CurrentSoftCurrency);
	}
}
