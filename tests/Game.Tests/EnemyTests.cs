/*
 * The first tests put enemy01's prefab into the combat scene, with the scene's CombatController
 * switched off and a FakePlayer in the player's place. They call the enemy's methods directly and
 * check its events, hit points and what it sent the player. Fight must come first in each of them:
 * it gives the run a fresh PLAYER_DATA folder, starts the scene, wires the events into _events,
 * calls Init with enemy01's data and ends the opening stage transition so the enemy idles. The
 * last two tests run whole fights through PlayerRun from a save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The enemy's side of a fight: its states' exits against a stand-in player, then whole fights through the player.
public class EnemyTests
{
	// The player's side as the enemy sees it: each enemy attack meets a set outcome; the calls are recorded.
	private class FakePlayer : IPlayerController
	{
		/// <summary>
		/// Every attack gets this answer; tests set it before waiting to choose blocked, dodged or
		/// the default hit.
		/// </summary>
		public CombatEnums.AttackedResult Result = CombatEnums.AttackedResult.Hit;
		public List<EnemyAttack> Attacks = new List<EnemyAttack>();
		/// <summary>
		/// Stage indices passed to StartedStageTransition, in call order, starting with 0.
		/// </summary>
		public List<int> Stages = new List<int>();
		public int Parries;
		public bool EnemyDead;

		public CombatEnums.AttackedResult Attacked(EnemyAttack enemyAttack)
		{
			Attacks.Add(enemyAttack);
			return Result;
		}

		public void EnemyDied()
		{
			EnemyDead = true;
		}

		public void StartParry()
		{
			Parries++;
		}

		public void StartedStageTransition(int nextStageIndex)
		{
			Stages.Add(nextStageIndex);
		}

		public float GetHitPointsFactor()
		{
			return 1;
		}
	}

	private readonly FakePlayer _player = new FakePlayer();
	private readonly List<string> _events = new List<string>();
	private EnemyController _enemy;

	// enemy01 in the combat scene (its own controller off), out of its opening stage transition, in idle;
	// its events are logged by name.
	private void Fight()
	{
		// A process-wide variable, set before Begin so the engine reads the fresh folder.
		Environment.SetEnvironmentVariable("PLAYER_DATA", PlayerRun.NewPlayerData());
		EnginePlayer.Begin("combatScene");
		GameObject.Find("CombatController").SetActiveRecursively(false);
		new GameObject("Sound").AddComponent<SoundManager>();
		GameObject enemy = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("enemyPrefab", typeof(GameObject)));
		_enemy = enemy.GetComponent<EnemyController>();
		_enemy.EventIdleLoop += () => _events.Add("IdleLoop");
		_enemy.EventEnterBlockIdle += () => _events.Add("BlockIdle");
		_enemy.EventStartAttackExecution += () => _events.Add("Execution");
		_enemy.EventStartAttackOvershoot += () => _events.Add("Overshoot");
		_enemy.EventVulnerableBlock += t => _events.Add("VulnerableBlock");
		_enemy.EventVulnerableParry += t => _events.Add("VulnerableParry");
		_enemy.EventVulnerableSpecialStunLoop += () => _events.Add("StunLoop");
		_enemy.EventEnemyDied += () => _events.Add("Died");
		_enemy.EventStageChanged += (stage, data) => _events.Add("Stage" + stage);
		_enemy.Init(_player, null, (EnemyData)Resources.Load("enemy01", typeof(EnemyData)), null);
		EnginePlayer.Do("wait 0.1");
		// Ends the opening stage transition; the stage test shows the enemy doesn't attack until
		// this call.
		_enemy.PlayerFinishedStageTransition();
		EnginePlayer.Do("wait 0.1");
	}

	private static PlayerAttack Strike(float power)
	{
		PlayerAttack attack = new PlayerAttack();
		attack.AttackPower = power;
		attack.AttackDir = CombatEnums.Direction.Left;
		return attack;
	}

	[Fact]
	public void EnemyAttacksOnItsOwnThenIsVulnerable()
	{
		Fight();
		_player.Result = CombatEnums.AttackedResult.Blocked;
		EnginePlayer.Do("wait 7");
		// Two attacks come in 7 s, and StartParry is called twice.
		Assert.Equal(2, _player.Attacks.Count);
		Assert.Equal(2, _player.Parries);
		Assert.Equal(60f, _player.Attacks[0].AttackPower);
		Assert.True(_player.Attacks[1].EnemyLastAttack);
		Assert.Equal(new[] { "Stage0", "IdleLoop", "Execution", "Overshoot", "Execution", "Overshoot", "VulnerableBlock" }, _events.GetRange(0, 7));
		Assert.Equal(CombatEnums.AttackedResult.Hit, _enemy.Attacked(Strike(10)));
		// enemy01 starts at 150, so the 10-point hit leaves 140.
		Assert.Equal(140f, _enemy.CurrentHitPoints);
	}

	[Fact]
	public void StrikeOnIdleEnemyIsBlocked()
	{
		Fight();
		// On an idle enemy, both the start of a strike and its hit are blocked.
		Assert.Equal(CombatEnums.AttackedResult.Blocked, _enemy.PlayerStartedAttack(Strike(10)));
		EnginePlayer.Do("wait 0.5");
		Assert.Equal(CombatEnums.AttackedResult.Blocked, _enemy.Attacked(Strike(10)));
		Assert.Equal(150f, _enemy.CurrentHitPoints);
		Assert.Contains("BlockIdle", _events);
		Assert.Empty(_player.Attacks);
	}

	[Fact]
	public void StrikesInTheParryWindowParryTheCombo()
	{
		Fight();
		List<CombatEnums.AttackedResult> answers = new List<CombatEnums.AttackedResult>();
		_enemy.EventStartAttackExecution += () =>
		{
			answers.Add(_enemy.PlayerStartedAttack(Strike(10)));
			answers.Add(_enemy.PlayerStartedAttack(Strike(10)));
		};
		EnginePlayer.Do("wait 7");
		CombatEnums.AttackedResult parried = CombatEnums.AttackedResult.Parried, none = CombatEnums.AttackedResult.None;
		// In each execution the first strike is parried and the second gets None; two executions
		// give the four answers.
		Assert.Equal(new[] { parried, none, parried, none }, answers);
		Assert.Empty(_player.Attacks);
		Assert.Contains("VulnerableParry", _events);
		Assert.Equal(CombatEnums.AttackedResult.Hit, _enemy.Attacked(Strike(10)));
	}

	[Fact]
	public void DodgedAttackSlowsTheFightForAWhile()
	{
		Fight();
		_player.Result = CombatEnums.AttackedResult.Dodged;
		float scale = 1;
		_enemy.EventStartAttackOvershoot += () => scale = Time.timeScale;
		EnginePlayer.Do("wait 4");
		// The overshoot after the dodged attack runs at a time scale of 0.4, and by 4 s the scale
		// is back to 1.
		Assert.Equal(0.4f, scale);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void StageChangesAtItsHitPointsThreshold()
	{
		Fight();
		// Losing 74 of 150 keeps stage 0; the 75th point reaches the threshold at half the hit
		// points and starts stage 1.
		_enemy.ReduceHitPoints(74);
		Assert.DoesNotContain("Stage1", _events);
		_enemy.ReduceHitPoints(1);
		Assert.Contains("Stage1", _events);
		Assert.Equal(new[] { 0, 1 }, _player.Stages);
		// Through the stage transition, the enemy makes no attacks until the player finishes it.
		EnginePlayer.Do("wait 5");
		Assert.Empty(_player.Attacks);
		_enemy.PlayerFinishedStageTransition();
		EnginePlayer.Do("wait 3");
		Assert.NotEmpty(_player.Attacks);
	}

	[Fact]
	public void EnemyDiesAtZeroHitPoints()
	{
		Fight();
		_enemy.SetVorpalWeapon(true, ItemWeapon.WeaponTypes.Sword);
		// 149.5 of 150 leaves 0.5, which the test expects to count as dead.
		_enemy.ReduceHitPoints(149.5f);
		Assert.False(_enemy.IsEnemyAlive());
		Assert.True(_player.EnemyDead);
		Assert.Contains("Died", _events);
		EnginePlayer.Do("wait 5");
		Assert.Equal(CombatEnums.AttackedResult.None, _enemy.Attacked(Strike(10)));
		Assert.Empty(_player.Attacks);
		// With the vorpal sword set, the death takes the head off.
		Assert.Equal("pos_goreHeadLost", _enemy.EnemyModelSpawner.ModelHeadInstance.transform.parent.name);
	}

	[Fact]
	public void EnemyWinsWhenThePlayerDies()
	{
		Fight();
		_enemy.PlayerDied();
		EnginePlayer.Do("wait 8");
		Assert.True(_enemy.IsVictorious);
		Assert.Empty(_player.Attacks);
		Assert.Equal(CombatEnums.AttackedResult.None, _enemy.PlayerStartedAttack(Strike(10)));
	}

	[Fact]
	public void SpecialAttackStunsTheEnemyUntilItMayRecover()
	{
		Fight();
		_enemy.PlayerStartedSpecialAttack(CombatEnums.SpecialAttackType.Level1);
		Assert.Equal(CombatEnums.AttackedResult.None, _enemy.Attacked(Strike(10)));
		// The special's 20 points plus the stunned hit of 10 bring 150 to 120.
		_enemy.PlayerSpecialAttackApplyDamage(Strike(20));
		_enemy.CanExitSpecialAttackStunIdle = false;
		_enemy.PlayerFinishedSpecialAttack();
		Assert.Contains("StunLoop", _events);
		EnginePlayer.Do("wait 3");
		Assert.Equal(CombatEnums.AttackedResult.Hit, _enemy.Attacked(Strike(10)));
		Assert.Equal(120f, _enemy.CurrentHitPoints);
		_enemy.CanExitSpecialAttackStunIdle = true;
		EnginePlayer.Do("wait 0.1");
		// Once let out of the stun, the idle enemy blocks again.
		Assert.Equal(CombatEnums.AttackedResult.Blocked, _enemy.Attacked(Strike(10)));
	}

	// Through the player, from a save in the second tournament's second fight (enemy02), the player's HP as given.
	private static string PlayerFight(int playerHp, string commands)
	{
		string data = PlayerRun.NewPlayerData();
		SaveTests.WriteInTournamentSave(data);
		SaveTests.ChangeSave(data, root => SaveTests.Profile(root)["CurrentHP"] = playerHp);
		return PlayerRun.Run("wait 6\ntap Fight\nwait 6\n" + commands, data);
	}

	[Fact]
	public void WithoutInputTheEnemyWinsTheFight()
	{
		string log = PlayerFight(200, "wait 10\nlook\n");
		// Each enemy02 hit takes 80, so 200 HP goes to 120, then 40, and then the fight is lost.
		Assert.Contains("Flurry event: PlayerReduceHitPoints {Amount=80}", log);
		Assert.Contains("Flurry event: PlayerLost", log);
		Assert.DoesNotContain("Flurry event: PlayerVictory", log);
	}

	[Fact]
	public void StrikesInTheOpeningsWinTheFight()
	{
		System.Text.StringBuilder commands = new System.Text.StringBuilder();
		for (int i = 0; i < 50; i++)
		{
			// 50 swipes 0.3 s apart give about 15 s of strikes, from the full 950 HP.
			commands.Append("swipe right\nwait 0.3\n");
		}
		string log = PlayerFight(950, commands.ToString());
		Assert.Contains("Flurry event: PlayerVictory", log);
	}
}
