using UnityEngine;

/// <summary>
/// The player is dead: the opponent plays its victory clip, then idles.
/// </summary>
public class EnemyStateVictory : EnemyController.EnemyState
{
	private float _time;
	private bool _idle;

	public override void OnEnterState()
	{
		_time = 0;
		_idle = false;
		_owner.AnimationWrapper.Play(_owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateVictory.AnimVictory, WrapMode.Once);
	}

	public override void Update()
	{
		EnemyFightStyleData.EnemyStateVictoryData victoryData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateVictory;
		_time += Time.deltaTime;
		if (!_idle && _time >= victoryData.AnimVictoryTime)
		{
			_idle = true;
			_owner.AnimationWrapper.Play(victoryData.IdleAnim, WrapMode.Loop);
		}
	}
}
