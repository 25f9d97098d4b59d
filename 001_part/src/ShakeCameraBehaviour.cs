using UnityEngine;

/// <summary>
/// A random shake of the camera that fades out.
/// </summary>
[System.Serializable]
public class ShakeCameraBehaviour
{
	public enum ShakeConfig
	{
		WEAK,
		STRONG
	}

	// Indexed by ShakeConfig.
	[SerializeField] private float[] _amplitudes = { 0.02f, 0.05f };
	[SerializeField] private float[] _durations = { 0.2f, 0.35f };

	private int _config;
	private float _time;
	private bool _active;

	public void Start(ShakeConfig id)
	{
		_config = (int)id;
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
		if (_time >= _durations[_config])
		{
			_active = false;
			return;
		}
		float amplitude = _amplitudes[_config] * (1 - _time / _durations[_config]);
		localTransform.Position += new Vector3(Random.Range(-amplitude, amplitude), Random.Range(-amplitude, amplitude), 0);
	}

	public void StopBehaviour()
	{
		_active = false;
	}
}
