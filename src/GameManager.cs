/*
 * Holds game state that persists across scenes. One surviving instance keeps the sub-manager
 * references, a day counter, the time period, string-keyed flags and integer variables. Absent
 * flags read as false and absent variables as 0. Time changes go through SetTime, which raises
 * OnTimeUpdated. AdvanceTime steps through the TimePeriod values, wrapping to the first and
 * raising the day. Scene loads go through SceneLoader when one exists, and otherwise straight to
 * Unity's SceneManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    [Header("Game Data")]
    public ChapterDataSO currentChapter;
    
    [Header("Core Managers")]
    public CharacterManager characterManager;
    public InventorySystem inventorySystem;
    public ClueManager clueManager;
    public SaveLoadManager saveLoadManager;
    
    [Header("Time System")]
    public int currentDay = 1;
    public GlobalEnums.TimePeriod currentTime;
    public string overrideDateString;
    
    public Dictionary<string, bool> gameFlags = new Dictionary<string, bool>();
    public Dictionary<string, int> gameVariables = new Dictionary<string, int>();

    // Events
    public event Action<int, GlobalEnums.TimePeriod> OnTimeUpdated;
    public event Action<string> OnDateStringUpdated;

    public const string DefaultYearPrefix = "2022年 第";
    public const string DefaultYearSuffix = "天";

    private GlobalEnums.SceneName currentScene;

    private void Awake()
    {
        // A second instance, such as one placed in a later scene, destroys its own object, so
        // Instance keeps pointing at the first.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        
        // Initialize sub-managers if needed, but prefer assigning them in Inspector or finding them here
        if (characterManager == null) characterManager = GetComponentInChildren<CharacterManager>();
        if (inventorySystem == null) inventorySystem = GetComponentInChildren<InventorySystem>();
        if (clueManager == null) clueManager = GetComponentInChildren<ClueManager>();
        if (saveLoadManager == null) saveLoadManager = GetComponentInChildren<SaveLoadManager>();
    }

    public GlobalEnums.SceneName GetCurrentScene()
    {
        GlobalEnums.SceneName currentSceneName;
        // If the active scene name is not a SceneName member, the last successfully parsed value
        // is returned, or the enum default if none was ever parsed.
        if (Enum.TryParse(SceneManager.GetActiveScene().name, out currentSceneName))
        {
            currentScene = currentSceneName;
        }
        return currentScene;
    }

    public void LoadScene(GlobalEnums.SceneName sceneName)
    {
        if (SceneLoader.Instance != null)
        {
            SceneLoader.Instance.LoadScene(sceneName);
        }
        else
        {
            // Fallback if SceneLoader is missing
            SceneManager.LoadScene(sceneName.ToString());
        }
    }

    public bool GetGameFlag(string flagName)
    {
        // Absent flags read as false, so this cannot tell an unset flag from one set to false.
        return gameFlags.ContainsKey(flagName) && gameFlags[flagName];
    }

    public void SetGameFlag(string flagName, bool value)
    {
        if (gameFlags.ContainsKey(flagName))
        {
            gameFlags[flagName] = value;
        }
        else
        {
            gameFlags.Add(flagName, value);
        }
        
        Debug.Log($"Game Flag Set: {flagName} = {value}");
    }

    public int GetGameVariable(string varName)
    {
        if (gameVariables.ContainsKey(varName))
        {
            return gameVariables[varName];
        }
        return 0;
    }

    public void SetGameVariable(string varName, int value)
    {
        if (gameVariables.ContainsKey(varName))
        {
            gameVariables[varName] = value;
        }
        else
        {
            gameVariables.Add(varName, value);
        }
        
        Debug.Log($"Game Variable Set: {varName} = {value}");
    }

    public void SetTime(GlobalEnums.TimePeriod newTime)
    {
        currentTime = newTime;
        Debug.Log($"Time set to: Day {currentDay}, {currentTime}");
        OnTimeUpdated?.Invoke(currentDay, currentTime);
    }

    public void AdvanceTime()
    {
        // Advance to next time period
        int nextTimeIndex = (int)currentTime + 1;
        // The wrap compares against the count of enum values, so TimePeriod values must run 0 to
        // n-1 with no gaps. For example, with four periods, index 3 + 1 = 4 wraps to 0 and the day
        // goes up.
        if (nextTimeIndex >= Enum.GetValues(typeof(GlobalEnums.TimePeriod)).Length)
        {
            nextTimeIndex = 0;
            currentDay++;
            Debug.Log($"Time advanced to next day: Day {currentDay}");
        }
        
        // Going through SetTime means OnTimeUpdated fires after the day increment, so listeners
        // receive the new day.
        SetTime((GlobalEnums.TimePeriod)nextTimeIndex);
    }
    
    public string GetTimePeriodString()
    {
        return currentTime.ToString();
    }

    public void SetDateString(string dateString)
    {
        // The string is stored as given, and OnDateStringUpdated subscribers receive the same
        // value.
        overrideDateString = dateString;
        OnDateStringUpdated?.Invoke(overrideDateString);
    }
}
