/*
 * Base for equipment items: an equipment asset reference, an optional fixed _itemScore, and one
 * static stat-to-power table shared by all subclasses.
 */
using UnityEngine;

public class ItemEquippable : ItemData
{
	[Late]
	public GameObject _assetPath;

	[HideInInspector]
	public string _assetPathId;

	protected static StatToPowerTable _statToPower;

	public int _itemScore;

	public enum EquipType { Helmet, Armor, Shield, Weapon, NONE }

	public GameObject AssetPath
	{
		get
		{
			return AssetId.Resolve(_assetPath, _assetPathId);
		}
	}

	/// <summary>
	/// Must be set before any subclass GetScore falls back to the table, or _statToPower is null
	/// there.
	/// </summary>
	public static StatToPowerTable StatToPower
	{
		set
		{
			_statToPower = value;
		}
	}

	public virtual float GetScore()
	{
		return 0;
	}

	/// <summary>
	/// Same ordered type tests as GetItemType; null yields NONE.
	/// </summary>
	public static EquipType GetEquipType(ItemEquippable item)
	{
		if (item is ItemHelmet)
			return EquipType.Helmet;

		else if (item is ItemArmor)
			return EquipType.Armor;

		else if (item is ItemShield)
			return EquipType.Shield;

		else if (item is ItemWeapon)
			return EquipType.Weapon;

		return EquipType.NONE;
	}
}
