/*
 * Starts the game from past-the-tutorial saves edited per test, walks from the league menu into
 * the Bronze Cup and through its store to the stats screen, and checks the labels, GameManager's
 * states and the profile. PastTutorial and WithStats build the data directory before the run;
 * ToStats is the command prefix the stats tests share.
 */
using System;
using UnityEngine;
using Xunit;

// The league menu and the player stats screen, reached from a save past the tutorial.
public class MenusTests
{
	// A save past the tutorial, then changed.
	private static string PastTutorial(Action<SaveObject> change)
	{
		string data = PlayerRun.NewPlayerData();
		SaveTests.WritePastTutorialSave(data);
		// The change runs even when it is empty, so every test reads a save rewritten by
		// ChangeSave.
		SaveTests.ChangeSave(data, change);
		return data;
	}

	private static string WithStats(int statPoints, int spentHp)
	{
		return PastTutorial(root =>
		{
			SaveObject profile = SaveTests.Profile(root);
			// Sets the saved unspent points and the HP points already spent.
			profile["StatPointBuffer"] = statPoints;
			profile["StatHP"] = spentHp;
		});
	}

	// The stats, through the store of the tournament tapped in the league menu.
	private const string ToStats = "wait 3\ntap Bronze Cup\nwait 3\ntap Store\nwait 1\ntap BtnStats\nwait 2\n";

	private static GameManager.State State
	{
		get { return GameManager.Instance.CurrentState; }
	}

	[Fact]
	public void LeagueMenuListsTournamentsAndStartsTheTappedOne()
	{
		string log = PlayerRun.Run("wait 3\nlook\ntap Bronze Cup\nwait 3\n", PastTutorial(root => { }));
		Assert.Contains("[Training Grounds] LeagueMenu/Tournaments/Tournament1/Button", log);
		Assert.Contains("\"Finished\" LeagueMenu/Tournaments/Tournament1/Finished", log);
		Assert.Contains("[Bronze Cup] LeagueMenu/Tournaments/Tournament2/Button", log);
		Assert.DoesNotContain("Tournament2/Finished", log);
		Assert.Equal(GameManager.State.ENEMY_SELECT, State);
		LeagueManager league = GameObject.Find("LeagueManager").GetComponent<LeagueManager>();
		Assert.Equal(1, league.CurrentTournamentIndex);
		Assert.Equal(0, league.CurrentTierIndex);
		Assert.NotNull(GameObject.Find("EnemySelectionController"));
	}

	[Fact]
	public void StatsPlusSpendsOnePointUntilNoneIsLeft()
	{
		// One point and two taps: the first tap spends it, the second finds none and changes
		// nothing.
		string log = PlayerRun.Run(ToStats + "tap +HP\nwait 0.2\nlook\ntap +HP\nwait 0.2\nlook\n", WithStats(1, 0));
		string[] screens = log.Split("screen:");
		// Both shown totals sit 150 above (spent + 16) × 50: here 17 × 50 + 150 = 1000, and below
		// 800 × 50 + 150 = 40150.
		Assert.Contains("\"1000\" StatsController/Hp", screens[1]);
		Assert.Contains("\"0\" StatsController/Points", screens[1]);
		Assert.Contains("\"1000\" StatsController/Hp", screens[2]);
		Assert.Contains("\"0\" StatsController/Points", screens[2]);
		Assert.Equal(0, GameManager.Instance.PlayerProfile.StatPointsBuffer);
	}

	[Fact]
	public void StatsPointTheProfileRefusesStaysUnspent()
	{
		// (784 spent + 1 + 16 base) * 50 is over the 40000 HP maximum.
		string log = PlayerRun.Run(ToStats + "look\ntap +HP\nwait 0.2\nlook\n", WithStats(1, 784));
		string[] screens = log.Split("screen:");
		Assert.Contains("\"40150\" StatsController/Hp", screens[1]);
		// The refused tap leaves HP at 40150 and the point still unspent.
		Assert.Contains("\"40150\" StatsController/Hp", screens[2]);
		Assert.Contains("\"1\" StatsController/Points", screens[2]);
	}

	[Fact]
	public void StatsBackKeyGoesToEnemySelectionInATournament()
	{
		// A tournament was picked on the way in, so Escape from the stats goes back to enemy
		// selection.
		PlayerRun.Run(ToStats + "key Escape\nwait 3\n", PastTutorial(root => { }));
		Assert.Equal(GameManager.State.ENEMY_SELECT, State);
		Assert.Equal(GameManager.State.PLAYER_STATUS, GameManager.Instance.PreviousState);
	}

	[Fact]
	public void StatsStoreAndEquipmentButtons()
	{
		PlayerRun.Run(ToStats + "tap Store\nwait 3\n", PastTutorial(root => { }));
		Assert.Equal(GameManager.State.STORE, State);

		PlayerRun.Run(ToStats + "tap StatsController/Equipment/Weapon\nwait 3\n", PastTutorial(root => { }));
		Assert.Equal(GameManager.State.STORE, State);
		// Tapping the weapon slot opens the store with its private starting item set to the
		// equipped weapon.
		Assert.Equal("WeaponGladius", typeof(GameManager).GetField("_storeInitialItemId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GameManager.Instance));
	}
}
