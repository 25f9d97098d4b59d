/*
 * Armor item whose score is a positive _itemScore, else hit points times the armor factor.
 */
using UnityEngine;

public class ItemArmor : ItemEquippable
{
	public int _hitPoints;

	public int HitPoints
	{
		get
		{
			return _hitPoints;
		}
	}

	public override float GetScore()
	{
		if (_itemScore > 0)
			return _itemScore;

		return _hitPoints * _statToPower.Armor;
	}
}
