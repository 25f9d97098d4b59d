using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store's category panel: one StoreFilterHandle per category, stacked under _filterAnchor.
/// Tapping a filter raises EventFilterSelected with its category id and closes the panel.
/// </summary>
public class FilterController : MonoBehaviour
{
	public GameObject _filterPanel;
	public GameObject _filterPrefab;
	public Transform _filterAnchor;
	public float _filterSpacing = 1.0f;
	public SpriteText _currentFilterName;

	public List<StoreFilterHandle> _filters = new List<StoreFilterHandle>();

	public System.Action<string> EventFilterSelected;

	private bool _filterActive;

	public bool FilterActive
	{
		get { return _filterActive; }
	}

	void Awake()
	{
		_filterPanel.SetActiveRecursively(false);
	}

	public void CreateFilters(StoreCategoryData[] categories)
	{
		for (int i = 0; i < categories.Length; i++)
		{
			GameObject filter = GameObject.Instantiate(_filterPrefab) as GameObject;
			filter.name = categories[i].CategoryId;
			Utils.SetParent(filter.transform, _filterAnchor);
			filter.transform.localPosition = new Vector3(0.0f, -i * _filterSpacing, 0.0f);

			StoreFilterHandle handle = filter.GetComponent<StoreFilterHandle>();
			handle.SetInfo(categories[i]);
			string categoryId = categories[i].CategoryId;
			handle.FilterButton.AddInputDelegate((ref POINTER_INFO inf) =>
			{
				if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
					FilterSelected(categoryId);
			});
			_filters.Add(handle);
		}
		_filterPanel.SetActiveRecursively(_filterActive);
	}

	public void SetCurrentFilterName(string categoryNameTextId)
	{
		_currentFilterName.Text = categoryNameTextId;
	}

	/// <summary>
	/// Opens the panel when closed, closes it when open.
	/// </summary>
	public void ShowFilter()
	{
		_filterActive = !_filterActive;
		_filterPanel.SetActiveRecursively(_filterActive);
	}

	private void FilterSelected(string categoryId)
	{
		if (_filterActive)
			ShowFilter();
		if (EventFilterSelected != null)
			EventFilterSelected(categoryId);
	}
}
