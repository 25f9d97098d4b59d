// Stands in for EZGUI's UIListItemContainer: a scroll-list item that holds other objects.
using UnityEngine;

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	public void RemoveChild(GameObject child)
	{
		if (child.transform.parent == transform)
			child.transform.parent = null;
	}
}
