using UnityEngine;

/// <summary>
/// A camera pose: position and euler rotation, plus the side of the screen the player stands on.
/// </summary>
[System.Serializable]
public class CameraTransform
{
	public Vector3 Position;
	public Vector3 Rotation;
	public CombatEnums.PlayerScreenPosition PlayerScreenPosition;

	public void Reset()
	{
		Position = Vector3.zero;
		Rotation = Vector3.zero;
	}
}
