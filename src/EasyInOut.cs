using UnityEngine;

/// <summary>
/// Progress from 0 to 1 over time with a trapezoid speed: accelerate, cruise at the top speed, decelerate.
/// </summary>
public class EasyInOut : Interpolation
{
	private float _maxVelocity;
	private float _acceleration;
	private float _deceleration;
	private float _startTime;

	public EasyInOut(float maxVelocity, float acceleration, float deceleration)
	{
		_maxVelocity = maxVelocity;
		_acceleration = acceleration;
		_deceleration = deceleration;
		Reset();
	}

	public void Reset()
	{
		_startTime = Time.time;
	}

	public float Current()
	{
		if (_maxVelocity <= 0 || _acceleration <= 0 || _deceleration <= 0)
		{
			return 1;
		}
		// The top speed is lowered when the distance is too short to reach it.
		float velocity = Mathf.Min(_maxVelocity, Mathf.Sqrt(2 * _acceleration * _deceleration / (_acceleration + _deceleration)));
		float accelerationTime = velocity / _acceleration;
		float decelerationTime = velocity / _deceleration;
		float accelerationDistance = 0.5f * velocity * accelerationTime;
		float cruiseTime = (1 - accelerationDistance - 0.5f * velocity * decelerationTime) / velocity;

		float t = Time.time - _startTime;
		if (t < accelerationTime)
		{
			return 0.5f * _acceleration * t * t;
		}
		t -= accelerationTime;
		if (t < cruiseTime)
		{
			return accelerationDistance + velocity * t;
		}
		t -= cruiseTime;
		if (t < decelerationTime)
		{
			return accelerationDistance + velocity * cruiseTime + velocity * t - 0.5f * _deceleration * t * t;
		}
		return 1;
	}
}
