using System;
using UnityEngine;

/// <summary>
/// A horizontal card list that recycles a few card slots made from _itemPrefab. The slots show
/// the items from the current one on; scrolling moves the current item and re-binds the slots
/// through EventFreeData and EventFillData. Binding waits for the next Update, so the handlers
/// may be set after Init. A horizontal drag of a tenth of the screen turns a page while CanScroll.
/// </summary>
public class UIPageScrollList : MonoBehaviour
{
	public GameObject _itemPrefab;
	public int _visibleItems = 3;
	public float _itemSpacing = 1.0f;
	public float _pageScrollTime = 0.5f;

	public Action<IUIListObject, int> EventFillData;
	public Action<IUIListObject, int> EventFreeData;
	public Action<IUIListObject, int> EventItemEnterVisibleArea;

	private IUIListObject[] _slots;
	private int[] _slotItems;
	private int _count;
	private int _currentItem = -1;
	private float _position;
	private float _scrollFrom;
	private float _scrollTo;
	private float _scrollTime;
	private float _scrollDuration;
	private bool _autoScrolling;
	private bool _canScroll = true;
	private bool _bindPending;
	private bool _dragging;
	private Vector3 _dragStart;

	public int Count
	{
		get { return _count; }
	}

	public bool AutoScrolling
	{
		get { return _autoScrolling; }
	}

	public bool CanScroll
	{
		set { _canScroll = value; }
	}

	public void Init(int count)
	{
		if (_slots == null)
		{
			_slots = new IUIListObject[_visibleItems];
			_slotItems = new int[_visibleItems];
			for (int i = 0; i < _visibleItems; i++)
			{
				GameObject card = GameObject.Instantiate(_itemPrefab) as GameObject;
				card.name = "Card" + i;
				Utils.SetParent(card.transform, transform);
				card.transform.localPosition = new Vector3(i * _itemSpacing, 0.0f, 0.0f);
				card.SetActiveRecursively(false);
				_slots[i] = card.GetComponent<UIListItemContainer>();
				_slotItems[i] = -1;
			}
		}
		else
		{
			FreeSlots();
		}
		_count = count;
		_currentItem = -1;
		_position = 0.0f;
		_autoScrolling = false;
		_bindPending = true;
	}

	/// <summary>
	/// Makes the item at index the current one, scrolling there over time seconds.
	/// </summary>
	public void ScrollToItemIndex(int index, float time)
	{
		float target = Mathf.Clamp(index, 0, Mathf.Max(0, _count - 1));
		if (time <= 0.0f)
		{
			_position = target;
			_autoScrolling = false;
			_bindPending = true;
			return;
		}
		_scrollFrom = _position;
		_scrollTo = target;
		_scrollTime = 0.0f;
		_scrollDuration = time;
		_autoScrolling = true;
	}

	/// <summary>
	/// Fills every bound card again, for data that changed under it.
	/// </summary>
	public void RefreshListItems()
	{
		if (_slots == null || EventFillData == null)
			return;
		for (int i = 0; i < _slots.Length; i++)
		{
			if (_slotItems[i] >= 0)
				EventFillData(_slots[i], _slotItems[i]);
		}
	}

	public void ClearList(bool destroy)
	{
		if (_slots == null)
			return;
		FreeSlots();
		if (destroy)
		{
			for (int i = 0; i < _slots.Length; i++)
				GameObject.Destroy(_slots[i].gameObject);
			_slots = null;
		}
		_count = 0;
		_currentItem = -1;
		_autoScrolling = false;
		_bindPending = false;
	}

	void Update()
	{
		if (_slots == null)
			return;
		if (_autoScrolling)
		{
			_scrollTime += Time.deltaTime;
			float progress = Mathf.Clamp01(_scrollTime / _scrollDuration);
			_position = Mathf.Lerp(_scrollFrom, _scrollTo, progress);
			_autoScrolling = progress < 1.0f;
			_bindPending = true;
		}
		else if (_canScroll)
		{
			HandleDrag();
		}
		if (_bindPending)
		{
			_bindPending = false;
			Bind();
		}
	}

	private void HandleDrag()
	{
		if (Input.GetMouseButtonDown(0))
		{
			_dragging = true;
			_dragStart = Input.mousePosition;
		}
		else if (_dragging && Input.GetMouseButtonUp(0))
		{
			_dragging = false;
			float delta = Input.mousePosition.x - _dragStart.x;
			if (Mathf.Abs(delta) > Screen.width * 0.1f)
			{
				int first = Mathf.RoundToInt(_position);
				ScrollToItemIndex(delta < 0.0f ? first + _visibleItems : first - _visibleItems, _pageScrollTime);
			}
		}
	}

	private void Bind()
	{
		int first = Mathf.RoundToInt(_position);
		for (int i = 0; i < _slots.Length; i++)
		{
			int item = first + i < _count ? first + i : -1;
			if (item == _slotItems[i])
				continue;
			if (_slotItems[i] >= 0 && EventFreeData != null)
				EventFreeData(_slots[i], _slotItems[i]);
			_slotItems[i] = item;
			_slots[i].gameObject.SetActiveRecursively(item >= 0);
			if (item >= 0 && EventFillData != null)
				EventFillData(_slots[i], item);
		}
		if (first != _currentItem && first < _count)
		{
			_currentItem = first;
			if (EventItemEnterVisibleArea != null)
				EventItemEnterVisibleArea(_slots[0], first);
		}
	}

	private void FreeSlots()
	{
		for (int i = 0; i < _slots.Length; i++)
		{
			if (_slotItems[i] >= 0 && EventFreeData != null)
				EventFreeData(_slots[i], _slotItems[i]);
			_slotItems[i] = -1;
			_slots[i].gameObject.SetActiveRecursively(false);
		}
	}
}
