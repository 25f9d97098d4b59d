/*
 * Holds tutorial UI objects, loading one by its stored id when the direct reference is null.
 */
using UnityEngine;

public class TutorialUI : ScriptableObject {
	[Late]
	public GameObject[] _UI;
	[HideInInspector]
	public string[] _UIIds;
	
	public GameObject this[int index]
	{
		get
		{
			return (_UI[index] != null) ? _UI[index] : AssetId.FromId<GameObject>(_UIIds[index]);
		}
	}
}
