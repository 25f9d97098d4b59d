/*
 * Forwards fight events to the matching behaviour of the current config. Each frame it rebuilds
 * the camera's local offset by zeroing it and letting every behaviour add its part.
 * SetCameraConfig must come before any Execute call, because those use _config without a check.
 */
using UnityEngine;

/// <summary>
/// Runs the combat camera behaviours of the opponent's CombatCameraConfig on top of CameraController.
/// </summary>
public class CombatCameraController : MonoBehaviour, ICombatCamera
{
	private CameraController _cameraController;
	private CombatCameraConfig _config;
	private bool _paused;
	/// <summary>
	/// Lets other code halt the per-frame rebuild without pausing; while false, the local transform
	/// keeps its last value.
	/// </summary>
	private bool _canUpdate = true;

	public bool CanUpdate
	{
		set { _canUpdate = value; }
	}

	private void Awake()
	{
		_cameraController = GetComponent<CameraController>();
	}

	public void SetCameraConfig(CombatCameraConfig config)
	{
		_config = config;
	}

	public void ExecuteIdle(IdleCameraBehaviour.IdleConfig id)
	{
		_config.Idle.Start(id);
	}

	public void ExecuteAttack(float angle, CombatEnums.Direction direction, AttackCameraBehaviour.AttackConfig id)
	{
		_config.Attack.Start(angle, id);
	}

	public void ExecuteShake(ShakeCameraBehaviour.ShakeConfig id)
	{
		_config.Shake.Start(id);
	}

	public void ExecuteDodge(float angle, DodgeCameraBehaviour.DodgeConfig id)
	{
		_config.Dodge.Start(angle, id);
	}

	public void ExecuteDodgeBack()
	{
		_config.Dodge.Back();
	}

	public void ExecuteDamage(DamageCameraBehaiour.DamageConfig id)
	{
		_config.Damage.Start(id);
	}

	public void ExecuteSpecial(SpecialAttackCameraBehaviour.SpecialAttackConfig id)
	{
		_config.SpecialAttack.Start(id);
	}

	public void ExecuteSpecialStop()
	{
		_config.SpecialAttack.StopBehaviour();
	}

	public void Pause()
	{
		_paused = true;
	}

	public void Resume()
	{
		_paused = false;
	}

	// Also lifts a pause: a restart from the pause menu never calls Resume.
	public void Restart()
	{
		_paused = false;
		_config.Idle.StopBehaviour();
		_config.Attack.StopBehaviour();
		_config.Shake.StopBehaviour();
		_config.Dodge.StopBehaviour();
		_config.Damage.StopBehaviour();
		_config.SpecialAttack.StopBehaviour();
		// Zeroes the local offset at once, so the camera is back at its base pose before the next
		// Update.
		_cameraController.LocalTransform.Reset();
	}

	private void Update()
	{
		// No config outside a fight.
		if (_paused || !_canUpdate || _config == null)
		{
			return;
		}
		CameraTransform localTransform = _cameraController.LocalTransform;
		localTransform.Reset();
		// Idle alone also reads the global transform. The other behaviours only add to the local
		// offset, so effects that run together add up.
		_config.Idle.Update(localTransform, _cameraController.GlobalTransform);
		_config.Attack.Update(localTransform);
		_config.Shake.Update(localTransform);
		_config.Dodge.Update(localTransform);
		_config.Damage.Update(localTransform);
		_config.SpecialAttack.Update(localTransform);
	}
}
