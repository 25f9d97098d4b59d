/*
 * Drives the game through a scripted player, with text commands such as wait, tap, swipe, press
 * and look, and reads the lesson shown from the text on the instantiated tutorial screen. Each
 * test builds a save and starts a fresh engine on it: Prepare first, then Begin. It then steps
 * through the lesson ids in order, checking that moves other than the taught one neither advance
 * nor change the fight. Dispose ends the engine after each test. Saved flags are read back from
 * the file on disk.
 */
using System;
using UnityEngine;
using Xunit;

// The tutorial through the player: the lessons of the first tournament's five tiers (block, dodge, potion, special
// attack, parry) and the store lesson, each waiting for the move it teaches.
public class TutorialTests : IDisposable
{
	/// <summary>
	/// xUnit disposes the test class after each test, so the engine stops here even when an
	/// assertion fails partway through.
	/// </summary>
	public void Dispose()
	{
		EnginePlayer.End();
	}

	// The player on that PLAYER_DATA, as a new process.
	private void Start(string data)
	{
		PlayerRun.Prepare(data);
		EnginePlayer.Begin(null);
	}

	// The text id of the lesson screen shown, or null.
	private static string Lesson()
	{
		GameObject screen = GameObject.Find("Tutorial(Clone)");
		// The screen is found by its clone name, so a lesson counts as shown only while that
		// object exists.
		return screen == null ? null : screen.GetComponent<SpriteText>().Text;
	}

	// Lets frames pass until the lesson screen shows (at most 10 s), then the second its taps and swipes wait for.
	private void Step(string id)
	{
		// The loop runs 100 times at 0.1 s, giving the 10 s bound, and it stops early once the id
		// matches. If the id never appears, the assertion below reports both the expected and the
		// actual lesson.
		for (int i = 0; i < 100 && Lesson() != id; i++)
			PlayerRun.Do("wait 0.1");
		Assert.Equal(id, Lesson());
		PlayerRun.Do("wait 1");
	}

	private static CombatController Combat
	{
		get { return GameObject.Find("CombatController").GetComponent<CombatController>(); }
	}

	private static SaveObject SavedTutorial(string data)
	{
		// Reads the file the game wrote rather than in-memory state, so the assertions check what
		// was actually saved.
		return (SaveObject)SaveDocument.Load(SaveTests.SavePath(data)).Root["Tutorial"];
	}

	// A save in the first tournament at that tier, the tiers before it won.
	private static string TutorialTier(int tier, bool storeLessonDue = false)
	{
		string data = PlayerRun.NewPlayerData();
		// Marks first play as done and sets whether the store lesson is due before the tournament
		// fields are written.
		SaveTests.WriteSave(data, root =>
		{
			((SaveObject)root["Tutorial"])["FirstPlay"] = false;
			((SaveObject)root["Tutorial"])["FinishedCombatBeforeStoreTutorial"] = storeLessonDue;
			SaveObject tournament = (SaveObject)root["Tournament"];
			tournament["Tier"] = tier;
			tournament["InProgress"] = true;
			SaveArray statuses = new SaveArray();
			for (int t = 0; t < tier; t++)
				statuses.Add(SaveTests.List(t, 0, (int)TournamentData.CombatData.CombatStatus.FINISHED));
			tournament["Statuses"] = statuses;
		});
		return data;
	}

	private void Fight(int tier)
	{
		Start(TutorialTier(tier));
		// The 6 s wait lets the selection screen come up before Fight is tapped.
		PlayerRun.Do("wait 6\ntap Fight");
	}

	[Fact]
	public void FirstFightTeachesBlockAndWaitsForTheBlock()
	{
		string data = PlayerRun.NewPlayerData();
		Start(data);
		Step("TUTORIAL_COMBAT1_0");
		Assert.False(TutorialManager.TutorialIsOver);
		Assert.DoesNotContain("[Block]", PlayerRun.Do("look"));
		PlayerRun.Do("tap");
		Step("TUTORIAL_COMBAT1_1");
		PlayerController player = Combat.PlayerControllerWrapper;
		float hp = player.PlayerConfig.Stats.Hp;
		// A swipe and a tap during lesson 1_1 leave both the lesson and the player's health
		// unchanged over 5 s.
		PlayerRun.Do("swipe left\ntap\nwait 5");
		Assert.Equal("TUTORIAL_COMBAT1_1", Lesson());
		Assert.Equal(hp, player.PlayerConfig.Stats.Hp);
		PlayerRun.Do("press Block\nwait 0.5\nrelease Block");
		Step("TUTORIAL_COMBAT1_2");
		PlayerRun.Do("press Block\nwait 0.5\nrelease Block");
		Step("TUTORIAL_COMBAT1_3");
		EnemyController enemy = Combat.EnemyControllerWrapper;
		PlayerRun.Do("swipe left");
		Step("TUTORIAL_COMBAT1_4");
		// The single swipe attack takes exactly one hit point off the enemy.
		Assert.Equal(enemy.EnemyDataWrapper.EnemyStats.HitPoints - 1, enemy.CurrentHitPoints);
		string log = PlayerRun.Do("tap\nwait 0.1\nlook");
		Assert.Null(Lesson());
		Assert.True(TutorialManager.TutorialIsOver);
		Assert.Contains("Flurry event end: TutorialCombat1\n", log);
		Assert.Contains("[Block] Buttons/Block", log);
		// Once the first lesson is over, Block is shown while Dodge is still hidden.
		Assert.DoesNotContain("[Dodge", log);
		// Zeroing the enemy's hit points ends the fight without playing it out.
		enemy.ReduceHitPoints(enemy.CurrentHitPoints);
		PlayerRun.Do("wait 8\ntap Continue\nwait 3\ntap Fight");
		Step("TUTORIAL_COMBAT2_0");
		Assert.False((bool)SavedTutorial(data)["FirstPlay"]);
		Assert.False((bool)SavedTutorial(data)["FinishedCombatBeforeStoreTutorial"]);
	}

	[Fact]
	public void SecondTierTeachesTheDodgeLeftThenRightAndItsWinOpensTheStoreLesson()
	{
		string data = TutorialTier(1);
		Start(data);
		PlayerRun.Do("wait 6\ntap Fight");
		Step("TUTORIAL_COMBAT2_0");
		PlayerRun.Do("tap");
		Step("TUTORIAL_COMBAT2_1");
		// The right dodge is refused while lesson 2_1 waits for the left dodge.
		Assert.Contains("player: control 'DodgeRight' cannot be tapped now", PlayerRun.Do("tap DodgeRight\nwait 1"));
		Assert.Equal("TUTORIAL_COMBAT2_1", Lesson());
		PlayerRun.Do("tap DodgeLeft");
		Step("TUTORIAL_COMBAT2_2");
		PlayerRun.Do("tap DodgeRight");
		Step("TUTORIAL_COMBAT2_3");
		PlayerRun.Do("swipe up");
		Step("TUTORIAL_COMBAT2_4");
		Assert.Contains("[Dodge left] Buttons/DodgeLeft", PlayerRun.Do("tap\nwait 0.1\nlook"));
		Assert.Null(Lesson());
		EnemyController enemy = Combat.EnemyControllerWrapper;
		enemy.ReduceHitPoints(enemy.CurrentHitPoints);
		PlayerRun.Do("wait 8\ntap Continue");
		Step("TUTORIAL_STORE_0");
		// Winning this tier sets the flag that the store lesson is due.
		Assert.True((bool)SavedTutorial(data)["FinishedCombatBeforeStoreTutorial"]);
	}

	[Fact]
	public void ThirdTierBringsTheHealthDownThenTeachesTheHealthPotion()
	{
		Fight(2);
		Step("TUTORIAL_COMBAT3_0");
		PlayerRun.Do("tap");
		Step("TUTORIAL_COMBAT3_1");
		PlayerConfig.PlayerStats stats = Combat.PlayerControllerWrapper.PlayerConfig.Stats;
		// For example, a base of 100 means health must be 30 or less when the potion lesson
		// starts.
		Assert.True(stats.Hp <= 0.3f * stats.BaseHp);
		float low = stats.Hp;
		// The health potion can't be tapped until the potion menu is opened, and inside that menu
		// the attack potion is refused.
		Assert.Contains("player: control 'HealthPotion' cannot be tapped now", PlayerRun.Do("tap HealthPotion"));
		PlayerRun.Do("tap Potions");
		Step("TUTORIAL_COMBAT3_2");
		Assert.Contains("player: control 'AttackPotion' cannot be tapped now", PlayerRun.Do("tap AttackPotion"));
		PlayerRun.Do("tap HealthPotion");
		Assert.True(stats.Hp > low);
		Step("TUTORIAL_COMBAT3_3");
		Assert.Contains("[Potions] Buttons/Potions", PlayerRun.Do("tap\nwait 0.1\nlook"));
		Assert.Null(Lesson());
	}

	[Fact]
	public void FourthTierChargesTheSpecialAttackThenGuidesAThreeStrikeCombo()
	{
		Fight(3);
		Step("TUTORIAL_COMBAT4_0");
		PlayerRun.Do("tap");
		Step("TUTORIAL_COMBAT4_1");
		PlayerController player = Combat.PlayerControllerWrapper;
		// The special attack comes fully charged at 100 for this lesson.
		Assert.Equal(100f, player.SpecialAttackPoints);
		PlayerRun.Do("tap Special");
		Step("TUTORIAL_COMBAT4_2");
		// The combo must start with a left swipe, so a right swipe leaves lesson 4_2 in place.
		PlayerRun.Do("swipe right\nwait 1");
		Assert.Equal("TUTORIAL_COMBAT4_2", Lesson());
		PlayerRun.Do("swipe left");
		Step("TUTORIAL_COMBAT4_3");
		PlayerRun.Do("swipe right");
		Step("TUTORIAL_COMBAT4_4");
		PlayerRun.Do("swipe left");
		Step("TUTORIAL_COMBAT4_5");
		Assert.Contains("[Special] Buttons/Special", PlayerRun.Do("tap\nwait 0.1\nlook"));
		Assert.Null(Lesson());
	}

	[Fact]
	public void FifthTierTeachesTheParryLeftThenUpRight()
	{
		Fight(4);
		Step("TUTORIAL_COMBAT6_0");
		PlayerRun.Do("tap");
		Step("TUTORIAL_COMBAT6_1");
		PlayerRun.Do("swipe right\nwait 1");
		Assert.Equal("TUTORIAL_COMBAT6_1", Lesson());
		// The log names the parry kind: a regular parry for the left swipe, then a last-attack
		// parry for the up-right swipe.
		Assert.Contains("PlayerRegularParrySuccessful", PlayerRun.Do("swipe left"));
		Step("TUTORIAL_COMBAT6_2");
		Assert.Contains("PlayerLastAttackParrySuccessful", PlayerRun.Do("swipe upright"));
		Step("TUTORIAL_COMBAT6_3");
		PlayerRun.Do("swipe left");
		Step("TUTORIAL_COMBAT6_4");
		PlayerRun.Do("tap\nwait 0.1");
		Assert.Null(Lesson());
		Assert.True(TutorialManager.TutorialIsOver);
	}

	[Fact]
	public void StoreLessonLeadsToTheStoreAndEndsWithTheDrususBought()
	{
		// Tier 2 with the store lesson due opens on the selection screen with that lesson showing.
		string data = TutorialTier(2, true);
		Start(data);
		string look = PlayerRun.Do("wait 6\nlook");
		Assert.Equal("TUTORIAL_STORE_0", Lesson());
		// With Fight hidden, Store is the only way forward.
		Assert.DoesNotContain("[Fight]", look);
		Assert.Contains("[Store] EnemySelectionUI/Store", look);
		PlayerRun.Do("tap Store");
		Step("TUTORIAL_STORE_1");
		// A tap right after the store opens does not advance the lesson; after 3 s it does.
		PlayerRun.Do("tap\nwait 0.1");
		Assert.Equal("TUTORIAL_STORE_1", Lesson());
		PlayerRun.Do("wait 3\ntap");
		Step("TUTORIAL_STORE_2");
		PlayerRun.Do("tap 300\ntap Yes");
		Step("TUTORIAL_STORE_3");
		// The finished flag is already in the save before the closing tap.
		Assert.True((bool)SavedTutorial(data)["FinishedStoreTutorial"]);
		Assert.Contains("Flurry event end: TutorialStore", PlayerRun.Do("tap"));
		Assert.Null(Lesson());
		// Ends the engine so the second Start runs as a new process on the same save.
		EnginePlayer.End();

		Start(data);
		// After the restart, Fight is back and no lesson appears, not even in the store.
		Assert.Contains("[Fight]", PlayerRun.Do("wait 6\nlook"));
		Assert.Null(Lesson());
		PlayerRun.Do("tap Store\nwait 5");
		Assert.Null(Lesson());
	}
}
