/*
 * Builds an id-keyed item lookup when constructed. Each non-null item that passes Validate is
 * added. Its store entries get the list's color and a link back to the item, then go into a
 * StoreDatabase. The indexer returns null for unknown ids.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemDatabase : IEnumerable<ItemData>
{
	Dictionary<string, ItemData> _database;
	StoreDatabase _storeDatabase;

	public ItemDatabase(ItemDataList[] itemDataLists)
	{
		_database = new Dictionary<string, ItemData>();
		_storeDatabase = new StoreDatabase();

		foreach (ItemDataList itemDataList in itemDataLists)
		{
			foreach (ItemData itemData in itemDataList.Items)
			{
				if (itemData == null)
				{
					Debug.Log(itemDataList.name);
					continue;
				}

				if (!itemData.Validate())
					continue;

				try
				{
					// A duplicate id makes Add throw: the first item stays, and the duplicate's
					// store entries are still added below.
					_database.Add(itemData.Id, itemData);
				}
				catch
				{
					Debug.LogError("Duplicated item found in database: " + itemData.Id);
				}

				for(int i = 0; i < itemData.StoreData.Length; i++)
				{
					itemData.StoreData[i].CategoryColor = itemDataList.CategoryColor;
					// Set before the Add call because StoreDatabase builds its key from
					// ItemData.Id.
					itemData.StoreData[i].ItemData = itemData;

					_storeDatabase.Add(itemData.StoreData[i]);
                }
			}
		}
	}

    IEnumerator IEnumerable.GetEnumerator()
    {
       return GetEnumerator();
    }

	public ItemData this[string id]
	{
		get
		{
			ItemData item;

			if (_database.TryGetValue(id, out item))
			{
				return item;
			}

			return null;
		}
	}

	public IEnumerator<ItemData> GetEnumerator()
	{
		return _database.Values.GetEnumerator();
	}

	public StoreDatabase StoreDatabase
	{
		get
		{
			return _storeDatabase;
		}
	}

}
