using UnityEngine;

/// <summary>
/// The camera moves to the special attack's view and holds it until stopped.
/// </summary>
[System.Serializable]
public class SpecialAttackCameraBehaviour
{
	public enum SpecialAttackConfig
	{
		NORMAL
	}

	// Indexed by SpecialAttackConfig.
	[SerializeField] private Vector3[] _positions = { new Vector3(0, 0.15f, -0.5f) };
	[SerializeField] private Vector3[] _rotations = { new Vector3(6, 0, 0) };
	[SerializeField] private float _moveTime = 0.4f;

	private int _config;
	private float _weight;
	private bool _active;

	public void Start(SpecialAttackConfig id)
	{
		_config = (int)id;
		_weight = 0;
		_active = true;
	}

	public void Update(CameraTransform localTransform)
	{
		if (!_active)
		{
			return;
		}
		_weight = Mathf.Clamp01(_weight + Time.deltaTime / _moveTime);
		localTransform.Position += _positions[_config] * _weight;
		localTransform.Rotation += _rotations[_config] * _weight;
	}

	public void StopBehaviour()
	{
		_active = false;
	}
}
