using UnityEngine;

/// <summary>
/// The trail of an opponent's weapon: while on, it follows the blade between its edge and base nodes.
/// </summary>
public class EnemyWeaponTrail : MonoBehaviour
{
	private GameObject _edgeNode;
	private GameObject _baseNode;
	private AnimationUtil _animationUtil;
	private bool _effectEnabled;

	// Either node may be null when the weapon model has none.
	public void Init(GameObject edgeNode, GameObject baseNode, AnimationUtil animationUtil)
	{
		_edgeNode = edgeNode;
		_baseNode = baseNode;
		_animationUtil = animationUtil;
		DisableEffect();
	}

	public void DisableEffect()
	{
		_effectEnabled = false;
	}
}
