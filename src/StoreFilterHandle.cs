using UnityEngine;

/** \addtogroup UI
	@{
*/
/** \class StoreFilterHandle
 *  Class that handles a SpriteText(name) and a Prefab(Icon), assuming it's a store category(Weapons, Armor, Accessories...)
*/
public class StoreFilterHandle : MonoBehaviour 
{
	public SpriteText	_filterName;
	public GameObject	_filterIconAnchor;
	public GameObject   _filterTagAnchor;
	public UIButton		_filterButton;
	public UIPanel		_panel;
	public UIPanel		_panelTag;

	public	GameObject	FilterIconAnchor
	{
		get { return _filterIconAnchor; }
		set { _filterIconAnchor = value; }
	}

	public	GameObject	FilterTagAnchor
	{
		get { return _filterTagAnchor; }
		set { _filterTagAnchor = value; }
	}

	
	///! Wrapper for the SpriteText
	public SpriteText FilterName
	{
		get { return _filterName; }
		set { _filterName = value; }
	}
	
	///! Wrapper for the UIButton
	public UIButton FilterButton
	{
		get { return _filterButton; }
		set { _filterButton = value; }
	}
	
	///! Wrapper for the panel
	public UIPanel Panel
	{
		get { return _panel; }
		set { _panel = value; }
	}

	///! Wrapper for the panelTag
	public UIPanel PanelTag
	{
		get { return _panelTag; }
		set { _panelTag = value; }
	}
	
	///! Set the name, Icon and Tag of the prefab.
	public void SetInfo(StoreCategoryData categoryData)
	{
		//Icon
		if(categoryData.IconPrefab != null)
		{
			GameObject categoryIcon = (GameObject)GameObject.Instantiate(categoryData.IconPrefab);
			Utils.SetParent(categoryIcon.transform, _filterIconAnchor.transform);
		}
		
		//Tag
		if(categoryData.TagPrefab != null && categoryData.CategoryId != "Bank")
		{
			GameObject categoryTag = (GameObject)GameObject.Instantiate(categoryData.TagPrefab);
			Utils.SetParent(categoryTag.transform, _filterTagAnchor.transform);
			_panelTag = categoryTag.GetComponent<UIPanel>();
		}

		string resolvedString = LocaleManager.GetString(categoryData.CategoryName);
		// The name label keeps its prefab text when the locale has no string.
		if(!string.IsNullOrEmpty(resolvedString))
		{
			this._filterName.Text = resolvedString;
		}
	}
} // end class
/// @}
