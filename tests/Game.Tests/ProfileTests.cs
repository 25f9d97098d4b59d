/*
 * Each test starts the player on a save past the tutorial, lets it run one second so GameManager
 * holds a profile, then calls PlayerProfile directly and checks levels, currencies, stats,
 * inventory and equipment against numbers from the game's data. Every run resets statics and
 * starts from a fresh PLAYER_DATA folder, so each test sees the same starting profile: level 1,
 * 500 soft and 20 hard currency.
 */
using UnityEngine;
using Xunit;

// PlayerProfile's rules, on the game's own profile as the initial save made it (level table, stats table and items from data/assets).
public class ProfileTests
{
	/// <summary>
	/// Returns the live profile, so calls made on it after the run change the game's own state; the
	/// single one-second wait gives the start time to load the written save before the profile is
	/// read.
	/// </summary>
	private static PlayerProfile StartNewPlayer()
	{
		string data = PlayerRun.NewPlayerData();
		SaveTests.WritePastTutorialSave(data);
		PlayerRun.Run("wait 1\n", data);
		return GameManager.Instance.PlayerProfile;
	}

	[Fact]
	public void XpAcrossALevelBoundaryGivesTheLevelsRewardAndStatPoints()
	{
		PlayerProfile profile = StartNewPlayer();
		// Hp is lowered first so the later check can show that gaining a level refills it to
		// BaseHp.
		profile.PlayerConfig.Stats.Hp = 100;
		profile.AddXP(60);
		Assert.Equal(1, profile.CurrentLevel);
		Assert.Equal(60, profile.CurrentXp);

		// Level 1 needs 100 XP, level 2 then 200: 60 + 290 = 350 reaches level 3 with 50 over.
		profile.AddXP(290);
		Assert.Equal(3, profile.CurrentLevel);
		Assert.Equal(50, profile.CurrentXp);
		// Two levels were gained, so hard currency rises from 20 by 2 per level and the stat point
		// buffer by 3 per level.
		Assert.Equal(20 + 2 * 2, profile.CurrentHardCurrency);
		Assert.Equal(2 * 3, profile.StatPointsBuffer);
		Assert.Equal(profile.PlayerConfig.Stats.BaseHp, profile.PlayerConfig.Stats.Hp);

		// Level 3 needs 350: reaching level 4 exactly leaves no XP over.
		profile.AddXP(300);
		Assert.Equal(4, profile.CurrentLevel);
		Assert.Equal(0, profile.CurrentXp);
	}

	[Fact]
	public void StatPointsAreSpentWithinTheCapsAndARespecGivesThemBack()
	{
		PlayerProfile profile = StartNewPlayer();
		PlayerConfig.PlayerStats stats = profile.PlayerConfig.Stats;
		Assert.Equal((16 + 2 + 1) * 50, stats.BaseHp);
		Assert.Equal(10 + 4, stats.AttackPower);

		// Each call returns whether the points were applied; 3 attack points take AttackPower from
		// 14 to 17, and 2 HP points add 2 * 50 to BaseHp.
		Assert.True(profile.AddPointsAttack(3));
		Assert.True(profile.AddPointsHP(2));
		Assert.Equal(17, stats.AttackPower);
		Assert.Equal((16 + 2 + 1 + 2) * 50, stats.BaseHp);
		// Stamina stops at 250 after the proportion of 2: base 50 leaves room for 75 points.
		Assert.False(profile.AddPointsStamina(76));
		Assert.True(profile.AddPointsStamina(75));

		// Respec hands back all 80 points spent above (3 + 2 + 75) and returns AttackPower to 14
		// and Stamina to 110.
		profile.RespecStatPoints();
		Assert.Equal(3 + 2 + 75, profile.StatPointsBuffer);
		Assert.Equal(14, stats.AttackPower);
		Assert.Equal((50 + 5) * 2, stats.Stamina);
	}

	[Fact]
	public void CurrencyChangesThatWouldGoNegativeAreRejectedWhileCostsClampAtZero()
	{
		PlayerProfile profile = StartNewPlayer();
		// A change that would take soft currency below zero is ignored entirely: 500 - 600 leaves
		// 500, while 500 - 200 is applied to give 300.
		profile.AddSoftCurrency(-600);
		Assert.Equal(500, profile.CurrentSoftCurrency);
		profile.AddSoftCurrency(-200);
		profile.AddHardCurrency(5);
		Assert.Equal(300, profile.CurrentSoftCurrency);
		Assert.Equal(25, profile.CurrentHardCurrency);

		StoreData bronzeArmor = GameManager.Instance.StoreDatabase["ArmorBronze_store"];
		// ApplyCost clamps instead of rejecting: after two buys hard currency stops at 0, not
		// below, and the sell cost given back then raises it to 10.
		profile.ApplyCost(bronzeArmor.BuyCost);
		profile.ApplyCost(bronzeArmor.BuyCost);
		Assert.Equal(0, profile.CurrentHardCurrency);
		profile.RevertCost(bronzeArmor.SellCost);
		Assert.Equal(10, profile.CurrentHardCurrency);
	}

	[Fact]
	public void PotionsCountInTheInventoryAndTheCombatConfigOtherItemsOnePerAdd()
	{
		PlayerProfile profile = StartNewPlayer();
		StoreDatabase store = GameManager.Instance.StoreDatabase;
		// One health and one stamina potion entry take the health potions to 4 in both the
		// inventory and the combat config, and stamina potions to 2.
		profile.AddItem(store["HealthPotion_store"]);
		profile.AddItem(store["StaminaPotion_store"]);
		Assert.Equal(4, profile.PlayerInventory.GetHealthPotionAmount());
		Assert.Equal(4, profile.PlayerConfig.ItemHealthPotion.Amount);
		Assert.Equal(2, profile.PlayerConfig.ItemStaminaPotion.Amount);

		profile.PlayerInventory.ConsumeItemHealthPotion();
		Assert.Equal(3, profile.PlayerInventory.GetHealthPotionAmount());

		StoreData drusus = store["WeaponDrusus_store"];
		profile.AddItem(drusus);
		profile.AddItem(drusus);
		Assert.Equal(2, profile.PlayerInventory.GetItemAmount(drusus.ItemData));
		// Removing with the flag set credits the item back: one Drusus is left and soft currency
		// rises from 500 to 650.
		profile.RemoveItem(drusus, true);
		Assert.Equal(1, profile.PlayerInventory.GetItemAmount(drusus.ItemData));
		Assert.Equal(500 + 150, profile.CurrentSoftCurrency);
	}

	[Fact]
	public void EquippingAnItemTakesItsSlotAndItsStatsKeepingTheHpRatio()
	{
		PlayerProfile profile = StartNewPlayer();
		PlayerConfig.PlayerStats stats = profile.PlayerConfig.Stats;
		// HP is set to half of BaseHp so the checks after equipping show the ratio kept, with Hp
		// still half of the new, larger BaseHp.
		stats.Hp = stats.BaseHp / 2;
		ItemDatabase items = GameManager.Instance.ItemDatabase;

		profile.EquipItem((ItemEquippable)items["ArmorBronze"]);
		profile.EquipItem((ItemEquippable)items["WeaponDrusus"]);
		Assert.Equal("ArmorBronze", profile.GetItemEquipped(ItemEquippable.EquipType.Armor).Id);
		Assert.True(profile.IsEquipped(items["WeaponDrusus"]));
		Assert.False(profile.IsEquipped(items["WeaponGladius"]));
		Assert.Equal((16 + 4 + 1) * 50, stats.BaseHp);
		Assert.Equal(stats.BaseHp / 2, stats.Hp);
		Assert.Equal(10 + 8, stats.AttackPower);
		Assert.Equal(0.05f + 0.05f, stats.CriticalAttackChanceFactor, 4);
		Assert.Equal(4 * 1 + 8 * 2 + 1 * 2 + 5 * 3 + (16 + 10 + 50), profile.GetScore());
	}
}
