/*
 * Runs an opponent's combo as three phases on one clock, _time, which advances with the opponent's
 * animation time scale, so an opponent-only slowdown stretches the attack too. OnEnterState picks
 * a combo. After the stance-in, UpdateAttack fires each step of the current attack once, guarded
 * by flags that StartAttack clears. NextAttack then starts the next attack or hands over to the
 * vulnerable state. Player strikes come in through PlayerStartedAttack and Attacked, which can
 * switch to the Parry phase, and slowdowns count down in real seconds at the start of each Update.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The opponent runs a combo of the stage. Each attack prepares, executes (the parry window opens, then
/// the hit reaches the player), overshoots and blends into the next; after the last one the opponent is
/// vulnerable. Its weapon bleeds by the hits it lands, as the violence setting allows.
/// </summary>
public class EnemyStateAttack : EnemyController.EnemyState
{
	/// <summary>
	/// StanceIn waits before the first attack, Attack covers one attack from preparation to the end
	/// of its blend, and Parry waits out the parry clip after a parry.
	/// </summary>
	private enum Phase
	{
		StanceIn,
		Attack,
		Parry
	}

	private EnemyComboData _combo;
	private int _attackIndex;
	private Phase _phase;
	private float _time;
	/// <summary>
	/// One-shot flags: each lets one step of UpdateAttack fire once per attack, and StartAttack
	/// clears them all.
	/// </summary>
	private bool _parryChecked;
	/// <summary>
	/// Open from the attack's parry window start until its hit or a parry; while it is open, any
	/// player strike parries.
	/// </summary>
	private bool _parryWindow;
	private bool _execution;
	private bool _hitDone;
	private bool _overshoot;
	private bool _blend;
	private bool _perfect;
	private CombatEnums.AttackedResult _lastResult;
	/// <summary>
	/// Countdowns in real seconds: _slowdownAllTime for the whole game's slowdown and
	/// _slowdownEnemyTime for the opponent's, both at _slowdownRate.
	/// </summary>
	private float _slowdownAllTime;
	private float _slowdownEnemyTime;
	private float _slowdownRate;
	/// <summary>
	/// Not reset on entering the state, so it keeps counting across combos: the first hit picks
	/// BloodTexture0 and every later one BloodTexture1.
	/// </summary>
	private int _hitsOnPlayer;

	/// <summary>
	/// Found once, on the first entry where the right hand model exists; _cleanTexture keeps its
	/// texture for ClearDamageTexture.
	/// </summary>
	private Renderer _damageRenderer;
	private Texture _cleanTexture;
	private Texture2D _damageTexture;

	// How the combo ended, for the vulnerable state: no hit on the player, and the last attack's outcome.
	public bool Perfect
	{
		get { return _perfect; }
	}

	public CombatEnums.AttackedResult LastResult
	{
		get { return _lastResult; }
	}

	private EnemyAttackInterpolatorData CurrentAttack
	{
		get { return _combo.ComboAttacks[_attackIndex]; }
	}

	private float Difficulty
	{
		get { return _owner.EnemyDataWrapper.EnemyStageVariation[_owner.CurrentStage].Difficulty; }
	}

	private EnemyFightStyleData FightStyle
	{
		get { return _owner.EnemyDataWrapper.EnemyFightStyle; }
	}

	public override void OnEnterState()
	{
		if (_damageRenderer == null && _owner.EnemyModelSpawner.ModelRightHandInstance != null)
		{
			_damageRenderer = _owner.EnemyModelSpawner.ModelRightHandInstance.GetComponentInChildren<Renderer>();
			if (_damageRenderer != null)
			{
				_cleanTexture = _damageRenderer.material.mainTexture;
			}
		}
		_combo = SelectCombo();
		_attackIndex = 0;
		// Cleared here as well as in StartAttack because Attacked reads them during the stance-in,
		// where a stale value would parry the strike or pass it to the vulnerable state.
		_hitDone = false;
		_parryWindow = false;
		_perfect = true;
		_lastResult = CombatEnums.AttackedResult.None;
		_phase = Phase.StanceIn;
		_time = 0;
		_owner.AnimationWrapper.CrossFade(FightStyle.EnemyStateAttack.AnimAttackStanceIn, FightStyle.EnemyStateCrossFade.IdleToAttackTime, WrapMode.Once);
	}

	public override void OnExitState()
	{
		_owner.RightWeaponTrail.DisableEffect();
		_owner.LeftWeaponTrail.DisableEffect();
		// Time.timeScale is restored only while this state's game-wide slowdown is still running;
		// without this, leaving mid-slowdown would keep the whole game slow.
		if (_slowdownAllTime > 0)
		{
			Time.timeScale = 1;
		}
		_slowdownAllTime = 0;
		_slowdownEnemyTime = 0;
		_owner.AnimationWrapper.TimeScale = 1;
	}

	public override void Update()
	{
		UpdateSlowdown();
		// Time.deltaTime already carries the game-wide time scale, and the animation scale adds
		// the opponent-only one: at an opponent rate of 0.25, a 0.016 s frame advances the clock
		// 0.004 s.
		_time += Time.deltaTime * _owner.AnimationWrapper.TimeScale;
		switch (_phase)
		{
			case Phase.StanceIn:
				if (_time >= FightStyle.EnemyStateAttack.AttackStanceInTime)
				{
					StartAttack(0);
				}
				break;
			case Phase.Attack:
				UpdateAttack();
				break;
			case Phase.Parry:
				if (_time >= (IsEnemyLastAttack() ? FightStyle.EnemyStateAttack.AnimLastParryTime : FightStyle.EnemyStateAttack.AnimMiddleParryTime))
				{
					NextAttack();
				}
				break;
		}
	}

	// Preparation, execution, overshoot and blend follow each other on one clock from the attack's start.
	private void UpdateAttack()
	{
		// All thresholds are times from the attack's start. With preparation 0.5, execution 0.3,
		// damage at 0.2 into execution, overshoot 0.2 and blend 0.4, the hit lands at 0.7, the
		// overshoot starts at 0.8, the blend at 1.0 and the next attack at 1.4.
		EnemyAttackInterpolatorData attack = CurrentAttack;
		float difficulty = Difficulty;
		float preparation = attack.GetPreparationTime(difficulty);
		float execution = preparation + attack.GetExecutionTime(difficulty);
		// Checked on its own, so the window may open before or after the preparation ends; an
		// attack that can't be parried never opens it.
		if (!_parryChecked && _time >= attack.GetParryWindowStart(difficulty))
		{
			_parryChecked = true;
			if (attack.GetPlayerCanParry())
			{
				_parryWindow = true;
				_owner.PlayerController.StartParry();
			}
		}
		if (!_execution && _time >= preparation)
		{
			_execution = true;
			_owner.AnimationWrapper.Play(attack.GetAnimExecution(), WrapMode.Once);
			if (attack.GetEnableRightTrailFx())
			{
				_owner.RightWeaponTrail.EnableEffect();
			}
			if (attack.GetEnableLeftTrailFx())
			{
				_owner.LeftWeaponTrail.EnableEffect();
			}
			if (attack.GetAttackType() == CombatEnums.AttackType.Strong)
			{
				_owner.SoundController.OnStrongAttack();
			}
			else
			{
				_owner.SoundController.OnWeakAttack();
			}
			_owner.RaiseEventStartAttackExecution();
		}
		// HitPlayer may end this attack early: a parry moves the phase to Parry, and then, or when
		// the owner reports victory, the remaining steps are skipped.
		if (!_hitDone && _time >= preparation + attack.GetDamageTimeInExecution(difficulty))
		{
			HitPlayer(attack);
			if (_owner.IsVictorious || _phase != Phase.Attack)
			{
				return;
			}
		}
		if (!_overshoot && _time >= execution)
		{
			_overshoot = true;
			_owner.RightWeaponTrail.DisableEffect();
			_owner.LeftWeaponTrail.DisableEffect();
			_owner.AnimationWrapper.Play(attack.GetAnimOvershoot(), WrapMode.Once);
			_owner.RaiseEventStartAttackOvershoot();
		}
		if (!_blend && _time >= execution + attack.GetOvershootTime(difficulty))
		{
			_blend = true;
			// The percentage shortens only the crossfade; the attack still waits its full blend
			// time before NextAttack.
			float blendPercentage = IsEnemyLastAttack() ? FightStyle.EnemyStateCrossFade.LastAttackBlendPercentage : FightStyle.EnemyStateCrossFade.MiddleAttackBlendPercentage;
			_owner.AnimationWrapper.CrossFade(attack.GetAnimBlend(), attack.GetBlendTime(difficulty) * blendPercentage, WrapMode.Once);
			_owner.RaiseEventStartAttackBlend();
		}
		if (_time >= execution + attack.GetOvershootTime(difficulty) + attack.GetBlendTime(difficulty))
		{
			NextAttack();
		}
	}

	private void StartAttack(int index)
	{
		_attackIndex = index;
		_phase = Phase.Attack;
		_time = 0;
		_parryChecked = false;
		_parryWindow = false;
		_execution = false;
		_hitDone = false;
		_overshoot = false;
		_blend = false;
		if (index == 0)
		{
			_owner.AnimationWrapper.CrossFade(CurrentAttack.GetAnimPreparation(), FightStyle.EnemyStateCrossFade.AttackStanceInToAttackTime, WrapMode.Once);
		}
		else
		{
			_owner.AnimationWrapper.Play(CurrentAttack.GetAnimPreparation(), WrapMode.Once);
		}
		_owner.RaiseEventStartAttackPreparation();
	}

	private void NextAttack()
	{
		if (IsEnemyLastAttack())
		{
			_fsm.SetNextState(_owner.StateVulnerable);
		}
		else
		{
			StartAttack(_attackIndex + 1);
		}
	}

	private void HitPlayer(EnemyAttackInterpolatorData attack)
	{
		_hitDone = true;
		_parryWindow = false;
		EnemyData.EnemyStatsData stats = _owner.EnemyDataWrapper.EnemyStats;
		bool strong = attack.GetAttackType() == CombatEnums.AttackType.Strong;
		EnemyAttack enemyAttack = new EnemyAttack();
		enemyAttack.AttackPower = (strong ? stats.AttackPowerStrong : stats.AttackPowerWeak) + _owner.AdditionalDamage;
		enemyAttack.StaminaDrain = strong ? stats.StaminaDrainStrong : stats.StaminaDrainWeak;
		enemyAttack.PlayerCanBlock = attack.GetPlayerCanBlock();
		enemyAttack.PlayerCanDodge = attack.GetPlayerCanDodge();
		enemyAttack.PlayerCanParry = attack.GetPlayerCanParry();
		enemyAttack.PlayerCanMiss = attack.GetPlayerCanMiss();
		enemyAttack.EnemyLastAttack = IsEnemyLastAttack();
		enemyAttack.AttackType = attack.GetAttackType();
		enemyAttack.AttackDir = attack.GetAttackDir();
		_lastResult = _owner.PlayerController.Attacked(enemyAttack);
		switch (_lastResult)
		{
			case CombatEnums.AttackedResult.Hit:
				_perfect = false;
				_hitsOnPlayer++;
				// The blood texture is chosen even with violence off, so a later
				// ReEvalDamageTexture call can show it.
				_damageTexture = _hitsOnPlayer > 1 ? FightStyle.EnemyStateAttack.BloodTexture1 : FightStyle.EnemyStateAttack.BloodTexture0;
				if (SettingsManager.Instance.ViolenceEnabled)
				{
					ReEvalDamageTexture();
				}
				break;
			case CombatEnums.AttackedResult.Dodged:
				EnemyFightStyleData.EnemyStateAttackData attackData = FightStyle.EnemyStateAttack;
				StartSlowdown(attackData.AttackDodgeSlowdownRate, attackData.AttackDodgeSlowdownAllTime, attackData.AttackDodgeSlowdownEnemyTime);
				break;
			// The player's side can report a parry here too, although this state's own parry
			// window was closed just before the call.
			case CombatEnums.AttackedResult.Parried:
				Parried(enemyAttack.AttackDir);
				break;
		}
	}

	// A strike in the parry window parries the attack; one after the last attack's hit or parry meets the opening;
	// another scratches the opponent where the attack lets the player miss.
	public override CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
	{
		// Once the last attack's hit or parry is done, SetState switches at once and the strike is
		// handed to the vulnerable state in the same call.
		if (_hitDone && IsEnemyLastAttack())
		{
			_fsm.SetState(_owner.StateVulnerable);
			return _owner.StateVulnerable.Attacked(playerAttack);
		}
		CombatEnums.AttackedResult result = PlayerStartedAttack(playerAttack);
		// Outside the parry window, a strike in the Attack phase scratches only on attacks that
		// allow a miss; in StanceIn or Parry it returns None.
		if (result == CombatEnums.AttackedResult.None && _phase == Phase.Attack && CurrentAttack.GetPlayerCanMiss())
		{
			_owner.EffectsController.Scratch(playerAttack.Angle, playerAttack.AttackDir);
			return CombatEnums.AttackedResult.Missed;
		}
		return result;
	}

	public override CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
	{
		if (_phase == Phase.Attack && _parryWindow)
		{
			_lastResult = CombatEnums.AttackedResult.Parried;
			_owner.EffectsController.Parry(playerAttack.Angle, playerAttack.AttackDir);
			Parried(playerAttack.AttackDir);
			return CombatEnums.AttackedResult.Parried;
		}
		return CombatEnums.AttackedResult.None;
	}

	private void Parried(CombatEnums.Direction direction)
	{
		EnemyFightStyleData.EnemyStateAttackData attackData = FightStyle.EnemyStateAttack;
		// Setting _hitDone sends a later strike on the last attack to the vulnerable state; the
		// Parry phase, clocked from zero, replaces the rest of the attack.
		_hitDone = true;
		_parryWindow = false;
		_phase = Phase.Parry;
		_time = 0;
		_owner.RightWeaponTrail.DisableEffect();
		_owner.LeftWeaponTrail.DisableEffect();
		AnimationClip clip = IsEnemyLastAttack() ? attackData.AnimParryBreak : ParryClip(direction);
		// The crossfade lasts the attack's parry time scaled by the percentage, for example 0.5 ×
		// 0.4 s = 0.2 s.
		_owner.AnimationWrapper.CrossFade(clip, FightStyle.EnemyStateCrossFade.AttackParryPercentage * CurrentAttack.GetParryTime(), WrapMode.Once);
		StartSlowdown(attackData.AttackParrySlowdownRate, attackData.AttackParrySlowdownAllTime, 0);
	}

	// The parry clip of the strike's direction, weak or strong as the attack; the attack's own without one.
	private AnimationClip ParryClip(CombatEnums.Direction direction)
	{
		EnemyFightStyleData.EnemyStateAttackData attackData = FightStyle.EnemyStateAttack;
		if (direction == CombatEnums.Direction.None)
		{
			return CurrentAttack.GetAnimParry();
		}
		// Both arrays run clockwise from Up and are indexed by the direction's integer value, so
		// the Direction values must follow this order from 0.
		AnimationClip[] clips = CurrentAttack.GetAttackType() == CombatEnums.AttackType.Strong
			? new AnimationClip[] { attackData.AnimParryStrongUp, attackData.AnimParryStrongUpRight, attackData.AnimParryStrongRight, attackData.AnimParryStrongDownRight, attackData.AnimParryStrongDown, attackData.AnimParryStrongDownLeft, attackData.AnimParryStrongLeft, attackData.AnimParryStrongUpLeft }
			: new AnimationClip[] { attackData.AnimParryWeakUp, attackData.AnimParryWeakUpRight, attackData.AnimParryWeakRight, attackData.AnimParryWeakDownRight, attackData.AnimParryWeakDown, attackData.AnimParryWeakDownLeft, attackData.AnimParryWeakLeft, attackData.AnimParryWeakUpLeft };
		return clips[(int)direction];
	}

	// The whole fight slows for allTime, and the opponent alone until enemyTime, both in real seconds.
	private void StartSlowdown(float rate, float allTime, float enemyTime)
	{
		_slowdownRate = rate;
		_slowdownAllTime = allTime;
		_slowdownEnemyTime = enemyTime;
		if (allTime > 0)
		{
			Time.timeScale = rate;
			_owner.SoundController.OnSlowDown();
		}
	}

	private void UpdateSlowdown()
	{
		// Dividing by the time scale recovers unscaled seconds, for example 0.004 s at scale 0.25
		// gives 0.016 s; a zero scale counts nothing and avoids dividing by zero.
		float realTime = Time.timeScale > 0 ? Time.deltaTime / Time.timeScale : 0;
		if (_slowdownAllTime > 0)
		{
			_slowdownAllTime -= realTime;
			if (_slowdownAllTime <= 0)
			{
				Time.timeScale = 1;
			}
		}
		_slowdownEnemyTime -= realTime;
		// The opponent-only rate applies once the game-wide slowdown is over, and enemyTime counts
		// from the start: with allTime 0.3, enemyTime 0.5 and rate 0.2, the game runs at 0.2 for
		// 0.3 s, then the opponent alone for 0.2 s more.
		_owner.AnimationWrapper.TimeScale = (_slowdownAllTime <= 0 && _slowdownEnemyTime > 0) ? _slowdownRate : 1;
	}

	public override bool IsEnemyLastAttack()
	{
		return _combo != null && _attackIndex == _combo.ComboAttacks.Length - 1;
	}

	// For debugging: the stage's combo at that index, from its first attack.
	public void OverrideSelectedCombo(int comboIndex)
	{
		_combo = _owner.EnemyDataWrapper.EnemyStageVariation[_owner.CurrentStage].EnemyStage.StageCombos[comboIndex];
		StartAttack(0);
	}

	// A kind by the stage's odds, then one combo of that kind; any combo when the stage has none of it.
	private EnemyComboData SelectCombo()
	{
		EnemyStageData stage = _owner.EnemyDataWrapper.EnemyStageVariation[_owner.CurrentStage].EnemyStage;
		// The roll is scaled by the sum, so the probabilities need not add up to 1: with 0.6, 0.3
		// and 0.1, a roll of 0.75 picks Uncommon. Rare takes every roll past the other two,
		// including all rolls when all three are 0.
		float roll = Random.value * (stage.CommonComboProbability + stage.UncommonComboProbability + stage.RareComboProbability);
		CombatEnums.EnemyComboType type = CombatEnums.EnemyComboType.Rare;
		if (roll < stage.CommonComboProbability)
		{
			type = CombatEnums.EnemyComboType.Common;
		}
		else if (roll < stage.CommonComboProbability + stage.UncommonComboProbability)
		{
			type = CombatEnums.EnemyComboType.Uncommon;
		}
		List<EnemyComboData> combos = new List<EnemyComboData>();
		foreach (EnemyComboData combo in stage.StageCombos)
		{
			if (combo.ComboType == type)
			{
				combos.Add(combo);
			}
		}
		if (combos.Count == 0)
		{
			combos.AddRange(stage.StageCombos);
		}
		return combos[Random.Range(0, combos.Count)];
	}

	public void ClearDamageTexture()
	{
		if (_damageRenderer != null)
		{
			_damageRenderer.material.mainTexture = _cleanTexture;
		}
	}

	public void ReEvalDamageTexture()
	{
		// Nothing changes until a hit has chosen a blood texture.
		if (_damageRenderer != null && _damageTexture != null)
		{
			_damageRenderer.material.mainTexture = _damageTexture;
		}
	}
}
