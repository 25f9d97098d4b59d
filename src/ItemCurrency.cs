/*
 * Item data carrying a hard and a soft currency amount, both read-only.
 */
using UnityEngine;

public class ItemCurrency : ItemData
{
	public int _hardCurrency;
	public int _softCurrency;

	public int HardCurrency
	{
		get
		{
			return _hardCurrency;
		}
	}

	public int SoftCurrency
	{
		get
		{
			return _softCurrency;
		}
	}
}
