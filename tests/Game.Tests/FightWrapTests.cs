using System;
using System.Text;
using UnityEngine;
using Xunit;

// Around the fight, through the player from a save in the second tournament's second fight (enemy02, 110 XP and
// 100 coins; level 1, 0 XP, 500 coins): the opening cinematic and its skip, the pause menu, the victory, tournament,
// level-up and defeat windows, the reward boost and the achievements.
public class FightWrapTests
{
	private const string Fight = "wait 6\ntap Fight\n";
	private const string Skipped = Fight + "wait 1.5\ntap Skip\nwait 0.5\n";

	// 50 swipes win; the victory window is counted up 12 s later.
	private static readonly string Win = Fight + "wait 6\n" + new StringBuilder().Insert(0, "swipe right\nwait 0.3\n", 50) + "wait 12\nlook\n";

	private static string Run(string commands, Action<SaveObject> change = null)
	{
		string data = PlayerRun.NewPlayerData();
		SaveTests.WriteInTournamentSave(data);
		if (change != null)
			SaveTests.ChangeSave(data, change);
		return PlayerRun.Run(commands, data);
	}

	private static PlayerProfile Player
	{
		get { return GameManager.Instance.PlayerProfile; }
	}

	// An achievement counter as saved.
	private static int Achieved(string counter)
	{
		return (int)((SaveObject)SaveDocument.Load(SaveTests.SavePath(EngineSettings.PlayerData)).Root["Achievements"])[counter];
	}

	[Fact]
	public void OpeningCinematicMovesTheCameraAndSkipStartsTheFightAtOnce()
	{
		Run(Fight + "wait 1.5\n");
		Transform camera = Camera.main.transform, stage = GameObject.Find("CombatPosition").transform;
		EnemyCameraAndLightData cameras = (EnemyCameraAndLightData)Resources.Load("enemyCamera0", typeof(EnemyCameraAndLightData));
		Assert.True((stage.TransformPoint(cameras.StageCameraFrom.Position) - camera.position).magnitude < 0.1f);
		Assert.DoesNotContain("Flurry event: Combat (timed)", PlayerRun.Do("wait 2"));
		Assert.Contains("Flurry event: Combat (timed)", PlayerRun.Do("wait 2"));
		Assert.True((stage.TransformPoint(cameras.StageCameraTo.Position) - camera.position).magnitude < 0.1f);

		string log = Run(Fight + "wait 1.5\nlook\ntap Skip\nlook\n");
		string[] screens = log.Split("screen:");
		Assert.DoesNotContain("Buttons/Block", screens[1]);
		Assert.Contains("[Skip] Buttons/Skip", screens[1]);
		Assert.Contains("Flurry event: Combat (timed)", screens[1]);
		Assert.Contains("[Block] Buttons/Block", screens[2]);
	}

	// Resume, restart, surrender, quit tournament, settings and the mini-store.
	[Fact]
	public void PauseMenuPaths()
	{
		string paused = Skipped + "tap Pause\nwait 0.5\n";
		string log = Run(paused + "look\ntap PauseOverlay/Resume\nwait 0.5\nlook\nwait 6\n");
		string[] screens = log.Split("screen:");
		Assert.Contains("[Restart] PauseOverlay/Restart", screens[1]);
		Assert.DoesNotContain("[Block]", screens[1]);
		Assert.Contains("[Block] Buttons/Block", screens[2]);
		Assert.DoesNotContain("PauseOverlay", screens[2]);
		Assert.Contains("Flurry event: PlayerReduceHitPoints", screens[2]);

		log = Run(paused + "tap PauseOverlay/Restart\nwait 0.5\ntap ButtonOne\nwait 1.5\nlook\n");
		Assert.Contains("Flurry event: CombatEnd {Victory=False, Invictus=False, Quit=False}", log);
		Assert.Contains("[Skip] Buttons/Skip", log.Substring(log.LastIndexOf("screen:")));

		log = Run(paused + "tap PauseOverlay/Surrender\nwait 0.5\ntap ButtonOne\nwait 3\nlook\n");
		Assert.Contains("Flurry event: CombatEnd {Victory=False, Invictus=False, Quit=False}", log);
		Assert.Contains("[Fight] EnemySelectionUI/Fight", log);

		log = Run(paused + "tap PauseOverlay/Quit\nwait 0.5\ntap ButtonOne\nwait 3\nlook\n");
		Assert.Contains("Flurry event: CombatEnd {Victory=False, Invictus=False, Quit=True}", log);
		screens = log.Split("screen:");
		Assert.Contains("LeagueMenu/Title", screens[1]);
		Assert.DoesNotContain("Pause", screens[1]);

		log = Run(paused + "tap PauseOverlay/Settings\nwait 0.5\nlook\ntap OptionsWindow/Window/OK\nwait 0.5\nlook\n");
		screens = log.Split("screen:");
		Assert.Contains("OptionsWindow/Window/OK", screens[1]);
		Assert.DoesNotContain("PauseOverlay/Restart", screens[1]);
		Assert.Contains("[Restart] PauseOverlay/Restart", screens[2]);

		log = Run(paused + "tap PauseOverlay/Cards/Card0/BtnBuy\nwait 0.5\ntap ButtonOne\nwait 0.5\nlook\n");
		Assert.Contains("BuyProcessCompleted {Item=HealthPotion, Result=Success, Screen=MiniStore}", log);
		Assert.Contains("\"4\" HUD/HealthPotionAmount", log);
	}

	// With the bronze helmet (5% XP bonus) the rows are: winner's prize 110 XP 100 coins, equipment 5 XP, crowd
	// 55 XP 50 coins. The profile gets their sums and crosses level 1 (100 XP); the first win is an achievement.
	[Fact]
	public void VictoryWindowCountsTheRewardsIntoTheProfileAndLevelsUp()
	{
		string log = Run(Win, root =>
		{
			((SaveArray)((SaveObject)SaveTests.Profile(root)["Inventory"])["Items"]).Add(SaveTests.List("HelmetBronze", 1));
			SaveTests.Profile(root)["PlayerEquipment"] = SaveTests.List("ArmorLeather", "HelmetBronze", "ShieldWood", "WeaponGladius");
		});
		foreach (string row in new[] { "\"+110\" VictoryWindow(Clone)/WinnerPrizeLabel/iconXP", "\"+100\" VictoryWindow(Clone)/WinnerPrizeLabel/iconCoin",
			"\"+5\" VictoryWindow(Clone)/EquipmentBonusLabel/iconXP", "\"+0\" VictoryWindow(Clone)/EquipmentBonusLabel/iconCoin",
			"\"+55\" VictoryWindow(Clone)/CrowdHappinessLabel/iconXP", "\"+50\" VictoryWindow(Clone)/CrowdHappinessLabel/iconCoin",
			"\"650\" VictoryWindow(Clone)/iconXP/coinLabel", "\"35%\" VictoryWindow(Clone)/XpBar", "\"First blood: win a fight\" flowPopup(Clone)/Text" })
			Assert.Contains(row, log);
		Assert.Equal(650, Player.CurrentSoftCurrency);
		Assert.Equal(2, Player.CurrentLevel);
		Assert.Equal(170 - 100, Player.CurrentXp);
		Assert.Equal(1, Achieved("Victories"));

		IABAndroidManager.ApproveNextPurchase();
		log = PlayerRun.Do("tap buttonBoost\nwait 2\nlook\ntap buttonBack\nwait 0.5\nlook");
		Assert.Contains("\"+150\" VictoryWindow(Clone)/WinnerPrizeLabel/iconCoin", log);
		Assert.Contains("\"+82\" VictoryWindow(Clone)/CrowdHappinessLabel/iconXP", log);
		Assert.Equal(650 + 75, Player.CurrentSoftCurrency);
		Assert.Equal(170 - 100 + 55 + 2 + 27, Player.CurrentXp);
		Assert.Contains("\"2\" LevelUpWindow(Clone)/LevelLabel", log);
		Assert.Contains("\"Stat points\" StatsController/PointsCaption", PlayerRun.Do("tap LevelUpWindow(Clone)/buttonBackAnchor/buttonBack\nwait 3\nlook"));
	}

	// The last tier (enemy03, level 5 so no level-up): the tournament window shows its 300 XP, 400 coins and
	// shield, then the league menu follows; the tournament, its group and the league count as won.
	[Fact]
	public void LastTierWinShowsTheTournamentPrizeThenTheLeagueMenu()
	{
		string log = Run(Win + "tap buttonBack\nwait 3\nlook\ntap buttonBack\nwait 3\nlook\n", root =>
		{
			LastTier(root);
			SaveTests.Profile(root)["CurrentLevel"] = 5;
		});
		string[] screens = log.Split("screen:");
		Assert.Contains("\"+400\" TournamentWindow(Clone)/FinalPrizeLabel/CardSC/PrizeNumberLabel", screens[2]);
		Assert.Contains("\"+300\" TournamentWindow(Clone)/FinalPrizeLabel/CardXP/PrizeNumberLabel", screens[2]);
		Assert.Contains("\"Bronze Shield\" TournamentWindow(Clone)/FinalPrizeLabel/ItemPosition/SimplifiedCard/Name", screens[2]);
		Assert.DoesNotContain("VictoryWindow", screens[2]);
		Assert.Contains("LeagueMenu/Title", screens[3]);
		Assert.Equal(500 + 180 + 400, Player.CurrentSoftCurrency);
		Assert.NotNull(Player.PlayerInventory["ShieldBronze"]);
		Assert.Equal(1, Achieved("Tournaments"));
		Assert.Equal(1, Achieved("TournamentGroups"));
		Assert.Equal(1, Achieved("Leagues"));
	}

	private static void LastTier(SaveObject root)
	{
		SaveObject tournament = (SaveObject)root["Tournament"];
		tournament["Tier"] = 2;
		((SaveArray)tournament["Statuses"]).Add(SaveTests.List(1, 0, (int)TournamentData.CombatData.CombatStatus.FINISHED));
	}

	// At level 1 the last tier's win goes on from the tournament window to the level-up window and the stats; with
	// the tournament over, Back from the stats, or from the store opened there, leads to the league menu.
	[Fact]
	public void AfterTheLastTierBackFromTheStatsOrTheStoreGoesToTheLeagueMenu()
	{
		string stats = Win + "tap buttonBack\nwait 3\ntap buttonBack\nwait 3\ntap LevelUpWindow(Clone)/buttonBackAnchor/buttonBack\nwait 3\n";
		Run(stats + "key Escape\nwait 3\n", LastTier);
		Assert.Equal(GameManager.State.LEAGUE_SELECT, GameManager.Instance.CurrentState);
		Assert.Equal(GameManager.State.PLAYER_STATUS, GameManager.Instance.PreviousState);
		Run(stats + "tap Store\nwait 1\nkey Escape\nkey Escape\nwait 2\n", LastTier);
		Assert.Equal(GameManager.State.LEAGUE_SELECT, GameManager.Instance.CurrentState);
		Assert.Equal(GameManager.State.STORE, GameManager.Instance.PreviousState);
	}

	// Lost with 200 HP: the consolation prize (a quarter of the rewards plus the crowd's) and the suggested bronze
	// helmet, whose in-app buy ends unpaid; restart begins the same fight again, and after the second defeat Quit
	// tournament, Yes reaches the league menu; each defeat counts once.
	[Fact]
	public void DefeatWindowRestartsTheFightAndQuitsTheTournament()
	{
		string log = Run(Fight + "wait 24\nlook\ntap TipLabel/buttonBuy\nwait 0.5\nlook\ntap Restart battle\nwait 1.5\nlook\ntap Skip\nwait 20\ntap Quit tournament\nwait 0.5\ntap ButtonOne\nwait 3\nlook\n",
			root => SaveTests.Profile(root)["CurrentHP"] = 200);
		string[] screens = log.Split("screen:");
		Assert.Contains("\"+25\" DefeatWindow(Clone)/ConsolationPrizeLabel/iconCoin/rewardCoinLabel", screens[1]);
		Assert.Contains("\"+27\" DefeatWindow(Clone)/ConsolationPrizeLabel/iconXP/rewardXPLabel", screens[1]);
		Assert.Contains("\"Bronze Helmet\" DefeatWindow(Clone)/TipLabel/ItemPosition/SimplifiedCard/Name", screens[1]);
		Assert.Contains("[Buy] DefeatWindow(Clone)/TipLabel/buttonBuy", screens[1]);
		Assert.Contains("BuyProcessCompleted {Item=HelmetBronze, Result=FailedIAPCancelled, Screen=CombatResultLost}", screens[1]);
		Assert.Contains("\"525\" DefeatWindow(Clone)/coinLabel", screens[2]);
		Assert.Contains("[Buy] DefeatWindow(Clone)/TipLabel/buttonBuy", screens[2]);
		Assert.Contains("[Skip] Buttons/Skip", screens[3]);
		Assert.Contains("LeagueMenu/Title", screens[4]);
		Assert.Single(log.Split("Quit=True")[1..]);
		Assert.Equal(2, Achieved("Defeats"));
		Assert.Equal(500 + 25 + 25, Player.CurrentSoftCurrency);
		Assert.Equal(20, Player.CurrentHardCurrency);
		Assert.Null(Player.PlayerInventory["HelmetBronze"]);
	}

	// The defeat takes the player from 80 XP to level 2; after Restart battle the win's XP bar is level 2's: 172 of 200.
	[Fact]
	public void AfterARestartTheVictoryXpBarIsTheLevelTheDefeatReached()
	{
		string log = Run(Fight + "wait 24\ntap Restart battle\nwait 1.5\ntap Skip\n" + Win.Substring(Fight.Length), root =>
		{
			SaveTests.Profile(root)["CurrentHP"] = 200;
			SaveTests.Profile(root)["CurrentXP"] = 80;
		});
		Assert.Contains("\"86%\" VictoryWindow(Clone)/XpBar", log);
		Assert.Equal(2, Player.CurrentLevel);
		Assert.Equal(172, Player.CurrentXp);
	}
}
