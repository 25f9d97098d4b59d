/*
 * Holds a soft and a hard currency amount as one serializable pair; Add folds another Cost into
 * this one field by field.
 */
using System;
using UnityEngine;

[Serializable]
public class Cost
{
	public int _softCurrency;
	public int _hardCurrency;

	[Flags]
	public enum CheckResult
	{
		Success = 0,
		FailedSoftCurrency =(1 << 0),
		FailedHardCurrency = (1 << 1),
	}

	public void Add(Cost cost)
	{
		_softCurrency += cost.SoftCurrency;
		_hardCurrency += cost.HardCurrency;
	}

	public int HardCurrency
	{
		get
		{
			return _hardCurrency;
		}
		set
		{
			_hardCurrency = value;
		}
	}

	public int SoftCurrency
	{
		get
		{
			return _softCurrency;
		}
		set
		{
			_softCurrency = value;
		}
	}

	/// <summary>
	/// Changes and returns c1 itself rather than a new Cost, so a + b also alters a.
	/// </summary>
	public static Cost operator +(Cost c1, Cost c2)
	{
		c1.Add(c2);
		return c1;
	}
}
