/*
 * Runs the guard as four phases on _time, which restarts at each phase change, while _blockTime
 * counts the whole guard after the stance-in. A strike sends any phase to Damage, which returns to
 * Idle after the damage clip. Only Idle checks the block time, and then ExitBlock picks an attack
 * or the stance-out.
 */
using UnityEngine;

/// <summary>
/// The opponent raises its guard and holds it for its block time, however the player strikes; then it
/// counter-attacks when allowed, or lowers the guard and goes back to idle.
/// </summary>
public class EnemyStateBlock : EnemyController.EnemyState
{
	private enum Phase
	{
		StanceIn,
		Idle,
		Damage,
		StanceOut
	}

	private Phase _phase;
	private float _time;
	private float _blockTime;

	private EnemyFightStyleData FightStyle
	{
		get { return _owner.EnemyDataWrapper.EnemyFightStyle; }
	}

	public override void OnEnterState()
	{
		_phase = Phase.StanceIn;
		_time = 0;
		_blockTime = 0;
		_owner.AnimationWrapper.CrossFade(FightStyle.EnemyStateBlock.AnimBlockStanceIn, FightStyle.EnemyStateCrossFade.IdleToBlockTime, WrapMode.Once);
		_owner.SoundController.OnRaiseShield();
	}

	public override void Update()
	{
		EnemyFightStyleData.EnemyStateBlockData blockData = FightStyle.EnemyStateBlock;
		_time += Time.deltaTime;
		if (_phase != Phase.StanceIn)
		{
			// Keeps running through Damage, so strikes don't lengthen the guard; if it runs out
			// during the damage clip, the exit waits for the return to Idle.
			_blockTime += Time.deltaTime;
		}
		switch (_phase)
		{
			case Phase.StanceIn:
				if (_time >= blockData.AnimStanceInTime)
				{
					_phase = Phase.Idle;
					_owner.AnimationWrapper.Play(blockData.AnimBlockIdle, WrapMode.Loop);
					_owner.RaiseEventEnterBlockIdle();
				}
				break;
			case Phase.Damage:
				if (_time >= blockData.AnimDamageTime)
				{
					_phase = Phase.Idle;
					_owner.AnimationWrapper.Play(blockData.AnimBlockIdle, WrapMode.Loop);
				}
				break;
			case Phase.Idle:
				if (_blockTime >= blockData.BlockIdleTime)
				{
					ExitBlock(blockData);
				}
				break;
			case Phase.StanceOut:
				if (_time >= blockData.AnimStanceOutTime)
				{
					_fsm.SetNextState(_owner.StateIdle);
				}
				break;
		}
	}

	private void ExitBlock(EnemyFightStyleData.EnemyStateBlockData blockData)
	{
		if (_owner.CanExitIdleToAttack)
		{
			_owner.RaiseEventSelectNextCombo();
			_fsm.SetNextState(_owner.StateAttack);
		}
		else
		{
			_phase = Phase.StanceOut;
			_time = 0;
			_owner.AnimationWrapper.CrossFade(blockData.AnimBlockStanceOut, FightStyle.EnemyStateCrossFade.BlockIdleToBlockStanceOutTime, WrapMode.Once);
		}
	}

	public override CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
	{
		// Starting a strike changes nothing here; the reaction comes in Attacked.
		return CombatEnums.AttackedResult.Blocked;
	}

	public override CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
	{
		// This applies in StanceOut too: the guard goes back through Damage to Idle, where the
		// spent block time calls ExitBlock again.
		_phase = Phase.Damage;
		_time = 0;
		_owner.AnimationWrapper.CrossFade(FightStyle.EnemyStateBlock.AnimBlockDamage, FightStyle.EnemyStateCrossFade.BlockDamageTime, WrapMode.Once);
		_owner.SoundController.OnBlock();
		_owner.EffectsController.SparkOnEnemy(playerAttack.Angle, playerAttack.AttackDir);
		return CombatEnums.AttackedResult.Blocked;
	}
}
