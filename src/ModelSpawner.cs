using UnityEngine;

/// <summary>
/// Builds an opponent's model from its visual data: body, helmet, hands and blob shadows, each on its
/// bone, and finds named nodes on it.
/// </summary>
public class ModelSpawner : MonoBehaviour
{
	private const string HelmetNode = "pos_helmet";
	private const string RightHandNode = "R_Hand";
	private const string LeftHandNode = "L_Hand";
	private const string RightFootNode = "R_Foot";
	private const string LeftFootNode = "L_Foot";
	private const string GoreHeadLostNode = "pos_goreHeadLost";
	private const string GoreHeadBreakNode = "pos_goreHeadBreak";
	private const string NeckBloodNode = "pos_neckBlood";

	private GameObject _modelInstance;
	private GameObject _modelHeadInstance;
	private GameObject _modelRightHandInstance;
	private GameObject _modelLeftHandInstance;
	private AnimationUtil _animationUtil;

	public GameObject ModelInstance
	{
		get { return _modelInstance; }
	}

	public GameObject ModelHeadInstance
	{
		get { return _modelHeadInstance; }
	}

	public GameObject ModelRightHandInstance
	{
		get { return _modelRightHandInstance; }
	}

	public GameObject ModelLeftHandInstance
	{
		get { return _modelLeftHandInstance; }
	}

	public void InitEnemy(EnemyData.EnemyVisualData visualData)
	{
		_modelInstance = Spawn(visualData.EnemyBody, transform, visualData.BodyScale);
		// A model that comes without an Animation gets one.
		Animation animation = _modelInstance.GetComponent<Animation>();
		if (animation == null)
		{
			animation = _modelInstance.AddComponent<Animation>();
		}
		_animationUtil = new AnimationUtil(animation);

		_modelHeadInstance = Spawn(visualData.EnemyHelmet, BoneOrRoot(HelmetNode), visualData.HelmetScale);
		_modelRightHandInstance = Spawn(visualData.EnemyRightHand, BoneOrRoot(RightHandNode), visualData.RightHandScale);
		_modelLeftHandInstance = Spawn(visualData.EnemyLeftHand, BoneOrRoot(LeftHandNode), visualData.LeftHandScale);
		Spawn(visualData.EnemyRightBlobShadow, BoneOrRoot(RightFootNode), visualData.RightBlobShadowScale);
		Spawn(visualData.EnemyLeftBlobShadow, BoneOrRoot(LeftFootNode), visualData.LeftBlobShadowScale);
	}

	public AnimationUtil GetAnimationUtil()
	{
		return _animationUtil;
	}

	// Any node below the body, by name; null when the model has none.
	public GameObject GetNode(string nodeName)
	{
		return FindBelow(_modelInstance, nodeName);
	}

	public GameObject GetGoreHeadLostNode()
	{
		return GetNode(GoreHeadLostNode);
	}

	public GameObject GetGoreHeadBreakNode()
	{
		return GetNode(GoreHeadBreakNode);
	}

	public GameObject GetNeckBloodNode()
	{
		return GetNode(NeckBloodNode);
	}

	public GameObject GetRightHandNode()
	{
		return GetNode(RightHandNode);
	}

	public GameObject GetLeftHandNode()
	{
		return GetNode(LeftHandNode);
	}

	// A node of the object held in the right hand; null when there is none.
	public GameObject GetRightHandNode(string nodeName)
	{
		return FindBelow(_modelRightHandInstance, nodeName);
	}

	public GameObject GetLeftHandNode(string nodeName)
	{
		return FindBelow(_modelLeftHandInstance, nodeName);
	}

	private static GameObject FindBelow(GameObject root, string nodeName)
	{
		if (root == null)
		{
			return null;
		}
		foreach (Transform node in root.GetComponentsInChildren<Transform>())
		{
			if (node.name == nodeName)
			{
				return node.gameObject;
			}
		}
		return null;
	}

	// A model without the named bone gets its part hung on the body itself.
	private Transform BoneOrRoot(string nodeName)
	{
		GameObject node = GetNode(nodeName);
		return node != null ? node.transform : _modelInstance.transform;
	}

	private static GameObject Spawn(GameObject prefab, Transform parent, Vector3 scale)
	{
		if (prefab == null)
		{
			return null;
		}
		GameObject instance = (GameObject)Instantiate(prefab);
		instance.transform.parent = parent;
		instance.transform.localPosition = Vector3.zero;
		instance.transform.localRotation = Quaternion.identity;
		instance.transform.localScale = scale;
		return instance;
	}
}
