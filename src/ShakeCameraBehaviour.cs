using UnityEngine;

/// <summary>
/// A random shake of the camera that fades out.
/// </summary>
[System.Serializable]
public class ShakeCameraBehaviour : TimedCameraBehaviour
{
	public enum ShakeConfig
	{
		WEAK
	}

	// Indexed by ShakeConfig.
	[SerializeField] private float[] _amplitudes = { 0.02f };
	[SerializeField] private float[] _durations = { 0.2f };

	private int _config;

	public void Start(ShakeConfig id)
	{
		_config = (int)id;
		Begin(_durations[_config]);
	}

	protected override void Apply(CameraTransform localTransform, float progress)
	{
		float amplitude = _amplitudes[_config] * (1 - progress);
		localTransform.Position += new Vector3(Random.Range(-amplitude, amplitude), Random.Range(-amplitude, amplitude), 0);
	}
}
