/*
 * Each LateUpdate first advances any pending move, easing position linearly and rotation by slerp
 * along the interpolation's progress clamped to 0..1. It then composes the final pose and maps it
 * through GlobalOffset when one is set. A move started during another begins from wherever the
 * camera currently is.
 */
using UnityEngine;

/// <summary>
/// Places the camera at GlobalTransform, plus the LocalTransform offset the camera behaviours write each frame,
/// both relative to GlobalOffset. GlobalTransform is set at once or eased towards a target.
/// </summary>
public class CameraController : MonoBehaviour
{
	private Transform _globalOffset;
	private CameraTransform _localTransform = new CameraTransform();
	private CameraTransform _globalTransform = new CameraTransform();

	private CameraTransform _moveFrom;
	private CameraTransform _moveTo;
	private Interpolation _interpolation;

	public Transform GlobalOffset
	{
		set { _globalOffset = value; }
	}

	public CameraTransform LocalTransform
	{
		get { return _localTransform; }
	}

	public CameraTransform GlobalTransform
	{
		get { return _globalTransform; }
	}

	// A stage may have no start camera (CombatController jumps to StageCameraFrom unchecked).
	public void JumpToTransform(CameraTransform target)
	{
		if (target == null)
		{
			return;
		}
		// Cancels any pending move, so the next LateUpdate does not keep easing away from the
		// jumped pose.
		_moveTo = null;
		_globalTransform.Position = target.Position;
		_globalTransform.Rotation = target.Rotation;
		_globalTransform.PlayerScreenPosition = target.PlayerScreenPosition;
	}

	public void MoveToTransform(CameraTransform target, Interpolation interpolation)
	{
		// A fresh copy, because LateUpdate overwrites _globalTransform during the move.
		_moveFrom = new CameraTransform();
		_moveFrom.Position = _globalTransform.Position;
		_moveFrom.Rotation = _globalTransform.Rotation;
		_moveTo = target;
		// The player's screen side changes when the move starts, not when it arrives.
		_globalTransform.PlayerScreenPosition = target.PlayerScreenPosition;
		_interpolation = interpolation;
		// Restarts the interpolation's clock, so progress counts from this call.
		_interpolation.Reset();
	}

	private void LateUpdate()
	{
		if (_moveTo != null)
		{
			float t = Mathf.Clamp01(_interpolation.Current());
			_globalTransform.Position = Vector3.Lerp(_moveFrom.Position, _moveTo.Position, t);
			_globalTransform.Rotation = Quaternion.Slerp(Quaternion.Euler(_moveFrom.Rotation), Quaternion.Euler(_moveTo.Rotation), t).eulerAngles;
			if (t >= 1)
			{
				// Later frames hold the last pose written, which is the target.
				_moveTo = null;
			}
		}

		Quaternion globalRotation = Quaternion.Euler(_globalTransform.Rotation);
		// The local offset is rotated into the global frame, so a local Position of (0,0,-0.1)
		// always moves the camera back along its own viewing axis.
		Vector3 position = _globalTransform.Position + globalRotation * _localTransform.Position;
		Quaternion rotation = globalRotation * Quaternion.Euler(_localTransform.Rotation);
		if (_globalOffset != null)
		{
			position = _globalOffset.TransformPoint(position);
			rotation = _globalOffset.rotation * rotation;
		}
		transform.position = position;
		transform.rotation = rotation;
	}
}
