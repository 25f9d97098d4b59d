/*
 * Asset for a purchasable boost offer: xp and soft-currency multipliers, a purchase cap and its
 * own store entry, all read-only.
 */
using UnityEngine;

public class OfferRewardBoost : ScriptableObject
{
	public float _boostFactorXp;
	public float _boostFactorSc;

	public int _maxPurchases;

	public StoreData _storeData;

	public float BoostFactorXp
	{
		get
		{
			return _boostFactorXp;
		}
	}

	public float BoostFactorSc
	{
		get
		{
			return _boostFactorSc;
		}
	}

	public int MaxPurchases
	{
		get
		{
			return _maxPurchases;
		}
	}

	public StoreData StoreDataInfo
	{
		get
		{
			return _storeData;
		}
	}

}
