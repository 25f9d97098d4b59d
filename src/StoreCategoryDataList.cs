/*
 * Describes store categories by id, localized name key, icon and tag prefabs, and an alignment
 * flag. A list asset holds them and looks up a category's name by id.
 */
using System;
using UnityEngine;

[Serializable]
public class StoreCategoryData
{
	public string _categoryId;

	[TextId]
	public string _categoryName;

	public GameObject _iconPrefab;
	public GameObject _tagPrefab;

	/// <summary>
	/// Defaults to true and is exposed read-only through IsAlignedByEquipped, unlike the other
	/// fields here.
	/// </summary>
	public bool _isAlignedByEquipped = true;

	public string CategoryId
	{
		get
		{
			return _categoryId;
		}

		set
		{
			_categoryId = value;
		}
	}

	public string CategoryName
	{
		get
		{
			return _categoryName;
		}

		set
		{
			_categoryName = value;
		}
	}

	public GameObject IconPrefab
	{
		get
		{
			return _iconPrefab;
		}

		set
		{
			_iconPrefab = value;
		}
	}

	public GameObject TagPrefab
	{
		get
		{
			return _tagPrefab;
		}

		set
		{
			_tagPrefab = value;
		}
	}

	public bool IsAlignedByEquipped
	{
		get
		{
			return _isAlignedByEquipped;
		}
	}

}


public class StoreCategoryDataList : ScriptableObject
{
	public StoreCategoryData[] _categories;

	public StoreCategoryData[] Categories
	{
		get
		{
			return _categories;
		}
	}

	/// <summary>
	/// Linear scan that returns the first matching category's name, so duplicate ids resolve to the
	/// earliest entry. No match gives an empty string.
	/// </summary>
	public string GetCategoryName(string categoryId)
	{
		for (int i = 0; i < _categories.Length; i++)
		{
			if (_categories[i].CategoryId == categoryId)
			{
				return _categories[i].CategoryName;
			}
		}
		return String.Empty;
	}

}
