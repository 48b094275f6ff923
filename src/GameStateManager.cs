/*
 * Keeps a separate store of global state that survives scene loads. It holds flags, integer
 * variables, unlocked map areas, quest progress, a recorded scene, and dialogue, inventory and
 * pause booleans. Getters return false, 0 or not-unlocked for unknown keys instead of throwing.
 * ResetGameState returns every field to its starting value. The scene value is whatever
 * SetCurrentScene last stored; it is not read from the active Unity scene.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 游戏状态管理器，用于保存全局变量和游戏状态
/// </summary>
public class GameStateManager : MonoBehaviour
{
    public static GameStateManager Instance { get; private set; }

    [Header("游戏状态")]
    public GlobalEnums.SceneName currentScene = GlobalEnums.SceneName.HomeScene;
    
    [Header("全局变量")]
    public Dictionary<string, bool> flags = new Dictionary<string, bool>();
    public Dictionary<string, int> variables = new Dictionary<string, int>();
    public List<string> unlockedMapAreas = new List<string>();

    [Header("玩家进度")]
    public int currentQuestProgress = 0;
    
    // 游戏状态
    public bool isInDialogue = false;
    public bool isInInventory = false;
    public bool isPaused = false;

    private void Awake()
    {
        // 单例模式
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        
        Instance = this;
        DontDestroyOnLoad(gameObject); // 跨场景保持
    }

    /// <summary>
    /// 设置全局标志
    /// </summary>
    public void SetFlag(string flagName, bool value)
    {
        // The indexer adds a missing key or overwrites an existing one, so repeated calls never
        // throw.
        flags[flagName] = value;
    }

    /// <summary>
    /// 获取全局标志
    /// </summary>
    public bool GetFlag(string flagName)
    {
        return flags.ContainsKey(flagName) ? flags[flagName] : false;
    }

    /// <summary>
    /// 检查条件表达式中的标志
    /// </summary>
    public bool CheckFlag(string flagName, bool expectedValue)
    {
        // Missing flags read as false, so CheckFlag(name, false) is true for a flag that was never
        // set.
        return GetFlag(flagName) == expectedValue;
    }

    /// <summary>
    /// 设置全局变量
    /// </summary>
    public void SetVariable(string varName, int value)
    {
        variables[varName] = value;
    }

    /// <summary>
    /// 获取全局变量
    /// </summary>
    public int GetVariable(string varName)
    {
        return variables.ContainsKey(varName) ? variables[varName] : 0;
    }

    /// <summary>
    /// 增加任务进度
    /// </summary>
    public void AddQuestProgress(int amount = 1)
    {
        // There are no bounds, so a negative amount lowers progress.
        currentQuestProgress += amount;
        Debug.Log($"任务进度增加: {amount}, 当前进度: {currentQuestProgress}");
    }

    /// <summary>
    /// 解锁地图区域
    /// </summary>
    public void UnlockMapArea(string areaID)
    {
        // The Contains check keeps each area ID in the list once. Unlocking the same area twice
        // neither adds a duplicate nor logs again.
        if (!unlockedMapAreas.Contains(areaID))
        {
            unlockedMapAreas.Add(areaID);
            Debug.Log($"解锁地图区域: {areaID}");
        }
    }

    /// <summary>
    /// 检查地图区域是否已解锁
    /// </summary>
    public bool IsMapAreaUnlocked(string areaID)
    {
        return unlockedMapAreas.Contains(areaID);
    }

    /// <summary>
    /// 获取当前场景
    /// </summary>
    public GlobalEnums.SceneName GetCurrentScene()
    {
        return currentScene;
    }

    /// <summary>
    /// 设置当前场景
    /// </summary>
    public void SetCurrentScene(GlobalEnums.SceneName scene)
    {
        currentScene = scene;
    }

    /// <summary>
    /// 重置游戏状态
    /// </summary>
    public void ResetGameState()
    {
        flags.Clear();
        variables.Clear();
        unlockedMapAreas.Clear();
        currentQuestProgress = 0;
        // HomeScene matches the field's initial value, so a reset state equals a fresh one here.
        currentScene = GlobalEnums.SceneName.HomeScene;
        isInDialogue = false;
        isInInventory = false;
        isPaused = false;
    }
}
