/*
 * Asset for an offer of stat points, paired with its store entry.
 */
using UnityEngine;

public class OfferStatPoints : ScriptableObject
{
	public int _statPoints;
	public StoreData _storeData;

	public int StatPoints
	{
		get
		{
			return _statPoints;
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
