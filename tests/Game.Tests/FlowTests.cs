/*
 * Drives the game through PlayerRun scripts from fresh or prepared player data and checks where
 * the start-up flow lands: tutorial combat for a new player, the league menu past the tutorial,
 * enemy selection for a tournament in progress, and the quit popups. Each test builds its own
 * data, runs a command script, then checks both the log text and the live objects left in the
 * scene, such as GameManager's states, the LeagueManager and the CombatController. Field reads
 * private instance fields by reflection so a test can check by reference which tournament and
 * combat a controller holds.
 */
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

public class FlowTests
{
	// `wait` one frame and `look`, n times: catches screens that show for a frame or two.
	private static string LookEveryFrame(int frames)
	{
		StringBuilder commands = new StringBuilder();
		// With 75 frames the script waits 75 × 0.03 = 2.25 s in all and logs 75 screens.
		for (int i = 0; i < frames; i++)
			commands.Append("wait 0.03\nlook\n");
		return commands.ToString();
	}

	private static LeagueManager Leagues
	{
		// Found anew on each read, so it is whatever LeagueManager the scene holds after the run;
		// if no active object has that name, Find gives null and GetComponent throws.
		get { return GameObject.Find("LeagueManager").GetComponent<LeagueManager>(); }
	}

	private static object Field(object target, string name)
	{
		// Only non-public instance fields declared on the runtime type are found; a misspelt name
		// gives null from GetField, and GetValue then throws.
		return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
	}

	[Fact]
	public void FirstPlayGoesStraightToTheTutorialCombatBehindALoadingTip()
	{
		// No SaveTests writer runs on this data, so the game starts as a first play.
		string log = PlayerRun.Run(LookEveryFrame(75), PlayerRun.NewPlayerData());

		Assert.Contains("\"Tip\" Main/FullLoading/Title", log);
		Assert.Contains("Main/FullLoading/Text", log);
		Assert.Equal(GameManager.State.COMBAT, GameManager.Instance.CurrentState);
		// The game went from the resume check straight into combat without passing through any
		// menu state.
		Assert.Equal(GameManager.State.RESUME_TOURNAMENT_CHECK, GameManager.Instance.PreviousState);
		Assert.Equal("combatScene", Application.loadedLevelName);
		Assert.NotNull(GameObject.Find("Arena01"));
		Assert.True(Leagues.IsInTutorial);
		TournamentData tutorial = Leagues.GetLeagues()[0].TournamentSets[0].Tournaments[0];
		CombatController combat = GameObject.Find("CombatController").GetComponent<CombatController>();
		// Same checks reference identity: the controller holds the very TournamentData object in
		// LeagueManager's list.
		Assert.Same(tutorial, Field(combat, "_tournament"));
		Assert.Same(tutorial.Tiers[0].Combats[0], Field(combat, "_currentCombat"));
		Assert.Equal("enemy01", tutorial.Tiers[0].Combats[0].EnemyData.name);
	}

	[Fact]
	public void PastTheTutorialTheStartOpensTheLeagueMenuWithTheLeagues()
	{
		string data = PlayerRun.NewPlayerData();
		SaveTests.WritePastTutorialSave(data);
		string log = PlayerRun.Run("wait 2\nlook\n", data);

		Assert.Equal(GameManager.State.LEAGUE_SELECT, GameManager.Instance.CurrentState);
		Assert.Contains("LeagueMenu/Tournaments/Tournament1/Button", log);
		Assert.Contains("LeagueMenu/Tournaments/Tournament2/Button", log);
		LeagueMenuController menu = GameObject.Find("LeagueMenu").GetComponent<LeagueMenuController>();
		// The menu's private list is the same object that LeagueManager returns.
		Assert.Same(Leagues.GetLeagues(), Field(menu, "_leagues"));
		AudioSource music = GameObject.Find("SoundManager").GetComponent<AudioSource>();
		Assert.Equal("flowBgmLeagueSelection", music.clip.name);
		Assert.True(music.isPlaying);
	}

	[Fact]
	public void ATournamentInProgressResumesInEnemySelectionAndTheFightButtonStartsItsCombat()
	{
		string data = PlayerRun.NewPlayerData();
		SaveTests.WriteInTournamentSave(data);
		// Escape in enemy selection opens the "Are you sure?" popup, and No closes it, so the
		// later Fight tap still reaches the combat.
		string log = PlayerRun.Run("wait 1\nkey Escape\nlook\ntap No\nwait 3\ntap Fight\nwait 3\n", data);

		Assert.Contains("\"Are you sure?\" flowPopup(Clone)/Text", log);
		Assert.Contains("\"Fight 2 of 3\" EnemySelectionUI/Progression", log);
		Assert.Contains("\"Brutus\" EnemySelectionUI/EnemyName", log);
		Assert.Equal(GameManager.State.COMBAT, GameManager.Instance.CurrentState);
		Assert.Equal(GameManager.State.ENEMY_SELECT, GameManager.Instance.PreviousState);
		// Both indices are zero-based: the second tournament and its second tier, shown as "Fight
		// 2 of 3".
		Assert.Equal(1, Leagues.CurrentTournamentIndex);
		Assert.Equal(1, Leagues.CurrentTierIndex);
		Assert.Same(Leagues.GetCombatData(), Field(GameObject.Find("CombatController").GetComponent<CombatController>(), "_currentCombat"));
	}

	[Fact]
	public void QuittingTheTournamentFromEnemySelectionGoesBackToTheLeagueMenu()
	{
		string data = PlayerRun.NewPlayerData();
		SaveTests.WriteInTournamentSave(data);
		string log = PlayerRun.Run("wait 1\ntap Quit tournament\nwait 0.2\nlook\ntap Yes\nwait 1\nlook\n", data);

		Assert.Contains("\"Quit tournament\" flowPopup(Clone)/Title", log);
		// Only the text from the last "screen:" on is checked, which is the output of the final
		// look.
		string leagueMenu = log.Substring(log.LastIndexOf("screen:"));
		Assert.Contains("LeagueMenu/Title", leagueMenu);
		Assert.DoesNotContain("EnemySelectionUI", leagueMenu);
		Assert.Equal(GameManager.State.LEAGUE_SELECT, GameManager.Instance.CurrentState);
		Assert.False(Leagues.IsUnfinishedTournament());
		// The save is read back from disk, so the false flag must have been written, not only set
		// in memory.
		Assert.False((bool)((SaveObject)SaveDocument.Load(SaveTests.SavePath(data)).Root["Tournament"])["InProgress"]);
	}

	[Fact]
	public void BackKeyAsksToQuitNoStaysAndYesEndsTheProgram()
	{
		string data = PlayerRun.NewPlayerData();
		SaveTests.WritePastTutorialSave(data);
		string log = PlayerRun.Run("wait 2\nkey Escape\nlook\ntap No\nwait 0.2\nlook\nkey Escape\ntap Yes\nwait 1\nlook\n", data);

		// Skip(1) drops the text before the first look; the script holds three looks but only two
		// appear, because after Yes the program has ended before the last one runs.
		string[] looks = log.Split("> look").Skip(1).ToArray();
		Assert.Equal(2, looks.Length);
		Assert.Contains("\"Quit\" flowPopup(Clone)/Title", looks[0]);
		Assert.Contains("\"Are you sure?\" flowPopup(Clone)/Text", looks[0]);
		Assert.DoesNotContain("flowPopup", looks[1]);
		Assert.Contains("LeagueMenu/Tournaments", looks[1]);
	}
}
