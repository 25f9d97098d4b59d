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

	// Either node may be null when the weapon model has none; the trail then stays off.
	public void Init(GameObject edgeNode, GameObject baseNode, AnimationUtil animationUtil)
	{
		_edgeNode = edgeNode;
		_baseNode = baseNode;
		_animationUtil = animationUtil;
		DisableEffect();
	}

	public void EnableEffect()
	{
		_effectEnabled = _edgeNode != null && _baseNode != null;
		LateUpdate();
	}

	public void DisableEffect()
	{
		_effectEnabled = false;
	}

	// Spans the blade: placed at its base, facing its edge, stretched to its length.
	private void LateUpdate()
	{
		if (!_effectEnabled || _animationUtil.IsPaused)
		{
			return;
		}
		Vector3 from = _baseNode.transform.position;
		Vector3 to = _edgeNode.transform.position;
		transform.position = from;
		transform.LookAt(to, Vector3.up);
		transform.localScale = new Vector3(1, 1, (to - from).magnitude);
	}
}
