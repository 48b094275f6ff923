using UnityEngine;
using UnityEngine.SceneManagement;
using XNode;
using System.Collections;

/// <summary>
/// Loads a scene and, when waitForLoad is set and a load was started, holds the flow until any
/// scene finishes loading, plus the delay.
/// </summary>
[Node.CreateNodeMenu("Game Flow/Load Scene")]
public class SceneLoadNode : GameFlowBaseNode
{
    public GlobalEnums.SceneName sceneName;
    
    [Tooltip("Wait for scene to load before continuing flow?")]
    public bool waitForLoad = true;
    
    [Tooltip("Wait time after load (e.g. for FadeIn)")]
    public float delayAfterLoad = 2.0f;

    public override bool OnExecute()
    {
        Debug.Log($"GameFlow: Loading Scene {sceneName}");
        
        if (GameManager.Instance != null)
        {
            GameManager.Instance.LoadScene(sceneName);
        }

        if (waitForLoad && GameManager.Instance != null)
        {
            // Subscribe to scene load event
            SceneManager.sceneLoaded += OnSceneLoaded;
            return false; // Pause flow
        }
        
        return true;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Unsubscribe to avoid leaks
        SceneManager.sceneLoaded -= OnSceneLoaded;
        
        // We rely on the GameFlowManager to be still active in DontDestroyOnLoad
        if (delayAfterLoad > 0)
        {
             if (GameFlowManager.Instance != null)
             {
                 // The coroutine runs on GameFlowManager, since a node asset cannot run coroutines
                 // and the manager outlives the scene change.
                 GameFlowManager.Instance.StartCoroutine(WaitAndContinue());
             }
        }
        else
        {
            if (GameFlowManager.Instance != null)
            {
                GameFlowManager.Instance.Next();
            }
        }
    }
    
    private IEnumerator WaitAndContinue()
    {
        yield return new WaitForSeconds(delayAfterLoad);
        if (GameFlowManager.Instance != null)
        {
            GameFlowManager.Instance.Next();
        }
    }
}
