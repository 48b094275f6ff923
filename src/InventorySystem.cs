/*
 * Tracks the items the player holds as a list of item assets, capped at maxInventorySlots. A
 * lookup maps itemId to every InventoryDataSO loaded from a Resources folder named Items. Items
 * can be added by asset or by ID, removed, used and checked by asset or ID; consumables are
 * removed when used. Each list entry is one slot, and the same asset can fill several slots.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventorySystem : MonoBehaviour
{
    public static InventorySystem Instance { get; private set; }
    
    [Header("库存设置")]
    public int maxInventorySlots = 24;
    
    public List<InventoryDataSO> items = new List<InventoryDataSO>();
    private Dictionary<string, InventoryDataSO> itemDatabase = new Dictionary<string, InventoryDataSO>();

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        // Unity only keeps root objects alive across loads, so as a child this object lives as
        // long as its parent.
        if (transform.parent == null)
            DontDestroyOnLoad(gameObject);
        
        InitializeItemDatabase();
    }

    private void InitializeItemDatabase()
    {
        var loadedItems = Resources.LoadAll<InventoryDataSO>("Items");
        foreach (var item in loadedItems)
        {
            if (item != null && !string.IsNullOrEmpty(item.itemId))
            {
                // A later asset with the same itemId overwrites an earlier one. Assets with empty
                // IDs are skipped and cannot be added by ID.
                itemDatabase[item.itemId] = item;
            }
        }
    }

    public bool AddItemById(string itemId)
    {
        if (itemDatabase.TryGetValue(itemId, out InventoryDataSO item))
        {
            return AddItem(item);
        }
        Debug.LogWarning($"Item not found in database: {itemId}");
        return false;
    }

    public bool AddItem(InventoryDataSO item)
    {
        // maxStack is not consulted here, so every add takes a full slot. For example, with 24
        // slots the 25th add fails.
        if (items.Count >= maxInventorySlots)
        {
            Debug.LogWarning("库存已满！");
            return false;
        }

        items.Add(item);
        Debug.Log($"添加物品: {item.itemName}");
        
        return true;
    }

    public bool RemoveItem(InventoryDataSO item)
    {
        // List.Remove drops only the first matching entry, so copies of one asset are removed one
        // at a time.
        if (items.Remove(item))
        {
            Debug.Log($"移除物品: {item.itemName}");
            return true;
        }
        return false;
    }

    public void UseItem(InventoryDataSO item)
    {
        if (item == null) return;

        if (item.isConsumable)
        {
            Debug.Log($"使用消耗品: {item.itemName}");
            RemoveItem(item);
        }
        else
        {
            Debug.Log($"使用物品: {item.itemName}");
        }
    }

    public void CombineItems(InventoryDataSO item)
    {
        if (item == null) return;
        
        Debug.Log($"尝试组合物品: {item.itemName}");
        
        if (item.itemType == GlobalEnums.ItemType.None || item.itemType == GlobalEnums.ItemType.Clue)
        {
            Debug.Log($"组合任务物品: {item.itemName}，生成线索");
        }
    }

    public bool HasItem(InventoryDataSO item)
    {
        return items.Contains(item);
    }

    public bool HasItem(string itemId)
    {
        foreach (var item in items)
        {
            // Matches by ID, so any held asset with this itemId counts.
            if (item.itemId == itemId)
                return true;
        }
        return false;
    }

    public List<InventoryDataSO> GetAllItems()
    {
        // Returns a copy, so changing the returned list does not change the inventory.
        return new List<InventoryDataSO>(items);
    }

    public void ClearInventory()
    {
        items.Clear();
    }
    
    public void UpdateInventoryUI()
    {
    }
}
