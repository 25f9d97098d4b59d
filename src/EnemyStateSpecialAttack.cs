/*
 * Follows the player's special attack through three calls: PlayerStartedSpecialAttack records its
 * level, PlayerSpecialAttackApplyDamage deals the damage, and PlayerFinishedSpecialAttack starts
 * the stun. Update does nothing until the stun starts. While stunned, the opponent loops the
 * vulnerable state's damage idle clip and uses that state's hit effect and damage texture.
 */
using UnityEngine;

/// <summary>
/// The player's special attack: the opponent takes its damage, then stays stunned, open to strikes, for
/// the stage's time of that special's level; it recovers only when allowed.
/// </summary>
public class EnemyStateSpecialAttack : EnemyController.EnemyState
{
	private CombatEnums.SpecialAttackType _specialAttackType;
	private bool _stunned;
	private float _time;
	/// <summary>
	/// Reset when the stun starts, not on entry, since only the stunned Update reads it.
	/// </summary>
	private float _loopTime;

	public override void OnEnterState()
	{
		_stunned = false;
		_time = 0;
		_owner.AnimationWrapper.Play(_owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateSpecialAttack.AnimSpecialAttack, WrapMode.Once);
	}

	public override void Update()
	{
		if (!_stunned)
		{
			return;
		}
		float loop = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateVulnerable.DamageIdleAnimTime;
		_time += Time.deltaTime;
		_loopTime += Time.deltaTime;
		if (_loopTime >= loop)
		{
			_loopTime -= loop;
			// Raised once per loop of the damage idle clip, and once more when the stun starts.
			_owner.RaiseEventVulnerableSpecialStunLoop();
		}
		// Both must hold: past the stun time but not allowed to leave, the opponent stays stunned
		// and open to strikes.
		if (_time >= StunTime() && _owner.CanExitSpecialAttackStunIdle)
		{
			_fsm.SetNextState(_owner.StateIdle);
		}
	}

	public override void PlayerStartedSpecialAttack(CombatEnums.SpecialAttackType specialAttackType)
	{
		_specialAttackType = specialAttackType;
	}

	public override void PlayerSpecialAttackApplyDamage(PlayerAttack playerAttack)
	{
		_owner.SoundController.OnDamage(CombatEnums.AttackType.Strong);
		_owner.EffectsController.SpecialAttackDamage(90f, CombatEnums.SpecialCameraPosition.Center);
		_owner.ReduceHitPoints(playerAttack.AttackPower, CombatEnums.AttackType.Strong);
		_owner.StateVulnerable.SetDamageTexture();
	}

	public override void PlayerFinishedSpecialAttack()
	{
		_stunned = true;
		_time = 0;
		_loopTime = 0;
		_owner.AnimationWrapper.Play(_owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateVulnerable.AnimDamageIdle, WrapMode.Loop);
		_owner.EffectsController.SpecialAttackStun(90f);
		_owner.RaiseEventVulnerableSpecialStunLoop();
	}

	// Stunned, strikes land as in the vulnerable state.
	public override CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
	{
		if (!_stunned)
		{
			// Before the stun, strikes do nothing.
			return CombatEnums.AttackedResult.None;
		}
		_owner.SoundController.OnDamage(playerAttack.AttackType);
		_owner.StateVulnerable.HitEffect(playerAttack);
		_owner.ReduceHitPoints(playerAttack.AttackPower, playerAttack.AttackType);
		_owner.StateVulnerable.SetDamageTexture();
		return CombatEnums.AttackedResult.Hit;
	}

	private float StunTime()
	{
		EnemyData.EnemyStageVariationData stage = _owner.EnemyDataWrapper.EnemyStageVariation[_owner.CurrentStage];
		// Level1 uses the damage time, Level2 the stun time, and any other level the
		// stun-and-damage time.
		switch (_specialAttackType)
		{
			case CombatEnums.SpecialAttackType.Level1:
				return stage.VulnerableSpecialAttackDamageTime;
			case CombatEnums.SpecialAttackType.Level2:
				return stage.VulnerableSpecialAttackStunTime;
			default:
				return stage.VulnerableSpecialAttackStunAndDamageTime;
		}
	}
}
