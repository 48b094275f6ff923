/*
 * Persistent singleton that writes game state to one JSON file per slot and reads it back.
 * SaveGame gathers flags, variables, scene, character states, inventory and found clue IDs from
 * GameManager and its subsystems into a GameSaveData. It serializes that with Newtonsoft.Json and
 * raises OnSaveCompleted. LoadGame parses the file, restores the same parts in turn, loads the
 * saved scene last, then raises OnLoadCompleted.
 */
using UnityEngine;
using System.IO;
using Newtonsoft.Json;
using System;

public class SaveSystem : MonoBehaviour
{
    public static SaveSystem Instance { get; private set; }
    
    [Header("存档设置")]
    public int maxSaveSlots = 10;
    public string saveFileName = "game_save";
    public int autoSaveSlot = 0;
    
    // 事件
    public event Action OnSaveCompleted;
    public event Action OnLoadCompleted;
    
    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        
        Instance = this;
        
        if (transform.parent == null)
        {
            DontDestroyOnLoad(gameObject);
        }
    }
    
    // 保存游戏
    public void SaveGame(int slot)
    {
        // Collection and path building happen before the try, so only serialization and the write
        // are caught. After a caught failure, OnSaveCompleted is not raised.
        GameSaveData saveData = CollectGameData();
        
        string savePath = GetSaveFilePath(slot);
        
        try
        {
            string json = JsonConvert.SerializeObject(saveData);
            File.WriteAllText(savePath, json);
            
            Debug.Log($"游戏保存成功: Slot {slot}");
            OnSaveCompleted?.Invoke();
        }
        catch (Exception e)
        {
            Debug.LogError($"保存失败: {e.Message}");
        }
    }
    
    // 自动保存
    public void AutoSave()
    {
        Debug.Log("正在自动存档...");
        // Uses autoSaveSlot, 0 unless changed in the inspector, so each auto save overwrites that
        // slot's file.
        SaveGame(autoSaveSlot);
    }
    
    // 加载游戏
    public bool LoadGame(int slot)
    {
        string savePath = GetSaveFilePath(slot);
        
        // A missing file returns false without touching the current state. A parse or apply
        // failure is logged and also returns false, but parts applied before the failure stay
        // applied.
        if (!File.Exists(savePath))
        {
            Debug.LogWarning($"存档不存在: {savePath}");
            return false;
        }
        
        try
        {
            GameSaveData saveData = JsonConvert.DeserializeObject<GameSaveData>(File.ReadAllText(savePath));
            
            ApplyGameData(saveData);
            
            Debug.Log($"游戏加载成功: Slot {slot}");
            OnLoadCompleted?.Invoke();
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError($"加载失败: {e.Message}");
            return false;
        }
    }
    
    // 收集游戏数据
    private GameSaveData CollectGameData()
    {
        // saveTime is local time as text, in year-month-day hour:minute:second form.
        GameSaveData data = new GameSaveData
        {
            saveTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
        };
        
        // The same state that ApplyGameData restores
        GameManager gm = GameManager.Instance;
        // Without a GameManager, the file holds only saveTime and empty collections, with
        // currentScene null.
        if (gm == null) return data;
        // Copies of the flag and variable dictionaries are stored, so later changes in GameManager
        // don't alter the snapshot.
        data.gameFlags = new System.Collections.Generic.Dictionary<string, bool>(gm.gameFlags);
        data.gameVariables = new System.Collections.Generic.Dictionary<string, int>(gm.gameVariables);
        data.currentScene = gm.GetCurrentScene().ToString();
        if (gm.characterManager != null) data.characterStates = gm.characterManager.SaveCharacterStates();
        if (gm.inventorySystem != null) data.inventoryItemIds = gm.inventorySystem.GetAllItems().ConvertAll(item => item.itemId);
        if (gm.clueManager != null) data.foundClueIds = gm.clueManager.GetAllFoundClues().ConvertAll(clue => clue.clueData.clueId);
        return data;
    }
    
    // 应用游戏数据
    private void ApplyGameData(GameSaveData data)
    {
        // Replaces the flag and variable dictionaries, clears and then rebuilds the inventory and
        // clues from stored IDs, and switches scene last, so the other parts are in place before
        // the scene load starts.
        if (GameManager.Instance == null) return;
        
        // 恢复游戏标志
        GameManager.Instance.gameFlags = new System.Collections.Generic.Dictionary<string, bool>(data.gameFlags);
        GameManager.Instance.gameVariables = new System.Collections.Generic.Dictionary<string, int>(data.gameVariables);
        
        // 恢复角色状态
        if (GameManager.Instance.characterManager != null)
        {
            GameManager.Instance.characterManager.LoadCharacterStates(data.characterStates);
        }
        
        // 恢复背包
        if (GameManager.Instance.inventorySystem != null)
        {
            GameManager.Instance.inventorySystem.ClearInventory();
            foreach (var itemId in data.inventoryItemIds)
            {
                GameManager.Instance.inventorySystem.AddItemById(itemId);
            }
        }
        
        // 恢复线索
        if (GameManager.Instance.clueManager != null)
        {
            GameManager.Instance.clueManager.ClearAllClues();
            foreach (var clueId in data.foundClueIds)
            {
                GameManager.Instance.clueManager.AddClueById(clueId);
            }
        }
        
        // 切换到保存的场景
        GlobalEnums.SceneName savedScene;
        // A scene name that does not parse to GlobalEnums.SceneName is skipped, leaving the
        // current scene as it is.
        if (Enum.TryParse(data.currentScene, out savedScene))
        {
            GameManager.Instance.LoadScene(savedScene);
        }
    }
    
    // 获取存档文件路径
    private string GetSaveFilePath(int slot)
    {
        // Creates the Saves folder under persistentDataPath on demand, even when called from
        // HasSave. Example: saveFileName game_save and slot 3 give Saves/game_save_3.save.
        string saveDir = Path.Combine(Application.persistentDataPath, "Saves");
        if (!Directory.Exists(saveDir))
        {
            Directory.CreateDirectory(saveDir);
        }
        
        return Path.Combine(saveDir, $"{saveFileName}_{slot}.save");
    }
    
    // 检查存档是否存在
    public bool HasSave(int slot)
    {
        return File.Exists(GetSaveFilePath(slot));
    }
}

// 游戏存档数据
[System.Serializable]
public class GameSaveData
{
    public string saveTime;
    public string currentScene;
    public System.Collections.Generic.Dictionary<string, bool> gameFlags = new System.Collections.Generic.Dictionary<string, bool>();
    public System.Collections.Generic.Dictionary<string, int> gameVariables = new System.Collections.Generic.Dictionary<string, int>();
    public System.Collections.Generic.Dictionary<string, CharacterState> characterStates = new System.Collections.Generic.Dictionary<string, CharacterState>();
    public System.Collections.Generic.List<string> inventoryItemIds = new System.Collections.Generic.List<string>();
    public System.Collections.Generic.List<string> foundClueIds = new System.Collections.Generic.List<string>();
}
