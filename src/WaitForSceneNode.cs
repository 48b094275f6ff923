/*
 * Pauses the flow until the target scene is active, then waits delayAfterLoad seconds on a
 * coroutine hosted by GameFlowManager before advancing. If that scene is already active, the delay
 * starts at once. Otherwise the node listens to sceneLoaded, ignores other scenes, and
 * unsubscribes on the first load whose name matches.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using XNode;
using System.Collections;

[Node.CreateNodeMenu("Game Flow/Wait For Scene")]
public class WaitForSceneNode : GameFlowBaseNode
{
    [Tooltip("The scene name to wait for")]
    public GlobalEnums.SceneName targetScene;
    
    [Tooltip("Time to wait after scene loads (e.g. for FadeIn)")]
    public float delayAfterLoad = 2.0f;
    
    public override bool OnExecute()
    {
        // Check if already in scene
        if (SceneManager.GetActiveScene().name == targetScene.ToString())
        {
            Debug.Log($"GameFlow: Already in scene {targetScene}, waiting delay...");
            if (GameFlowManager.Instance != null)
            {
                // The coroutine goes on after the delay; with no GameFlowManager the flow stays paused.
                GameFlowManager.Instance.StartCoroutine(WaitAndContinue());
            }
            return false; 
        }
        
        Debug.Log($"GameFlow: Waiting for player to enter scene {targetScene}...");
        SceneManager.sceneLoaded += OnSceneLoaded;
        return false; // Pause flow
    }
    
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Scene names are compared with the enum member's name, so the enum spelling must match
        // the scene name exactly.
        if (scene.name == targetScene.ToString())
        {
            Debug.Log($"GameFlow: Target scene {targetScene} loaded.");
            SceneManager.sceneLoaded -= OnSceneLoaded;
            
            if (GameFlowManager.Instance != null)
            {
                GameFlowManager.Instance.StartCoroutine(WaitAndContinue());
            }
        }
    }
    
    /// <summary>
    /// Runs on GameFlowManager because this node is an xNode asset rather than a MonoBehaviour and
    /// cannot start coroutines itself.
    /// </summary>
    private IEnumerator WaitAndContinue()
    {
        yield return new WaitForSeconds(delayAfterLoad);
        if (GameFlowManager.Instance != null)
        {
            GameFlowManager.Instance.Next();
        }
    }
}
