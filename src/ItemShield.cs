/*
 * Shield item whose score is a positive _itemScore, else stamina times the shield factor.
 */
using UnityEngine;

public class ItemShield : ItemEquippable
{
	public int _stamina;

	public int Stamina
	{
		get
		{
			return _stamina;
		}
	}

	public override float GetScore()
	{
		if (_itemScore > 0)
			return _itemScore;
		
		return _stamina * _statToPower.Shield;
	}

}
