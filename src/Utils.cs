using UnityEngine;

public static class Utils
{
	/// <summary>
	/// Parents the child and places it at the parent's origin.
	/// </summary>
	public static void SetParent(Transform child, Transform parent)
	{
		child.parent = parent;
		ResetXform(child);
	}

	public static void ResetXform(Transform transform)
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}
}
