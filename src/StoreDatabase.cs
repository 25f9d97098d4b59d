/*
 * Holds store entries keyed by item id, "_" and entry id, so item "sword" with entry "basic" gives
 * "sword_basic". Entries that fail Validate are skipped. On a duplicate key the first entry stays
 * and an error is logged. Unknown keys return null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoreDatabase : IEnumerable<StoreData>
{
	Dictionary<string, StoreData> _database;

	public StoreDatabase()
	{
		_database = new Dictionary<string, StoreData>();
	}

    IEnumerator IEnumerable.GetEnumerator()
    {
       return GetEnumerator();
    }

	public void Add(StoreData item)
	{
		if (!item.Validate())
			return;

		try
		{
			_database.Add(item.ItemData.Id + "_" + item.Id, item);
		}
		catch
		{
			Debug.LogError("Duplicated item found in store database: " + item.ItemData.Id);
		}
	}

	public StoreData this[string name]
	{
		get
		{
			StoreData item;

			if (_database.TryGetValue(name, out item))
			{
				return item;
			}

			return null;
		}
	}

	public IEnumerator<StoreData> GetEnumerator()
	{
		return _database.Values.GetEnumerator();
	}
}
