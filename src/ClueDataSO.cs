/*
 * Defines a collectible clue as an asset: its id, texts, reasoning type, importance, stock
 * settings, suspense flags, related clues and combination recipes. ClueManager registers clues
 * under clueId and reads isCombinable and combinations to add the result clue once every required
 * clue has been found.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 线索数据ScriptableObject
/// 定义可收集的线索信息
/// </summary>
[CreateAssetMenu(fileName = "NewClueData", menuName = "Clue System/Clue Data")]
public class ClueDataSO : ScriptableObject
{
    [Header("基础信息")]
    public string clueId = "clue_001";
    public string clueName = "线索名称";
    [TextArea(3, 5)]
    public string description = "线索描述";
    public ReasoningType reasoningType = ReasoningType.Clue;
    public ClueCategory category;

    [Header("重要性")]
    [Range(1, 10)]
    public int importance = 1;

    [Header("消耗设置")]
    [Tooltip("是否为消耗品")]
    public bool isConsumable = true;
    [Tooltip("初始库存/可用次数")]
    public int initialStock = 1;
    [Tooltip("是否可以调查")]
    public bool canInvestigate = true;

    [Header("悬疑元素")]
    public bool isFalseClue;      // 是否为假线索
    public bool isHidden;         // 是否隐藏线索

    [Header("相关线索")]
    public List<ClueDataSO> relatedClues;  // 相关线索

    [Header("组合线索")]
    public bool isCombinable;     // 是否可组合
    public ClueCombination[] combinations; // 线索组合

    [Header("视觉表现")]
    public Sprite clueImage;      // 线索图片
    public GameObject cluePrefab;  // 线索预制体
}

[System.Serializable]
public class ClueCombination
{
    /// <summary>
    /// A recipe matches only when every listed clue has been found; an empty list matches at once.
    /// </summary>
    public List<ClueDataSO> requiredClues; // 所需线索
    /// <summary>
    /// When null, a matching recipe only logs its description and adds nothing.
    /// </summary>
    public ClueDataSO resultClue;          // 结果线索
    public bool autoCombine;               // 是否自动组合
    public string combinationDescription = "组合描述";
}
