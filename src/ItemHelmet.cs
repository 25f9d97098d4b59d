/*
 * Helmet item with hit points, an xp factor and a soft-currency factor. Score is a positive
 * _itemScore, else hit points times the helmet factor, e.g. 10 × 1.5 = 15.
 */
using UnityEngine;

public class ItemHelmet : ItemEquippable
{
	public int _hitPoints;
	public float _xpFactor;
	public float _softCurrencyFactor;

	public int HitPoints
	{
		get
		{
			return _hitPoints;
		}
	}

	public float XpFactor
	{
		get
		{
			return _xpFactor;
		}
	}

	public float SoftCurrencyFactor
	{
		get
		{
			return _softCurrencyFactor;
		}
	}

	public override float GetScore()
	{
		if (_itemScore > 0)
			return _itemScore;
		
		return _hitPoints * _statToPower.Helmet;
	}
}
