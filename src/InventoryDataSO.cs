/*
 * Defines one kind of item as a ScriptableObject asset, with display data, type, stacking and
 * consumption settings. InventorySystem indexes these assets by itemId, so an asset with an empty
 * itemId cannot be added by ID.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewInventoryData", menuName = "Inventory System/Inventory Data")]
public class InventoryDataSO : ScriptableObject
{
    [Header("基础信息")]
    public string itemId = "item_001";
    public string itemName = "物品名称";
    public string description = "物品描述";
    public Sprite icon;
    
    [Header("物品属性")]
    public GlobalEnums.ItemType itemType = GlobalEnums.ItemType.Prop;
    public int maxStack = 1;
    [Tooltip("初始库存/可用次数")]
    public int initialStock = 1;
    public bool isConsumable = false;
    [Tooltip("是否可以调查")]
    public bool canInvestigate = false;
    public bool isKeyItem = false;
    
    [Header("其他")]
    public int value = 0;
    public GameObject prefab;
}
