using UnityEngine;

/// <summary>
/// The camera is knocked back when the player is hit, and comes back.
/// </summary>
[System.Serializable]
public class DamageCameraBehaiour : TimedCameraBehaviour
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

	public void Start(DamageConfig id)
	{
		_config = (int)id;
		Begin(_durations[_config]);
	}

	protected override void Apply(CameraTransform localTransform, float progress)
	{
		float weight = Mathf.Sin(Mathf.PI * progress);
		localTransform.Position += new Vector3(0, 0, -_distances[_config] * weight);
		localTransform.Rotation += new Vector3(-_pitches[_config] * weight, 0, 0);
	}
}
