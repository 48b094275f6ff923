/*
 * Persistent singleton that loads one scene at a time asynchronously. It holds activation back
 * until loading is ready and at least minimumLoadTime has passed. Before loading it tells
 * GameStateManager the target scene. After activation it runs per-scene UI setup, raises
 * OnSceneLoadComplete, and waits out any remaining minimum time before accepting another request.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class SceneLoader : MonoBehaviour
{
    public static SceneLoader Instance { get; private set; }
    
    [Header("加载设置")]
    public float minimumLoadTime = 1.0f;
    
    private GlobalEnums.SceneName targetScene;
    private bool isLoading = false;
    
    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }
    
    // 事件：场景加载完成
    public delegate void SceneLoadEvent(GlobalEnums.SceneName loadedScene);
    public event SceneLoadEvent OnSceneLoadComplete;
    
    public void LoadScene(GlobalEnums.SceneName sceneName)
    {
        // Requests made while a load is in progress are dropped, not queued.
        if (isLoading) return;
        
        targetScene = sceneName;
        StartCoroutine(LoadSceneAsync());
    }
    
    IEnumerator LoadSceneAsync()
    {
        isLoading = true;
        float loadStartTime = Time.time;
        
        // 先设置游戏状态为当前场景，确保资料管理器知道要加载哪个场景的资料
        if (GameStateManager.Instance != null)
        {
            GameStateManager.Instance.SetCurrentScene(targetScene);
        }

        Debug.Log($"开始加载场景: {targetScene}");
        
        // 开始异步加载
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(targetScene.ToString());
        // While activation is held back, Unity stops reporting progress at 0.9 and isDone stays
        // false until activation is allowed.
        asyncLoad.allowSceneActivation = false;
        
        while (!asyncLoad.isDone)
        {
            // 加载进度从0到0.9（0.9到1.0是激活阶段）
            float progress = Mathf.Clamp01(asyncLoad.progress / 0.9f);
            
            // 当加载完成且达到最小加载时间时激活场景
            if (progress >= 0.9f && (Time.time - loadStartTime) >= minimumLoadTime)
            {
                // Progress is divided by 0.9, so the 0.9 threshold is reached at raw progress
                // 0.81. Example: with minimumLoadTime 1 and loading ready at 0.4 s, activation
                // waits until 1 s has passed.
                asyncLoad.allowSceneActivation = true;
            }
            
            yield return null;
        }
        
        // 场景加载完成，尝试恢复状态（如果需要）
        OnSceneLoaded();
        
        // 通知场景已加载完成
        OnSceneLoadComplete?.Invoke(targetScene);
        
        // 如果加载时间小于最小时间，等待剩余时间
        float elapsedTime = Time.time - loadStartTime;
        // isLoading stays true until this wait ends. So OnSceneLoadComplete listeners, which have
        // already run, cannot start a new load yet.
        if (elapsedTime < minimumLoadTime)
        {
            yield return new WaitForSeconds(minimumLoadTime - elapsedTime);
        }
        
        isLoading = false;
        Debug.Log($"场景加载完成: {targetScene}");
    }
    
    /// <summary>
    /// Picks setup by target scene. The three hologram scenes share one setup, and scenes not
    /// listed get none.
    /// </summary>
    private void OnSceneLoaded()
    {
        // 场景加载完成后的自动状态设置
        // 注意：BindingManager 在 Awake 时会自动恢复一次状态
        // 这里的逻辑可以作为备用或者用于初始化UI状态
        
        switch (targetScene)
        {
            case GlobalEnums.SceneName.HomeScene:
                SetupHomeScene();
                break;
            case GlobalEnums.SceneName.MapScene:
                SetupMapScene();
                break;
            case GlobalEnums.SceneName.ExploreScene:
                SetupExploreScene();
                break;
            case GlobalEnums.SceneName.NPCInteraction:
                SetupNPCInteractionScene();
                break;
            case GlobalEnums.SceneName.HologramView:
            case GlobalEnums.SceneName.HologramView01:
            case GlobalEnums.SceneName.HologramView02:
                SetupHologramViewScene();
                break;
        }
    }
    
    private void SetupHomeScene()
    {
        Debug.Log("设置家场景");
        // 状态通常由BindingManager和GameManager管理
    }
    
    private void SetupMapScene()
    {
        Debug.Log("设置地图场景");
        if (UIManager.Instance != null)
        {
            // ShowUIPanel is called with true here and with false in SetupExploreScene.
            UIManager.Instance.ShowUIPanel(GlobalEnums.UIPanelName.MapPanel, true);
        }
    }
    
    private void SetupExploreScene()
    {
        Debug.Log("设置探索场景");
        if (UIManager.Instance != null)
        {
            UIManager.Instance.ShowUIPanel(GlobalEnums.UIPanelName.MapPanel, false);
        }
    }
    
    private void SetupNPCInteractionScene()
    {
        Debug.Log("设置NPC交互场景");
    }
    
    private void SetupHologramViewScene()
    {
        Debug.Log("设置全息视角场景");
        if (UIManager.Instance != null)
        {
            UIManager.Instance.ShowUIPanel(GlobalEnums.UIPanelName.HologramPanel, true);
        }
    }
    
    // 检查是否正在加载
    public bool IsLoading()
    {
        // Lets callers check whether a LoadScene request would be ignored.
        return isLoading;
    }
}
