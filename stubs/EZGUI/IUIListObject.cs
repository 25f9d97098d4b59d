// Stands in for EZGUI's IUIListObject: an item of a scroll list.
using UnityEngine;

public interface IUIListObject
{
	GameObject gameObject { get; }
	Transform transform { get; }
}
