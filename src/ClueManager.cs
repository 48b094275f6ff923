/*
 * Tracks which clues the player has found, against a registry of every known clue asset. Start
 * fills allClues from Resources/Clues and then from the inspector array. AddClue records a clue
 * once with a time stamp and may trigger an autosave. CheckClueCombinations checks the recipes on
 * found clues and adds their results through AddClue, so a newly combined clue also autosaves.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 线索管理器
/// 跟踪已收集的线索
/// 支持存档/读档
/// </summary>
public class ClueManager : MonoBehaviour
{
    [Header("线索数据库")]
    public ClueDataSO[] clueDatabase;

    private Dictionary<string, ClueDataSO> allClues = new Dictionary<string, ClueDataSO>();
    /// <summary>
    /// Keyed by clueId, each entry holding the asset plus per-playthrough details.
    /// </summary>
    private Dictionary<string, FoundClue> foundClues = new Dictionary<string, FoundClue>();

    private void Start()
    {
        InitializeClueDatabase();
    }

    private void InitializeClueDatabase()
    {
        // 优先从 Resources 文件夹加载所有线索数据
        // 这样只要把 SO 放到 Assets/Resources/Clues 下，游戏里就能用了
        ClueDataSO[] resourceClues = Resources.LoadAll<ClueDataSO>("Clues");
        foreach (var clue in resourceClues)
        {
            RegisterClue(clue);
        }

        // 同时也注册手动分配的（如果存在）
        if (clueDatabase != null)
        {
            // Registered after the Resources assets, so these replace any with the same id.
            foreach (var clue in clueDatabase)
            {
                RegisterClue(clue);
            }
        }
    }

    private void RegisterClue(ClueDataSO clue)
    {
        if (clue == null || string.IsNullOrEmpty(clue.clueId)) return;

        allClues[clue.clueId] = clue;
    }

    /// <summary>
    /// 通过ID添加线索
    /// </summary>
    public void AddClueById(string clueId)
    {
        // Unknown ids are ignored silently. Passing false means adding by id never autosaves.
        if (allClues.ContainsKey(clueId))
        {
            AddClue(allClues[clueId], false);
        }
    }

    public void AddClue(ClueDataSO clue, bool triggerEvents = true)
    {
        if (clue == null || string.IsNullOrEmpty(clue.clueId)) return;

        // A clue already found keeps its original entry; its time and location are not refreshed.
        if (!foundClues.ContainsKey(clue.clueId))
        {
            // locationFound is always "未知" here, and timeFound is the local clock as
            // hours:minutes, for example "14:05".
            foundClues[clue.clueId] = new FoundClue
            {
                clueData = clue,
                locationFound = "未知",
                timeFound = System.DateTime.Now.ToString("HH:mm"),
                isExamined = false
            };

            Debug.Log($"发现新线索: {clue.clueName}");

            // 立即触发自动存档
            if (triggerEvents && SaveSystem.Instance != null)
            {
                SaveSystem.Instance.AutoSave();
            }
        }
        else
        {
            Debug.Log($"线索已存在: {clue.clueName}");
        }
    }

    public bool HasClue(string clueId)
    {
        return foundClues.ContainsKey(clueId);
    }

    public FoundClue GetClue(string clueId)
    {
        if (!foundClues.ContainsKey(clueId)) return null;
        return foundClues[clueId];
    }

    public List<FoundClue> GetAllFoundClues()
    {
        return new List<FoundClue>(foundClues.Values);
    }

    /// <summary>
    /// 检查线索组合
    /// </summary>
    public void CheckClueCombinations()
    {
        // Iterates a snapshot because CombineClues can add to foundClues during the loop, and
        // changing a dictionary while enumerating it throws. Results added during this pass are
        // not scanned until the next call: with A+B→C and C+D→E, one call adds only C.
        foreach (var kvp in new List<KeyValuePair<string, FoundClue>>(foundClues))
        {
            ClueDataSO baseClue = kvp.Value.clueData;

            // 检查线索自身的组合
            if (baseClue.isCombinable && baseClue.combinations != null)
            {
                foreach (var combination in baseClue.combinations)
                {
                    // Recipes are re-checked on every call, so a satisfied recipe logs its success
                    // message each time even when its result is already found.
                    if (CanCombineClues(combination))
                    {
                        CombineClues(combination);
                    }
                }
            }
        }
    }

    private bool CanCombineClues(ClueCombination combination)
    {
        foreach (var requiredClue in combination.requiredClues)
        {
            if (!foundClues.ContainsKey(requiredClue.clueId))
            {
                return false;
            }
        }
        return true;
    }

    private void CombineClues(ClueCombination combination)
    {
        Debug.Log($"组合线索成功: {combination.combinationDescription}");

        // 创建组合后的新线索
        if (combination.resultClue != null && !foundClues.ContainsKey(combination.resultClue.clueId))
        {
            AddClue(combination.resultClue);
        }
    }

    /// <summary>
    /// 清除所有线索（用于新游戏）
    /// </summary>
    public void ClearAllClues()
    {
        // Only found clues are cleared; the registry of known clues stays loaded.
        foundClues.Clear();
    }

}

[System.Serializable]
public class FoundClue
{
    public ClueDataSO clueData;
    public string locationFound;
    public string timeFound;
    public bool isExamined;  // 是否已仔细检查
}
