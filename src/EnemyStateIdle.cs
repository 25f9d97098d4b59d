using UnityEngine;

/// <summary>
/// The opponent loops its idle clip for the stage's idle time, then goes to attack when allowed; a
/// player's strike makes it block.
/// </summary>
public class EnemyStateIdle : EnemyController.EnemyState
{
	private float _time;
	private float _loopTime;

	public override void OnEnterState()
	{
		_time = 0;
		_loopTime = 0;
		_owner.AnimationWrapper.Play(_owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateIdle.AnimIdle, WrapMode.Loop);
	}

	public override void Update()
	{
		EnemyFightStyleData.EnemyStateIdleData idleData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateIdle;
		_time += Time.deltaTime;
		_loopTime += Time.deltaTime;
		if (_loopTime >= idleData.AnimIdleTime)
		{
			_loopTime -= idleData.AnimIdleTime;
			_owner.RaiseEventIdleLoop();
		}
		if (_owner.CanExitIdleToAttack && _time >= _owner.EnemyDataWrapper.EnemyStageVariation[_owner.CurrentStage].IdleStateTime)
		{
			_owner.RaiseEventSelectNextCombo();
			_fsm.SetNextState(_owner.StateAttack);
		}
	}

	public override CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
	{
		_fsm.SetNextState(_owner.StateBlock);
		return CombatEnums.AttackedResult.Blocked;
	}

	// A strike that started before the opponent was idle still meets its guard.
	public override CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
	{
		_owner.EffectsController.SparkOnEnemy(playerAttack.Angle, playerAttack.AttackDir);
		return PlayerStartedAttack(playerAttack);
	}
}
