// Stands in for EZGUI's UIScrollList: an ordered list of items (the items stay where they are in the hierarchy).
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
	}

	public IUIListObject GetItem(int index)
	{
		return _items[index];
	}

	public void ClearList(bool destroy)
	{
		if (destroy)
			foreach (IUIListObject item in _items)
				Destroy(item.gameObject);
		_items.Clear();
	}
}
