using UnityEngine;

/// <summary>
/// The camera leans along a strike's angle and comes back.
/// </summary>
[System.Serializable]
public class AttackCameraBehaviour
{
	public enum AttackConfig
	{
		WEAK,
		STRONG
	}

	// Indexed by AttackConfig.
	[SerializeField] private float[] _distances = { 0.05f, 0.1f };
	[SerializeField] private float[] _durations = { 0.3f, 0.45f };

	private Vector3 _offset;
	private float _duration;
	private float _time;
	private bool _active;

	// The angle is in degrees, in the screen plane.
	public void Start(float angle, AttackConfig id)
	{
		float radians = angle * Mathf.Deg2Rad;
		_offset = new Vector3(Mathf.Cos(radians), Mathf.Sin(radians), 0) * _distances[(int)id];
		_duration = _durations[(int)id];
		_time = 0;
		_active = true;
	}

	public void Update(CameraTransform localTransform)
	{
		if (!_active)
		{
			return;
		}
		_time += Time.deltaTime;
		if (_time >= _duration)
		{
			_active = false;
			return;
		}
		localTransform.Position += _offset * Mathf.Sin(Mathf.PI * _time / _duration);
	}

	public void StopBehaviour()
	{
		_active = false;
	}
}
