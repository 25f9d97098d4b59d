/*
 * Keeps the player's item stacks in a dictionary keyed by item Id, each stack holding its ItemData
 * and a count. Adding increments or creates a stack, and removing decrements and drops the stack
 * at zero. The potion helpers use fixed keys. Save writes each stack as [id, amount] under
 * "Items", and Load rebuilds stacks by resolving ids through GameManager's ItemDatabase.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;


/// <summary>
/// A class, so changing Amount on a stack read from the inventory changes the stored stack.
/// </summary>
public class ItemInventory {
	
	private ItemData _itemData;
	private int _amount;
	
	public ItemData ItemData {
		get {return _itemData;}
		set {_itemData = value;}
	}
	
	public int Amount {
		get {return _amount;}
		set {_amount = value;}
	}
}

public class PlayerInventory : IEnumerable<ItemInventory>
{
	private const string SAVE_INVENTORY = "Items";

	private Dictionary<string, ItemInventory> _inventory = new Dictionary<string, ItemInventory>();
	
	System.Collections.IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
	
	/// <summary>
	/// Returns null for an unknown id instead of throwing.
	/// </summary>
	public ItemInventory this[string name]
	{
		get
		{
			ItemInventory itemInventory;
			if (_inventory.TryGetValue(name, out itemInventory))
			{
				return itemInventory;
			}
			return null;
		}
	}
	
	/// <summary>
	/// An existing potion stack stays unchanged and only logs a warning, while a new potion still
	/// starts at 1. Any other item adds 1.
	/// </summary>
	public void AddItem(ItemData itemData)
	{
		ItemInventory itemInventory;
		if (_inventory.TryGetValue(itemData.Id, out itemInventory))
		{
			if (ItemData.GetItemType(itemData) == ItemData.ItemType.Potion)
			{
				Debug.LogWarning("Ooops, to add an potion you must use PlayerInventory.AddItem(Item, Amount) method!");
			}
			else
			{
				itemInventory.Amount++;
			}
			_inventory[itemData.Id] = itemInventory;
		}
		else
		{
			itemInventory = new ItemInventory();
			itemInventory.ItemData = itemData;
			itemInventory.Amount = 1;
			_inventory.Add(itemData.Id, itemInventory);
		}
	}
	
	public void AddItem(ItemData itemData, int amount)
	{
		ItemInventory itemInventory;
		if (_inventory.TryGetValue(itemData.Id, out itemInventory))
		{
			itemInventory.Amount += amount;
			_inventory[itemData.Id] = itemInventory;
		}
		else
		{
			itemInventory = new ItemInventory();
			itemInventory.ItemData = itemData;
			itemInventory.Amount = amount;
			_inventory.Add(itemData.Id, itemInventory);
		}
	}
	
	/// <summary>
	/// Returns true only when the stack is removed. With 2 held it drops to 1 and returns false,
	/// and with 1 held the stack is removed and it returns true. An absent id also returns false.
	/// </summary>
	public bool RemoveItem(ItemData itemData)
	{
		ItemInventory itemInventory;
		if (_inventory.TryGetValue(itemData.Id, out itemInventory))
		{
			itemInventory.Amount--;
			if (itemInventory.Amount <= 0)
			{
				_inventory.Remove(itemData.Id);
				return true;
			}
			_inventory[itemData.Id] = itemInventory;
		}	
		return false;
	}
	
	public int GetItemAmount(ItemData itemData)
	{
		ItemInventory itemInventory;
		if (_inventory.TryGetValue(itemData.Id, out itemInventory))
		{					
			return itemInventory.Amount;			
		}		
		return 0;
	}	
	
	/// <summary>
	/// The analytics event is logged even when no health potion is held.
	/// </summary>
	public void ConsumeItemHealthPotion()
	{
		FlurryManager.Instance.ConsumeItemHealthPotion();
		ItemInventory itemInventory;
		if (_inventory.TryGetValue("HealthPotion", out itemInventory))
		{					
			RemoveItem(itemInventory.ItemData);
		}		
	}
	
	public void ConsumeItemStaminaPotion()
	{
		FlurryManager.Instance.ConsumeItemStaminaPotion();
		ItemInventory itemInventory;
		if (_inventory.TryGetValue("StaminaPotion", out itemInventory))
		{					
			RemoveItem(itemInventory.ItemData);
		}		
	}
	
	public void ConsumeItemAttackPotion()
	{
		FlurryManager.Instance.ConsumeItemAttackPotion();
		ItemInventory itemInventory;
		if (_inventory.TryGetValue("AttackPotion", out itemInventory))
		{					
			RemoveItem(itemInventory.ItemData);
		}		
	}
	
	public int GetHealthPotionAmount()
	{
		ItemInventory itemInventory;
		if (_inventory.TryGetValue("HealthPotion", out itemInventory))
		{					
			return itemInventory.Amount;			
		}		
		return 0;
	}
	
	public int GetStaminaPotionAmount()
	{
		ItemInventory itemInventory;
		if (_inventory.TryGetValue("StaminaPotion", out itemInventory))
		{					
			return itemInventory.Amount;			
		}		
		return 0;
	}
	
	public int GetAttackPotionAmount()
	{
		ItemInventory itemInventory;
		if (_inventory.TryGetValue("AttackPotion", out itemInventory))
		{					
			return itemInventory.Amount;			
		}		
		return 0;
	}

	public IEnumerator<ItemInventory> GetEnumerator()
	{
		return _inventory.Values.GetEnumerator();
	}

	public void Reset()
	{
		_inventory = new Dictionary<string, ItemInventory>();
	}

	/// <summary>
	/// Copies the values into a list before writing. Each entry is a two-element array of id and
	/// amount.
	/// </summary>
	public void Save(SaveObject saveObject, SaveDocument document)
	{
		SaveArray saveInventory = new SaveArray();

		List<ItemInventory> listInv = new List<ItemInventory>(_inventory.Values);

		foreach (var inv in listInv)
		{
			SaveArray itemArr = new SaveArray();
			itemArr.Add(inv.ItemData.Id);
			itemArr.Add(inv.Amount);
			saveInventory.Add(itemArr);
		}

		saveObject[SAVE_INVENTORY] = saveInventory;
	}

	/// <summary>
	/// Does not clear existing stacks, so loaded amounts are added to any already present. The
	/// casts expect each entry to be a string id followed by an int amount.
	/// </summary>
	public void Load(SaveObject saveObject, SaveDocument document)
	{
		SaveArray array = (SaveArray)saveObject[SAVE_INVENTORY];

		foreach (SaveArray itemArray in array)
		{
			ItemInventory inv = new ItemInventory();
			string id = (string)itemArray[0];
			inv.Amount = (int)itemArray[1];

			// Without a GameManager, loading stops here and the remaining entries are skipped.
			if (GameManager.Instance == null)
			{
				return;
			}

			ItemData itemData = GameManager.Instance.ItemDatabase[id];
			// Uses Unity object truthiness, so ids missing from the item database are skipped.
			if (itemData)
			{
				AddItem(itemData, inv.Amount);
			}
		}
	}
}
