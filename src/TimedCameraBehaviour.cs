using UnityEngine;

/// <summary>
/// A camera behaviour that runs for a set time once started: each Update adds its offset for the
/// share of that time passed, until the time is up or it is stopped.
/// </summary>
[System.Serializable]
public abstract class TimedCameraBehaviour
{
	private float _duration;
	private float _time;
	private bool _active;

	protected void Begin(float duration)
	{
		_duration = duration;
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
		Apply(localTransform, _time / _duration);
	}

	protected abstract void Apply(CameraTransform localTransform, float progress);

	public void StopBehaviour()
	{
		_active = false;
	}
}
