using UnityEngine;

/// <summary>
/// The opponent raises its guard, holds the block for its block time, then lowers it and goes back to idle.
/// </summary>
public class EnemyStateBlock : EnemyController.EnemyState
{
	private enum Phase
	{
		StanceIn,
		Idle,
		StanceOut
	}

	private Phase _phase;
	private float _time;

	public override void OnEnterState()
	{
		EnemyFightStyleData fightStyle = _owner.EnemyDataWrapper.EnemyFightStyle;
		_phase = Phase.StanceIn;
		_time = 0;
		_owner.AnimationWrapper.CrossFade(fightStyle.EnemyStateBlock.AnimBlockStanceIn, fightStyle.EnemyStateCrossFade.IdleToBlockTime, WrapMode.Once);
	}

	public override void Update()
	{
		EnemyFightStyleData fightStyle = _owner.EnemyDataWrapper.EnemyFightStyle;
		EnemyFightStyleData.EnemyStateBlockData blockData = fightStyle.EnemyStateBlock;
		_time += Time.deltaTime;
		switch (_phase)
		{
			case Phase.StanceIn:
				if (_time >= blockData.AnimStanceInTime)
				{
					_phase = Phase.Idle;
					_time = 0;
					_owner.AnimationWrapper.Play(blockData.AnimBlockIdle, WrapMode.Loop);
					_owner.RaiseEventEnterBlockIdle();
				}
				break;
			case Phase.Idle:
				if (_time >= blockData.BlockIdleTime)
				{
					_phase = Phase.StanceOut;
					_time = 0;
					_owner.AnimationWrapper.CrossFade(blockData.AnimBlockStanceOut, fightStyle.EnemyStateCrossFade.BlockIdleToBlockStanceOutTime, WrapMode.Once);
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

	public override CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
	{
		throw new System.NotImplementedException();
	}
}
