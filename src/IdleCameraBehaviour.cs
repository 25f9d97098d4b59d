/*
 * Sways a camera with a sine wave. Start picks a period by config and restarts the clock, each
 * Update adds the amplitudes times the wave to the local transform, and StopBehaviour halts it
 * until Start runs again.
 */
using UnityEngine;

/// <summary>
/// A slow sway of the camera around its pose.
/// </summary>
[System.Serializable]
public class IdleCameraBehaviour
{
	public enum IdleConfig
	{
		SLOW
	}

	// Indexed by IdleConfig.
	[SerializeField] private float[] _periods = { 6 };
	[SerializeField] private Vector3 _positionAmplitude = new Vector3(0.03f, 0.02f, 0);
	[SerializeField] private Vector3 _rotationAmplitude = new Vector3(0.4f, 0.6f, 0);

	private float _period;
	private float _time;
	private bool _active;

	public void Start(IdleConfig id)
	{
		_period = _periods[(int)id];
		_time = 0;
		_active = true;
	}

	public void Update(CameraTransform localTransform, CameraTransform globalTransform)
	{
		if (!_active)
		{
			return;
		}
		_time += Time.deltaTime;
		// With the 6-second default period, the wave peaks at 1 at 1.5 seconds, adding (0.03,
		// 0.02, 0) to the position.
		float wave = Mathf.Sin(2 * Mathf.PI * _time / _period);
		localTransform.Position += _positionAmplitude * wave;
		localTransform.Rotation += _rotationAmplitude * wave;
	}

	public void StopBehaviour()
	{
		_active = false;
	}
}
