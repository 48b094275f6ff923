/*
 * Persistent singleton whose SaveGame and LoadGame only log the slot name. File-based saving with
 * numbered slots is done by SaveSystem.
 */
using UnityEngine;

public class SaveLoadManager : MonoBehaviour
{
    public static SaveLoadManager Instance { get; private set; }

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        if (transform.parent == null) DontDestroyOnLoad(gameObject);
    }

    public void SaveGame(string saveName)
    {
        Debug.Log("Saving game to slot: " + saveName);
    }

    public void LoadGame(string saveName)
    {
        Debug.Log("Loading game from slot: " + saveName);
    }
}
