// Stands in for EZGUI's UIScrollList: an ordered list of items, held as children of the list's object.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
	readonly List<IUIListObject> _items = new List<IUIListObject>();

	public int Count
	{
		get { return _items.Count; }
	}

	public void AddItem(UIListItemContainer item)
	{
		_items.Add(item);
		item.transform.parent = transform;
	}

	public IUIListObject GetItem(int index)
	{
		return _items[index];
	}

	public void ClearList(bool destroy)
	{
		foreach (IUIListObject item in _items)
		{
			item.transform.parent = null;
			if (destroy)
				Destroy(item.gameObject);
		}
		_items.Clear();
	}
}
