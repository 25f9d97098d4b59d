/*
 * Base asset for every item: id, localized name and description keys, a thumbnail and store
 * entries. Validate rejects an empty id or one with spaces and logs a warning. GetItemType maps
 * subclasses to ItemType, and Add and Remove are empty hooks for subclasses.
 */
using System;
using UnityEngine;

public class ItemData : ScriptableObject
{
	public string _id;
	public StoreData[] _storeData;

	[TextId]
	public string _name;

	[TextId]
	public string _description;

	[Late]
	public GameObject _thumbImagePrefab;

	[HideInInspector]
	public string _thumbImagePrefabId;

	public enum ItemType { Equippable, Potion, Currency, StatsModifier, Subscription, NONE }

	public string Id
	{
		get
		{
			return _id;
		}
	}

	public string Name
	{
		get
		{
			return _name;
		}
	}

	public string Description
	{
		get
		{
			return _description;
		}
	}

	public GameObject ThumbImagePrefab
	{
		get
		{
			// Both the direct prefab reference and its hidden string id go to AssetId.Resolve.
			return AssetId.Resolve(_thumbImagePrefab, _thumbImagePrefabId);
		}
	}

	public StoreData[] StoreData
	{
		get
		{
			return _storeData;
		}
	}

	public virtual void Add(PlayerController playerController) {}
	public virtual void Remove(PlayerController playerController) {}

	public virtual bool Validate()
	{
		if (string.IsNullOrEmpty(_id))
		{
			Debug.LogWarning("Item disabled: Empty Id: ", this);
			return false;
		}

		if (_id.Contains(" "))
		{
			Debug.LogWarning("Item disabled: Id cannot contain spaces: " + _id, this);
			return false;
		}

		return true;
	}

	public static ItemType GetItemType(ItemData item)
	{
		// Checked by type tests in this order; an ItemArmor yields Equippable since it derives
		// from ItemEquippable, and null matches none and yields NONE.
		if (item is ItemEquippable)
			return ItemType.Equippable;

		else if (item is ItemPotion)
			return ItemType.Potion;

		else if (item is ItemCurrency)
			return ItemType.Currency;

		else if (item is ItemStatsModifier)
			return ItemType.StatsModifier;

		else if( item is ItemSubscription)
			return ItemType.Subscription;

		return ItemType.NONE;
	}
}

/// <summary>
/// Groups items under one category color, which ItemDatabase copies onto each of its items' store
/// entries.
/// </summary>
public class ItemDataList : ScriptableObject
{
	public ItemData[] _items;
	public Color _categoryColor = Color.white;

	public ItemData[] Items
	{
		get
		{
			return _items;
		}
	}

	public Color CategoryColor
	{
		get
		{
			return _categoryColor;
		}
	}
}
