/*
 * Tests LeagueManager's tournament rules by calling it directly: each test starts the game from a
 * past-the-tutorial save, waits for the league menu, and then calls the scene's LeagueManager to
 * select, win, lose, reset, price, save and load. LeagueManager keeps the current tournament and
 * tier from one call to the next, so the calls within a test build on each other in order. The
 * checks read the indices, each tier's first combat status and the completion counts.
 */
using UnityEngine;
using Xunit;

// LeagueManager's rules, on the main scene's LeagueManager and league data once the game has reached the league menu.
public class LeagueTests
{
	private static LeagueManager StartInLeagueMenu()
	{
		string data = PlayerRun.NewPlayerData();
		SaveTests.WritePastTutorialSave(data);
		PlayerRun.Run("wait 2\n", data);
		// Checking the state here makes a failed start fail in this helper and not in a later rule
		// check.
		Assert.Equal(GameManager.State.LEAGUE_SELECT, GameManager.Instance.CurrentState);
		return GameObject.Find("LeagueManager").GetComponent<LeagueManager>();
	}

	private static TournamentData.CombatData.CombatStatus Status(TournamentData tournament, int tier)
	{
		// Only the first combat of the tier is read.
		return tournament.Tiers[tier].Combats[0].Status;
	}

	[Fact]
	public void VictoriesClimbTheTiersAndTheLastOneEndsTheTournament()
	{
		LeagueManager leagues = StartInLeagueMenu();
		// With (1, 0, 0) the current tournament becomes the second tournament of the first set of
		// the first league, as the next assertion shows.
		leagues.OnTournamentSelection(1, 0, 0);
		TournamentData cup = leagues.GetCurrentTournament();
		Assert.Same(leagues.GetLeagues()[0].TournamentSets[0].Tournaments[1], cup);
		Assert.False(leagues.IsInTutorial);
		Assert.True(leagues.IsUnfinishedTournament());
		Assert.Same(cup.Tiers[0].Combats[0], leagues.GetCombatData());

		leagues.OnCombatSelected(0);
		leagues.CombatVictory(false);
		Assert.Equal(TournamentData.CombatData.CombatStatus.FINISHED, Status(cup, 0));
		// After one win tier 0 is FINISHED and the progression reads combat 1 of 3 in total.
		Assert.Equal(1, leagues.GetTournamentProgression().CurrentCombat);
		Assert.Equal(3, leagues.GetTournamentProgression().TotalCombats);

		// A defeat leaves the tier index at 1 and the tier's status at INIT: it neither moves on
		// nor marks the combat.
		leagues.CombatDefeat();
		Assert.Equal(1, leagues.CurrentTierIndex);
		Assert.Equal(TournamentData.CombatData.CombatStatus.INIT, Status(cup, 1));

		// A win passed true is stored as INVICTUS instead of FINISHED and does not end the
		// tournament yet.
		leagues.CombatVictory(true);
		Assert.Equal(TournamentData.CombatData.CombatStatus.INVICTUS, Status(cup, 1));
		Assert.False(leagues.TournamentEnd);
		leagues.CombatVictory(false);
		Assert.Equal(TournamentData.CombatData.CombatStatus.FINISHED, Status(cup, 2));
		// The third tier's win ends the tournament: TournamentEnd is set, it is no longer
		// unfinished, and TimesCompleted becomes 1.
		Assert.True(leagues.TournamentEnd);
		Assert.False(leagues.IsUnfinishedTournament());
		Assert.Equal(1, cup.TimesCompleted);
	}

	[Fact]
	public void ResetsKeepThePlaceAndTournamentEndUntilEnemySelectionClearsIt()
	{
		LeagueManager leagues = StartInLeagueMenu();
		leagues.OnTournamentSelection(1, 0, 0);
		TournamentData cup = leagues.GetCurrentTournament();
		leagues.CombatVictory(false);
		leagues.CombatVictory(false);
		leagues.CombatVictory(false);

		// After a finished tournament, reset returns tier and statuses to their start but keeps
		// the tournament index, and TournamentEnd stays true until it is cleared explicitly.
		leagues.ResetCurrentTournament();
		Assert.True(leagues.TournamentEnd);
		Assert.Equal(1, leagues.CurrentTournamentIndex);
		Assert.Equal(0, leagues.CurrentTierIndex);
		Assert.Equal(TournamentData.CombatData.CombatStatus.INIT, Status(cup, 2));
		leagues.ResetTournamentEnd();
		Assert.False(leagues.TournamentEnd);

		// A tournament left half way is no longer in progress.
		leagues.OnTournamentSelection(0, 0, 0);
		// Tournament 0 of the first set is the tutorial one.
		Assert.True(leagues.IsInTutorial);
		leagues.CombatVictory(false);
		leagues.ResetCurrentTournament();
		Assert.False(leagues.IsUnfinishedTournament());
		Assert.Equal(0, leagues.CurrentTierIndex);
	}

	[Fact]
	public void AReplayedTournamentPaysRewardsScaledByTheDecay()
	{
		LeagueManager leagues = StartInLeagueMenu();
		leagues.OnTournamentSelection(1, 0, 0);
		// A tournament not yet completed pays full XP.
		Assert.Equal(1f, leagues.GetRewardFactor().XpFactor);
		leagues.CombatVictory(false);
		leagues.CombatVictory(false);
		leagues.CombatVictory(false);

		// Both tournaments are regular ones: a replay takes the regular factors.
		leagues.OnTournamentSelection(1, 0, 0);
		// After one completion both XP and soft-currency factors drop from 1 to 0.5.
		Assert.Equal(0.5f, leagues.GetRewardFactor().XpFactor);
		Assert.Equal(0.5f, leagues.GetRewardFactor().ScFactor);
	}

	[Fact]
	public void SaveAndLoadKeepThePlaceStatusesAndCompletions()
	{
		LeagueManager leagues = StartInLeagueMenu();
		leagues.OnTournamentSelection(1, 0, 0);
		TournamentData cup = leagues.GetCurrentTournament();
		leagues.CombatVictory(true);
		SaveObject saved = new SaveObject();
		// Save writes the current place, statuses and completions into a new SaveObject.
		leagues.Save(saved, null);

		// Loading null restores defaults in place: the cup object held from before now reads INIT
		// again, and the tutorial's completion count drops to 0.
		leagues.Load(null, null);
		Assert.Equal(0, leagues.CurrentTournamentIndex);
		Assert.False(leagues.IsUnfinishedTournament());
		Assert.Equal(0, leagues.GetLeagues()[0].TournamentSets[0].Tournaments[0].TimesCompleted);
		Assert.Equal(TournamentData.CombatData.CombatStatus.INIT, Status(cup, 0));

		leagues.Load(saved, null);
		Assert.Equal(1, leagues.CurrentTournamentIndex);
		Assert.Equal(1, leagues.CurrentTierIndex);
		Assert.True(leagues.IsUnfinishedTournament());
		Assert.Equal(TournamentData.CombatData.CombatStatus.INVICTUS, Status(cup, 0));
		// Reloading restores the tutorial's single completion that the past-the-tutorial save
		// held, along with the cup's INVICTUS status and the tier index 1 after one win.
		Assert.Equal(1, leagues.GetLeagues()[0].TournamentSets[0].Tournaments[0].TimesCompleted);
	}
}
