// Stands in for EZGUI's EZScreenPlacement: puts its object at a screen position (pixels from the bottom-left, z = distance) of the UI camera.
using UnityEngine;

public class EZScreenPlacement : MonoBehaviour
{
	public Vector3 screenPos;

	public void PositionOnScreen()
	{
		transform.position = UIManager.mainCamera.ScreenToWorldPoint(screenPos);
	}
}
