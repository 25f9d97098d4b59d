/*
 * Each test starts the game from a fresh in-tournament save in StartFight. StartFight polls until
 * the combat controller and its player wrapper exist, then hooks enemy and player events that
 * append short strings to _events. Input goes in as PlayerRun.Do scripts of swipes, taps, presses,
 * keys and waits. The checks read the recorded events, the live stats on the wrappers, the HUD
 * text that look prints and the logged Flurry events. WaitFor keeps script and game in step: it
 * advances frames until a named event is recorded, then clears the list.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The player's side of a fight, entered through the enemy selection and driven by the player's commands: strikes
// and combos, block, dodge, parry, the special attack, potions, stamina, the HUD, the gamepad, victory and defeat.
public class CombatPlayerTests : IDisposable
{
	/// <summary>
	/// Filled by the handlers StartFight adds and emptied by each WaitFor, so an assert on it
	/// covers only what happened since the last WaitFor.
	/// </summary>
	private readonly List<string> _events = new List<string>();
	private CombatController _combat;
	private PlayerController _player;
	private EnemyController _enemy;

	/// <summary>
	/// xUnit makes a new instance for each test and disposes it afterwards, so the engine run and
	/// both static phone-controller flags are reset before the next test.
	/// </summary>
	public void Dispose()
	{
		EnginePlayer.End();
		GameManager.phoneControllerEnabled = false;
		UIManager.phoneControllerEnabled = false;
	}

	// From a save inside a tournament (changed by `change`), the player taps the selection's controls, then Fight on
	// the enemy selection; the test goes on past the fight's opening transition, with the enemy's attacks and the
	// player's hit points recorded.
	private void StartFight(string selection = "", Action<SaveObject> change = null, params string[] settings)
	{
		// A fresh player-data folder: the tournament save goes in, change edits it, and only then
		// does Prepare hand it to the run, with the settings as name and value pairs.
		string data = PlayerRun.NewPlayerData();
		SaveTests.WriteInTournamentSave(data);
		if (change != null)
			SaveTests.ChangeSave(data, change);
		PlayerRun.Prepare(data, settings);
		EnginePlayer.Begin(null);
		// The selection's commands go between the start-up wait and Fight, so a non-empty
		// selection must end with a newline, as the buff potion test's does.
		PlayerRun.Do("wait 6\n" + selection + "tap Fight");
		for (int i = 0; i < 100 && _player == null; i++)
		{
			PlayerRun.Do("wait 0.1");
			GameObject combat = GameObject.Find("CombatController");
			_combat = combat == null ? null : combat.GetComponent<CombatController>();
			_player = _combat == null ? null : _combat.PlayerControllerWrapper;
		}
		_enemy = _combat.EnemyControllerWrapper;
		_enemy.EventStartAttackPreparation += () => _events.Add("Preparation");
		_enemy.EventStartAttackExecution += () => _events.Add("Execution");
		// The blend after a combo's last attack is recorded as ComboEnd and any other blend as
		// EnemyBlend, so a test can wait for the opening after a whole combo or for the pause
		// between two attacks.
		_enemy.EventStartAttackBlend += () => _events.Add(_enemy.IsEnemyLastAttack() ? "ComboEnd" : "EnemyBlend");
		// The hit points go in as the float's text, so 890 is recorded as Hp 890, the same text
		// the tests build from start - Weak.
		_player.EventHitPointsChanged += (hp, max, type) => _events.Add("Hp " + hp);
		_player.EventOutOfStamina += outOfStamina => _events.Add("OutOfStamina " + outOfStamina);
		_player.EventPrepareStageEnd += time => _events.Add("StageEnd");
		WaitFor("StageEnd");
		PlayerRun.Do("wait 0.6");
	}

	// Lets frames pass until the event is recorded (at most 10 s), then forgets what was recorded.
	private void WaitFor(string evt)
	{
		for (int i = 0; i < 300 && !_events.Contains(evt); i++)
			PlayerRun.Do("wait 0.03");
		// Because the list is cleared after a match, two waits for the same name need two separate
		// occurrences, as with the two Execution waits of the block test.
		Assert.Contains(evt, _events);
		_events.Clear();
	}

	private float Weak
	{
		get { return _enemy.EnemyDataWrapper.EnemyStats.AttackPowerWeak; }
	}

	private float Hp
	{
		get { return _player.PlayerConfig.Stats.Hp; }
	}

	/// <summary>
	/// Reads a HUD line such as "75%" HUD/Stamina as 75. The newline after the name keeps
	/// HUD/EnemyLife from matching HUD/EnemyLife/HitText. A bar that isn't shown leaves an empty
	/// group, which int.Parse rejects.
	/// </summary>
	private static int Bar(string look, string bar)
	{
		return int.Parse(Regex.Match(look, "\"(\\d+)%\" HUD/" + bar + "\\n").Groups[1].Value);
	}

	[Fact]
	public void SwipesInTheVulnerableWindowComboAndLowerTheEnemyLifeBar()
	{
		StartFight();
		List<string> strikes = new List<string>();
		_player.EventRegularAttack += (damage, critical) => strikes.Add("hit");
		_player.EventLastAttack += (hits, damage) => strikes.Add("last " + hits);
		_player.EventHandleGesture += direction => strikes.Add(direction.ToString());
		string before = PlayerRun.Do("look");
		WaitFor("ComboEnd");
		string look = PlayerRun.Do("wait 0.4\nswipe right\nswipe left\nswipe up\nwait 0.6\nlook");
		// Each swipe's direction is recorded before the previous strike lands, and the third
		// strike comes only as the last attack of a 3-hit combo, not as a regular hit.
		Assert.Equal(new[] { "Right", "Left", "hit", "Up", "hit", "last 3" }, strikes);
		Assert.Equal(100, Bar(before, "EnemyLife"));
		Assert.True(Bar(look, "EnemyLife") < 100);
		// HP over base HP as a rounded percent: 400 of 950 is 42.1, shown as 42.
		Assert.Equal(Mathf.RoundToInt(Hp / _player.PlayerConfig.Stats.BaseHp * 100), Bar(look, "PlayerLife"));
		Assert.Contains("Flurry event: PlayerLastAttack {First=3", look);

		// Restarted, the enemy's bar is full again, and hits smaller than that combo show as damage, not healing.
		PlayerRun.Do("tap Pause\nwait 0.5\ntap PauseOverlay/Restart\nwait 0.5\ntap ButtonOne\nwait 1.5\ntap Skip\nwait 0.5");
		Assert.Equal(100, Bar(PlayerRun.Do("look"), "EnemyLife"));
		WaitFor("ComboEnd");
		look = PlayerRun.Do("wait 0.4\nswipe right\nswipe left\nwait 0.6\nlook");
		Assert.Matches("\"-\\d+\" HUD/EnemyLife/HitText", look);
		Assert.DoesNotMatch("\"\\+\\d+\" HUD/EnemyLife/HitText", look);
	}

	[Fact]
	public void BlockTakesLessDamageThanAHitAndCostsStamina()
	{
		StartFight();
		float start = Hp;
		WaitFor("Execution");
		WaitFor("Hp " + (start - Weak));
		WaitFor("Execution");
		float stamina = _player.PlayerConfig.Stats.Stamina;
		string log = PlayerRun.Do("press Block\nwait 0.5\nrelease Block");
		// The first attack, unanswered, cost Weak, and the blocked one a quarter of Weak: with a
		// Weak of 80, that is 80 plus 20, 100 in all.
		Assert.Equal(start - Weak * 1.25f, Hp);
		Assert.InRange(_player.PlayerConfig.Stats.Stamina, stamina - 10, stamina - 9);
		Assert.Contains("Flurry event: PlayerLastAttackBlockSuccessful", log);
		Assert.True(Bar(PlayerRun.Do("look"), "Stamina") < 100);
	}

	[Fact]
	public void DodgeAtTheRightTimeTakesNoDamage()
	{
		StartFight();
		float start = Hp;
		WaitFor("Execution");
		string log = PlayerRun.Do("tap DodgeLeft\nwait 0.5");
		Assert.Equal(start, Hp);
		Assert.Contains("Flurry event: PlayerRegularDodgeSuccessful", log);
		WaitFor("Execution");
		// Dodging 0.6 s into the next execution is too late, so that attack lands.
		PlayerRun.Do("wait 0.6\ntap DodgeRight\nwait 0.5");
		Assert.True(Hp < start);
	}

	[Fact]
	public void SwipeInTheParryWindowParriesTheAttack()
	{
		StartFight();
		float start = Hp;
		WaitFor("Execution");
		string log = PlayerRun.Do("swipe right\nwait 0.5");
		Assert.Equal(start, Hp);
		Assert.Contains("Flurry event: PlayerRegularParrySuccessful", log);
		Assert.Equal(20, _player.SpecialAttackPoints);
	}

	[Fact]
	public void AFullSpecialMeterLetsTheSpecialButtonDealItsDamage()
	{
		StartFight();
		Assert.DoesNotContain("[Special]", PlayerRun.Do("look"));
		_player.SpecialAttackPoints = 100;
		float enemyHp = _enemy.CurrentHitPoints;
		string log = PlayerRun.Do("look\ntap Special\nwait 1.2\nlook");
		Assert.Contains("[Special] Buttons/Special", log);
		Assert.Equal(enemyHp - 2 * _player.PlayerConfig.Stats.AttackPower, _enemy.CurrentHitPoints);
		Assert.Equal(0, _player.SpecialAttackPoints);
		Assert.Contains("Flurry event: PlayerSpecialAttack {Value=1}", log);
	}

	[Fact]
	public void TheHealthPotionRestoresHitPointsAndStartsItsTimer()
	{
		StartFight();
		float full = Hp;
		WaitFor("Execution");
		WaitFor("Hp " + (full - Weak));
		string log = PlayerRun.Do("tap Potions\nlook\ntap HealthPotion\nwait 0.1\nlook");
		Assert.Contains("[Health potion] Buttons/HealthPotion", log);
		Assert.True(Hp > full - Weak);
		Assert.Contains("\"2\" HUD/HealthPotionAmount", log);
		Assert.True(_player.PotionSystemWrapper.HealthPotionCurrentTimmer < _player.PotionSystemWrapper.HealthMaxTimmer);
		// Bar takes the first match, so the log is cut at the last screen: to read the timer as
		// the second look shows it.
		Assert.True(Bar(log.Substring(log.LastIndexOf("screen:")), "HealthPotionTimer") < 100);
		Assert.Contains("\"Healing\" HUD/HealthBuff", log);
	}

	[Fact]
	public void OutOfStaminaTheBlockBreaksUntilStaminaComesBack()
	{
		StartFight();
		float start = Hp;
		WaitFor("Execution");
		_player.PlayerConfig.Stats.Stamina = 2;
		string log = PlayerRun.Do("press Block\nwait 0.5\nrelease Block\nlook");
		Assert.Equal(start - Weak, Hp);
		// The list was cleared at the Execution wait, so this flag was raised during this block.
		Assert.Contains("OutOfStamina True", _events);
		Assert.Contains("Flurry event: PlayerRegularBlockFailed", log);
		Assert.Contains("\"Out of stamina!\" UICamera/Feedback", log);
		Assert.DoesNotContain("[Block]", log);
		WaitFor("OutOfStamina False");
		Assert.Contains("[Block] Buttons/Block", PlayerRun.Do("look"));
	}

	[Fact]
	public void WithTheGamepadOpenJoystickButtonZeroBlocks()
	{
		StartFight("", null, "DEVICE_GAMEPAD", "open");
		List<bool> blocks = new List<bool>();
		_player.EventHandleBlock += pressed => blocks.Add(pressed);
		PlayerRun.Do("key joystick button 0");
		Assert.Equal(new[] { true, false }, blocks);
		Assert.True(_combat.BlockButtonIndicator.GetComponent<MeshRenderer>().enabled);
	}

	[Fact]
	public void AtNoHitPointsThePlayerLosesAndTheEnemyWins()
	{
		StartFight();
		bool lost = false;
		_player.EventLost += data => lost = true;
		// The test expects the next attack to bring 30 HP to exactly 0, not below.
		_player.PlayerConfig.Stats.Hp = 30;
		WaitFor("Hp 0");
		Assert.True(lost);
		Assert.True(_enemy.IsVictorious);
		Assert.DoesNotContain("[Block]", PlayerRun.Do("swipe right\nlook"));
	}

	[Fact]
	public void TheEnemysDeathWinsWithTheCrowdFactorOfTheMoves()
	{
		StartFight();
		bool won = false;
		_player.EventVictory += data => won = true;
		WaitFor("Execution");
		PlayerRun.Do("swipe right\nwait 0.5");
		_enemy.ReduceHitPoints(_enemy.CurrentHitPoints);
		Assert.True(won);
		// With precision 4, both values are rounded to 4 decimals, so the factor must be 0.0333.
		Assert.Equal(0.5f * 2 / 30, _player.Statistics.GetCrowdFactor(true), 4);
		Assert.Equal(0.25f, _player.Statistics.GetBaseFactor(false));
		Assert.Contains("Flurry event: CombatEndReward", PlayerRun.Do("wait 2.5"));
	}

	[Fact]
	public void TheTutorialsFlagsAndFiltersGateTheInput()
	{
		StartFight();
		List<string> handled = new List<string>();
		_player.EventHandleGesture += direction => handled.Add(direction.ToString());
		_player.EventHandleBlock += pressed => handled.Add("block");
		_player.EventHandleDodge += (direction, pressed) => handled.Add(direction + " " + pressed);
		_enemy.CanExitIdleToAttack = false;
		// With the Left filter, the right swipe is dropped and the left one handled.
		_player.AttackDirectionFilter = CombatEnums.Direction.Left;
		PlayerRun.Do("swipe right\nwait 0.7\nswipe left\nwait 0.7");
		_player.AttackDirectionFilter = CombatEnums.Direction.None;
		// With queueing off, the up swipe starts a strike and the down swipe right after it is
		// dropped.
		_player.CanQueueAttack = false;
		PlayerRun.Do("swipe up\nswipe down\nwait 0.7");
		// With gestures off, this up swipe is not handled.
		_player.CanHandleGesture = false;
		PlayerRun.Do("swipe up\nwait 0.7");
		_player.CanHandleBlock = false;
		// With block off and only right dodges passing, DodgeRight alone is handled, as a press
		// and then a release.
		_player.DodgeDirectionFilter = CombatEnums.DodgeDirection.Right;
		PlayerRun.Do("press Block\nrelease Block\ntap DodgeLeft\ntap DodgeRight");
		Assert.Equal(new[] { "Left", "Up", "Right True", "Right False" }, handled);
	}

	[Fact]
	public void TheCombosLastHitShowsItsSlash()
	{
		StartFight();
		WaitFor("ComboEnd");
		Assert.Null(GameObject.Find("_comboEffect(Clone)"));
		PlayerRun.Do("wait 0.4\nswipe right\nswipe left\nswipe up\nwait 0.3");
		Assert.NotNull(GameObject.Find("_comboEffect(Clone)"));
	}

	[Fact]
	public void AVorpalSwordsKillingStrikeCutsOffTheEnemysHead()
	{
		StartFight("", root =>
		{
			SaveArray equipment = (SaveArray)SaveTests.Profile(root)["PlayerEquipment"];
			SaveTests.Profile(root)["PlayerEquipment"] = SaveTests.List(equipment[0], equipment[1], equipment[2], "WeaponDrusus");
		});
		// Attack power 1000 so the single strike into the opening kills the enemy.
		_player.PlayerConfig.Stats.AttackPower = 1000;
		WaitFor("ComboEnd");
		PlayerRun.Do("wait 0.4\nswipe right\nwait 0.5");
		Assert.False(_enemy.IsEnemyAlive());
		Assert.Equal("pos_goreHeadLost", _enemy.EnemyModelSpawner.ModelHeadInstance.transform.parent.name);
	}

	[Fact]
	public void AStrikeInAnAttackThePlayerCanMissScratches()
	{
		StartFight();
		// A strike 0.3 s into the pause between two attacks of a combo is scored as a scratch.
		WaitFor("EnemyBlend");
		string log = PlayerRun.Do("wait 0.3\nswipe right\nwait 0.3\nlook");
		Assert.Contains("Flurry event: PlayerScratch", log);
		Assert.Contains("\"Scratch!\" UICamera/Feedback", log);
		Assert.NotNull(GameObject.Find("_scratchEffect(Clone)"));
	}

	[Fact]
	public void ABuffPotionIsNotOfferedWhileItsBuffLasts()
	{
		// The attack potion is added to the save and drunk on the enemy selection before Fight, so
		// its buff is running in the fight.
		StartFight("tap Attack potion\n", root => ((SaveArray)((SaveObject)SaveTests.Profile(root)["Inventory"])["Items"]).Add(SaveTests.List("AttackPotion", 1)));
		string look = PlayerRun.Do("tap Potions\nlook");
		Assert.Contains("\"1\" HUD/AttackPotionAmount", look);
		Assert.Contains("[Health potion] Buttons/HealthPotion", look);
		Assert.DoesNotContain("[Attack potion]", look);
	}

	[Fact]
	public void AParryAsTheStrikeLandsLeavesNoParryFailedNorQueuedStrike()
	{
		StartFight();
		List<string> blends = new List<string>();
		_player.EventStartAttackBlend += () => blends.Add("blend");
		WaitFor("Preparation");
		string log = PlayerRun.Do("wait 0.37\nswipe right\nswipe left\nwait 0.4\nswipe up\nlook\nwait 0.6");
		Assert.Contains("Flurry event: PlayerRegularParrySuccessful", log);
		Assert.DoesNotContain("Parry failed!", log);
		Assert.Equal(2, blends.Count);
	}
}
