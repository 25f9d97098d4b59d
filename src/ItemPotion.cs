/*
 * Potion item data: potion type, count defaulting to 1, hit point and stamina factors, attack
 * bonus and cooldown.
 */
using System;

using UnityEngine;

public class ItemPotion : ItemData
{
	public PlayerPotionSystem.PotionTypes _type;

	public int _amount = 1;
	public float _hitPointsFactor;
	public float _staminaFactor;
	public int _attack;
	public float _cooldown;

	/// <summary>
	/// Private and unserialized, so Used lives only on this in-memory asset instance and is shared
	/// by everything that references it.
	/// </summary>
	private bool _used;

	public PlayerPotionSystem.PotionTypes Type
	{
		get
		{
			return _type;
		}
	}

	public int Amount
	{
		get
		{
			return _amount;
		}
	}

	public float HitPointsFactor
	{
		get
		{
			return _hitPointsFactor;
		}
	}

	public float StaminaFactor
	{
		get
		{
			return _staminaFactor;
		}
	}

	public int Attack
	{
		get
		{
			return _attack;
		}
	}

	public float Cooldown
	{
		get
		{
			return _cooldown;
		}
	}

	public bool Used
	{
		get 
		{ 
			return _used; 
		}

		set 
		{ 
			_used = value; 
		}
	}
}
