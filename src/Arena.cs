using UnityEngine;

/// <summary>
/// Where a tier is fought: the arena scene loaded beside the screen's scene, and the enemy
/// selection set-up.
/// </summary>
public class Arena : ScriptableObject
{
	[SerializeField] private string _scene;
	[SerializeField] private Transform _enemySelectionSpawner;
	[SerializeField] private CameraTransform _enemySelectionCamera;
	[SerializeField] private Vector3 _enemySelectionLightRotation;

	public string Scene { get { return _scene; } }
	public Transform EnemySelectionSpawner { get { return _enemySelectionSpawner; } }
	public CameraTransform EnemySelectionCamera { get { return _enemySelectionCamera; } }
	public Vector3 EnemySelectionLightRotation { get { return _enemySelectionLightRotation; } }
}
