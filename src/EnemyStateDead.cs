using UnityEngine;

/// <summary>
/// The opponent falls with one of its death clips, at random; the head and the blood pool follow the violence setting.
/// </summary>
public class EnemyStateDead : EnemyController.EnemyState
{
	private int _deadAnim;
	private float _time;
	private bool _fallen;

	public override void OnEnterState()
	{
		LateList<AnimationClip> animsDead = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateDead.AnimsDead;
		_deadAnim = Random.Range(0, animsDead.Length);
		_time = 0;
		_fallen = false;
		_owner.AnimationWrapper.Play(animsDead[_deadAnim], WrapMode.ClampForever);
		_owner.LoseHead();
		_owner.SoundController.OnScream();
	}

	public override void Update()
	{
		_time += Time.deltaTime;
		if (!_fallen && _time >= _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateDead.AnimDeadTimes[_deadAnim])
		{
			_fallen = true;
			if (SettingsManager.Instance.ViolenceEnabled)
			{
				_owner.EffectsController.BloodPoolOnEnemy(_owner.transform);
			}
		}
	}
}
