using UnityEngine;

/// <summary>
/// The opponent plays the new stage's transition clip, then idles until the player's side of the transition ends.
/// </summary>
public class EnemyStateStageTransition : EnemyController.EnemyState
{
	private float _time;
	private bool _idle;

	public override void OnEnterState()
	{
		_time = 0;
		_idle = false;
		_owner.AnimationWrapper.Play(_owner.EnemyDataWrapper.EnemyStageVariation[_owner.CurrentStage].AnimStageTransition, WrapMode.Once);
	}

	public override void Update()
	{
		_time += Time.deltaTime;
		if (!_idle && _time >= _owner.EnemyDataWrapper.EnemyStageVariation[_owner.CurrentStage].AnimStageTransitionTime)
		{
			_idle = true;
			_owner.AnimationWrapper.Play(_owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateIdle.AnimIdle, WrapMode.Loop);
		}
	}

	public override void PlayerFinishedStageTransition()
	{
		_fsm.SetNextState(_owner.StateIdle);
	}
}
