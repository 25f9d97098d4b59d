/*
 * Serializable in-app purchase price entry with per-platform product ids, display name,
 * description, price and a currency symbol that defaults to "$".
 */
using System;
using UnityEngine;

[Serializable]
public class IAPCost
{
	public string _iapId;


	public string _iapIdAndroid;
	

	/// <summary>
	/// Private without SerializeField, so Unity does not save it; it is set only through the Cost
	/// setter.
	/// </summary>
	float _cost;

	public string _name;
	public string _description;

	string _symbol = "$";

	public string IapId
	{
		get
		{
			return _iapId;
		}
	}
	public string IapIdAndroid
	{
		get
		{
			return _iapIdAndroid;
		}
	}

	public float Cost
	{
		get
		{
			return _cost;
		}
		set
		{
			_cost = value;
		}
	}

	public bool IsValid()
	{
		// True when either id is non-empty, so an entry with only an Android id still counts.
		return !string.IsNullOrEmpty(_iapId) || !string.IsNullOrEmpty(_iapIdAndroid);
	}

	public string Description
	{
		get
		{
			return _description;
		}
		set
		{
			_description = value;
		}
	}

	public string Name
	{
		get
		{
			return _name;
		}
		set
		{
			_name = value;
		}
	}

	public string Symbol
	{
		get
		{
			return _symbol;
		}
		set
		{
			_symbol = value;
		}
	}
}
