using UnityEngine;

/// <summary>
/// The camera leans along a strike's angle and comes back.
/// </summary>
[System.Serializable]
public class AttackCameraBehaviour : TimedCameraBehaviour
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

	// The angle is in degrees, in the screen plane.
	public void Start(float angle, AttackConfig id)
	{
		float radians = angle * Mathf.Deg2Rad;
		_offset = new Vector3(Mathf.Cos(radians), Mathf.Sin(radians), 0) * _distances[(int)id];
		Begin(_durations[(int)id]);
	}

	protected override void Apply(CameraTransform localTransform, float progress)
	{
		localTransform.Position += _offset * Mathf.Sin(Mathf.PI * progress);
	}
}
