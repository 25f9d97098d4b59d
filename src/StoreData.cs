/*
 * Serializable store entry for an item: id, sort order, visibility flags, category, requirement,
 * promo badges, buy, sell and IAP costs, and card color. ItemDatabase fills in the runtime-only
 * item link and category color. Validate checks the id as ItemData does and logs against the
 * owning item.
 */
using System;
using UnityEngine;

[Serializable]
public class StoreData
{
	public string _id;
	public int _order;
	public bool _visibleOnStore = true;
	public bool _visibleOnMiniStore = true;
	public bool _keepVisibleOnStoreIfOwned;
	public bool _sugestedItem;

	public string _category;

	public Requirement _requirement;

	public GameObject _promoBadge0;
	public GameObject _promoBadge1;
	
	public Cost _buyCost;
	public Cost _sellCost;

	public IAPCost _iapCost;

	public Color _cardBgColor = Color.white;

	/// <summary>
	/// Private and unserialized, so it is null until ItemDatabase assigns it; both Validate and
	/// StoreDatabase.Add read it.
	/// </summary>
	ItemData _itemData;

	/// <summary>
	/// Not saved; starts white and is replaced by the owning list's color when the database is
	/// built.
	/// </summary>
	Color _categoryColor = Color.white;

	public string Id
	{
		set
		{
			_id = value;
		}

		get
		{
			return _id;
		}
	}

	public ItemData ItemData
	{
		get
		{
			return _itemData;
		}

		set
		{
			_itemData = value;
		}
	}

	public int Order
	{
		get
		{
			return _order;
		}
	}

	public bool VisibleOnStore
	{
		get
		{
			return _visibleOnStore;
		}
	}

	public bool VisibleOnMiniStore
	{
		get
		{
			return _visibleOnMiniStore;
		}
	}

	public bool KeepVisibleOnStoreIfOwned
	{
		get
		{
			return _keepVisibleOnStoreIfOwned;
		}
	}

	public bool SugestedItem
	{
		get
		{
			return _sugestedItem;
		}
	}

	public string Category
	{
		get
		{
			return _category;
		}
	}

	public GameObject PromoBadge0
	{
		get
		{
			return _promoBadge0;
		}
	}

	public GameObject PromoBadge1
	{
		get
		{
			return _promoBadge1;
		}
	}
	
	public Requirement Requirement
	{
		get
		{
			return _requirement;
		}
	}

	public Color CardBgColor
	{
		get
		{
			return _cardBgColor;
		}
	}

	public Color CategoryColor
	{
		get
		{
			return _categoryColor;
		}
		set
		{
			_categoryColor = value;
		}
	}

	public Cost BuyCost
	{
		get
		{
			return _buyCost;
		}
	}

	public Cost SellCost
	{
		get
		{
			return _sellCost;
		}
	}

	public IAPCost IapCost
	{
		get
		{
			return _iapCost;
		}

		set
		{
			_iapCost = value;
		}
	}

	public bool Validate()
	{
		// A null or empty id, or one with a space such as "big sword", disables the entry.
		if (string.IsNullOrEmpty(_id))
		{
			Debug.LogWarning("Store Item disabled: Empty Id: ", _itemData);
			return false;
		}

		if (_id.Contains(" "))
		{
			Debug.LogWarning("Store Item disabled: Id cannot contain spaces: " + _id, _itemData);
			return false;
		}

		return true;
	}
	
}
