/*
 * Picks store entries to suggest to a player. For one equip type, it filters the store database
 * and the player's inventory to equippable items of that type and finds the highest-scoring owned
 * and store items. It then picks a recommended store item and adds that item's store entries to
 * the result when the store's best outscores what the player owns. AddItemToList filters every
 * addition by store or mini-store visibility and skips entries already listed. Other entry points
 * run this for four equip types or add potion entries of one type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public static class ItemSugestionController
{
    /// <summary>
    /// Either value of fullStore yields every entry in StoreDatabase; the flag takes effect later,
    /// in AddItemToList.
    /// </summary>
    private static void GetStoreElements(ref IEnumerable<StoreData> queryStore, bool fullStore)
    {
        if (fullStore)
        {
            queryStore = from i in GameManager.Instance.StoreDatabase select i;
        }
        else
        {
            queryStore = from i in GameManager.Instance.StoreDatabase select i;
        }
    }

    private static ItemEquippable FindBestItemOnStore(ref ArrayList selectedCandidates)
    {
        ItemEquippable bestItemOnStore = null;

        // Get the store item with the best score
        foreach (StoreData data in selectedCandidates)
        {
            ItemEquippable itemEquippableStore = data.ItemData as ItemEquippable;
            // Using >= means that on equal scores the later candidate wins; an empty list returns
            // null.
            if ((bestItemOnStore == null) || (itemEquippableStore.GetScore() >= bestItemOnStore.GetScore()))
            {
                bestItemOnStore = itemEquippableStore;
            }
        }

        return bestItemOnStore;
    }

    private static ItemEquippable FindBestItemOwnedByPlayer(ArrayList ownedItens)
    {
        ItemEquippable bestItemOwnedByPalyer = null;

        // Get the best item owned by the player
        foreach (ItemInventory data in ownedItens)
        {
            ItemEquippable itemEquippableOwned = data.ItemData as ItemEquippable;
            if ((bestItemOwnedByPalyer == null) || (itemEquippableOwned.GetScore() >= bestItemOwnedByPalyer.GetScore()))
            {
                bestItemOwnedByPalyer = itemEquippableOwned;
            }
        }

        return bestItemOwnedByPalyer;
    }

    private static ArrayList ExtractStoreInformation(IEnumerable<StoreData> queryStore, ItemEquippable.EquipType type)
    {
        ArrayList selectedCandidates = new ArrayList();

        foreach (StoreData data in queryStore)
        {
            ItemEquippable itemEquippableStore = data.ItemData as ItemEquippable;

            // The as cast yields null for items that are not ItemEquippable, and the implicit bool
            // check skips them before GetEquipType is called.
            if (itemEquippableStore && ItemEquippable.GetEquipType(itemEquippableStore) == type)
            {                   
                selectedCandidates.Add(data);
            }
        }

        return selectedCandidates;
    }

    private static ArrayList ExtractPlayerInformation(PlayerProfile playerProfile, ItemEquippable.EquipType type)
    {
        // Inventory entries whose ItemData tests false are dropped before the type filter.
        IEnumerable<ItemInventory> ownedItens = from i in playerProfile.PlayerInventory where i.ItemData select i;

        ArrayList candidates = new ArrayList();

        foreach (ItemInventory data in ownedItens)
        {
            ItemEquippable itemEquippableOwned = data.ItemData as ItemEquippable;
            if (itemEquippableOwned && ItemEquippable.GetEquipType(itemEquippableOwned) == type)
            {
                candidates.Add(data);
            }
        }

        return candidates;
    }

    /// <summary>
    /// Returns the lowest-scoring mini-store-visible candidate that scores above the best owned
    /// item, or the passed-in item if none qualifies. For example, with owned 10, store scores 8,
    /// 12, 15 and 20 and a start of 20: 8 is rejected, 12 replaces 20, and neither 15 nor 20 is
    /// below 12, giving 12.
    /// </summary>
    private static ItemEquippable FindRecomendedItem(ArrayList selectedCandidates, ItemEquippable recomendedItem, ItemEquippable bestItemOwned)
    {
        foreach (StoreData data in selectedCandidates)
        {
            ItemEquippable itemEquippableStore = data.ItemData as ItemEquippable;

            bool visible = false;
            // An item counts as visible if any of its store entries has VisibleOnMiniStore set,
            // independent of fullStore.
            for (int i = 0; i < itemEquippableStore.StoreData.Count(); i++)
            {
                if (itemEquippableStore.StoreData[i].VisibleOnMiniStore)
                {
                    visible = true;
                }
            }
            if (visible)
            {
                float itemScore = itemEquippableStore.GetScore();
                // With no owned item every score passes the first test; because both comparisons
                // are strict, an item tied with the owned best or with the current pick is not
                // chosen.
                if ((!bestItemOwned || itemScore > bestItemOwned.GetScore()) && itemScore < recomendedItem.GetScore())
                {
                    recomendedItem = itemEquippableStore;
                }
            }            
        }
            
        return recomendedItem;
    }

    public static void GetSuggestedItemOfType(ref ArrayList result, PlayerProfile playerProfile, ItemEquippable.EquipType type, bool fullStore)
    {
        IEnumerable<StoreData> queryStore = null;		
        GetStoreElements(ref queryStore, fullStore);

        ArrayList candidates = new ArrayList();

        ArrayList profileInformation = new ArrayList();

        // Get only the items that are equipables and are the same of the passed type    
        candidates = ExtractStoreInformation(queryStore, type);

        // Get player information
        profileInformation = ExtractPlayerInformation(playerProfile, type);			

        //Get current best item
        ItemEquippable bestItemOwned = FindBestItemOwnedByPlayer(profileInformation);

        ItemEquippable recomendedItem = null;
        ItemEquippable bestItemOnStore = null;

        // Get the store item with the best score
        bestItemOnStore = FindBestItemOnStore(ref candidates);
        recomendedItem = bestItemOnStore;

        recomendedItem = FindRecomendedItem(candidates, recomendedItem, bestItemOwned);

        // With no owned item of the type every store item scores higher; with none in the store
        // nothing is suggested.
        float bestOwnedScore = bestItemOwned ? bestItemOwned.GetScore() : 0;
        float bestStoreScore = bestItemOnStore ? bestItemOnStore.GetScore() : 0;
        if (bestOwnedScore < bestStoreScore)
        {
            // Every store entry of the recommended item is offered, each still filtered by
            // AddItemToList.
            for (int i = 0; i < recomendedItem.StoreData.Count(); i++)
            {
                AddItemToList(ref result, recomendedItem.StoreData[i], fullStore);
            }
        }
    }

    public static void GetSpecialSuggestedItemOfType(ref ArrayList result, PlayerProfile playerProfile, ItemEquippable.EquipType type, bool fullStore)
    {
        GetSuggestedItemOfType(ref result, playerProfile, type, fullStore);
		// Health potion suggestions are added after the equipment suggestion, into the same list.
		GetPotionSugestion(ref result,PlayerPotionSystem.PotionTypes.Health,fullStore);
    }

    private static void AddItemToList(ref ArrayList list, StoreData data, bool fullStore)
    {
        // && binds tighter than ||, so an entry counts if it is visible on the store being built:
        // VisibleOnStore for the full store, VisibleOnMiniStore otherwise.
        if (fullStore && data.VisibleOnStore || !fullStore && data.VisibleOnMiniStore)
        {
            if (!list.Contains(data))
            {
                list.Add(data);
            }
        }
    }

    public static void GetAllSuggestedItens(ref ArrayList result, PlayerProfile playerProfile, bool fullStore)
    {
        // The four types are collected into temp first so duplicates between them are dropped by
        // AddItemToList; the copy into result does not check what result already holds.
        ArrayList temp = new ArrayList();
        GetSuggestedItemOfType(ref temp, playerProfile, ItemEquippable.EquipType.Weapon, fullStore);
        GetSuggestedItemOfType(ref temp, playerProfile, ItemEquippable.EquipType.Armor, fullStore);
        GetSuggestedItemOfType(ref temp, playerProfile, ItemEquippable.EquipType.Shield, fullStore);
        GetSuggestedItemOfType(ref temp, playerProfile, ItemEquippable.EquipType.Helmet, fullStore);
        foreach (StoreData data in temp)
        {
            result.Add(data);
        }
        temp.Clear();
    }
    
    public static void GetPotionSugestion(ref ArrayList result, PlayerPotionSystem.PotionTypes type, bool fullStore)
    {
        IEnumerable<StoreData> queryStore = null;		
        GetStoreElements(ref queryStore, fullStore);
        foreach (StoreData data in queryStore)
        {
            ItemPotion itemPotionStore = data.ItemData as ItemPotion;
            // Matches potions by type and adds every store entry of each match; the Contains check
            // in AddItemToList keeps repeats out.
            if (itemPotionStore && itemPotionStore.Type == type)
            {
                for (int i = 0; i < itemPotionStore.StoreData.Count(); i++)
                {
                    AddItemToList(ref result, itemPotionStore.StoreData[i], fullStore);
                }
            }
        }
    }
}
