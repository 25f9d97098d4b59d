using UnityEngine;

/// <summary>
/// The camera is knocked back when the player is hit, and comes back.
/// </summary>
[System.Serializable]
public class DamageCameraBehaiour
{
	public enum DamageConfig
	{
		WEAK,
		STRONG
	}

	// Indexed by DamageConfig.
	[SerializeField] private float[] _distances = { 0.06f, 0.12f };
	[SerializeField] private float[] _pitches = { 2, 4 };
	[SerializeField] private float[] _durations = { 0.25f, 0.4f };

	private int _config;
	private float _time;
	private bool _active;

	public void Start(DamageConfig id)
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
		float weight = Mathf.Sin(Mathf.PI * _time / _durations[_config]);
		localTransform.Position += new Vector3(0, 0, -_distances[_config] * weight);
		localTransform.Rotation += new Vector3(-_pitches[_config] * weight, 0, 0);
	}

	public void StopBehaviour()
	{
		_active = false;
	}
}
