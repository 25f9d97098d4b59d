/*
 * Item data pairing a subscription id with a hard currency amount.
 */
using UnityEngine;

public class ItemSubscription : ItemData
{
	public string _subscriptionID;
	public int _hardCurrency;

	public int HardCurrency
	{
		get
		{
			return _hardCurrency;
		}
	}

	public string SubscriptionID
	{
		get
		{
			return _subscriptionID;
		}
	}

}
