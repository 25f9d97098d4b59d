using UnityEngine;

/// <summary>
/// The camera follows the player's dodge sideways, holds, and comes back on Back().
/// </summary>
[System.Serializable]
public class DodgeCameraBehaviour
{
	public enum DodgeConfig
	{
		NORMAL
	}

	// Indexed by DodgeConfig.
	[SerializeField] private float[] _distances = { 0.25f };
	[SerializeField] private float[] _moveTimes = { 0.15f };

	private Vector3 _offset;
	private float _moveTime;
	private float _weight;
	private bool _back;
	private bool _active;

	// The angle is in degrees, in the screen plane.
	public void Start(float angle, DodgeConfig id)
	{
		float radians = angle * Mathf.Deg2Rad;
		_offset = new Vector3(Mathf.Cos(radians), Mathf.Sin(radians), 0) * _distances[(int)id];
		_moveTime = _moveTimes[(int)id];
		_back = false;
		_active = true;
	}

	public void Back()
	{
		_back = true;
	}

	public void Update(CameraTransform localTransform)
	{
		if (!_active)
		{
			return;
		}
		float step = Time.deltaTime / _moveTime;
		_weight = Mathf.Clamp01(_weight + (_back ? -step : step));
		localTransform.Position += _offset * _weight;
		if (_back && _weight <= 0)
		{
			_active = false;
		}
	}

	public void StopBehaviour()
	{
		_active = false;
		_weight = 0;
	}
}
