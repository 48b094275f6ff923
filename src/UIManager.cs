/*
 * Persistent singleton that shows and hides UI panels by enum name. Panels listed in the inspector
 * are indexed into a dictionary on Awake. ShowUIPanel uses that index first, then looks for an
 * active scene object named after the enum value, then tries a prefab, and registers whatever it
 * finds for later calls. Showing the pause panel also freezes game time, and hiding it restores
 * normal speed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIManager : MonoBehaviour
{
    public static UIManager Instance { get; private set; }

    [System.Serializable]
    public class UIPanel
    {
        public GlobalEnums.UIPanelName name;
        public GameObject panelObject;
    }

    public List<UIPanel> panels = new List<UIPanel>();
    private Dictionary<GlobalEnums.UIPanelName, GameObject> panelDict = new Dictionary<GlobalEnums.UIPanelName, GameObject>();

    private void Awake()
    {
        // A second copy destroys itself and returns before touching Instance or the registry, so
        // the first instance's panels are kept.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        // Kept across scene loads, so the registry outlives the scene that built it.
        DontDestroyOnLoad(gameObject);

        InitializePanels();
    }

    private void InitializePanels()
    {
        foreach (var panel in panels)
        {
            if (panel.panelObject != null)
            {
                // Entries with no object are skipped, and a repeated name keeps the last object
                // listed.
                panelDict[panel.name] = panel.panelObject;
            }
        }
    }

    public void UpdateInventoryUI()
    {
    }

    public void ShowUIPanel(GlobalEnums.UIPanelName panelName, bool show)
    {
        if (panelDict.ContainsKey(panelName))
        {
            GameObject panel = panelDict[panelName];
            // A registered panel that Unity has since destroyed compares equal to null, so the
            // call then does nothing.
            if (panel != null)
            {
                panel.SetActive(show);
                Debug.Log($"UI Panel {panelName} set to {show}");
                
                if (panelName == GlobalEnums.UIPanelName.PausePanel)
                {
                    // A timeScale of 0 stops time-scaled updates while paused, and 1 resumes them.
                    Time.timeScale = show ? 0 : 1;
                }
            }
        }
        else
        {
            // Try to find if exists but not registered (fallback)
            GameObject panel = GameObject.Find(panelName.ToString());
            if (panel != null)
            {
                Debug.Log($"UIManager: Found {panelName} in scene by name. Registering it.");
                var newPanel = new UIPanel { name = panelName, panelObject = panel };
                panels.Add(newPanel);
                panelDict[panelName] = panel;
                panel.SetActive(show);
                if (panelName == GlobalEnums.UIPanelName.PausePanel)
                    Time.timeScale = show ? 0 : 1;
            }
            else
            {
                // Try to load prefab dynamically
                GameObject prefab = LoadPanelPrefab(panelName);
                if (prefab != null)
                {
                    // Instantiated under the manager first, then moved under the first Canvas
                    // found. Passing false keeps its local layout instead of its world position.
                    GameObject instance = Instantiate(prefab, transform);
                    // Try to find canvas to parent to
                    Canvas canvas = FindObjectOfType<Canvas>();
                    if (canvas != null)
                        instance.transform.SetParent(canvas.transform, false);
                        
                    var newPanel = new UIPanel { name = panelName, panelObject = instance };
                    panels.Add(newPanel);
                    panelDict[panelName] = instance;
                    instance.SetActive(show);
                    
                     if (panelName == GlobalEnums.UIPanelName.PausePanel)
                        Time.timeScale = show ? 0 : 1;
                }
                else
                {
                    Debug.LogWarning($"UIManager: Panel {panelName} not registered and prefab not found.");
                }
            }
        }
    }
    
    /// <summary>
    /// Reads activeSelf, so a panel whose own flag is on counts as active even if its parent is
    /// hidden. Unregistered panels report false.
    /// </summary>
    public bool IsPanelActive(GlobalEnums.UIPanelName panelName)
    {
        if (panelDict.ContainsKey(panelName))
        {
            GameObject panel = panelDict[panelName];
            return panel != null && panel.activeSelf;
        }
        return false;
    }

    private GameObject LoadPanelPrefab(GlobalEnums.UIPanelName panelName)
    {
        switch (panelName) {
            case GlobalEnums.UIPanelName.MainMenuPanel: break;
            case GlobalEnums.UIPanelName.SaveLoadPanel: break;
            case GlobalEnums.UIPanelName.TerminalPanel: break;
            case GlobalEnums.UIPanelName.PausePanel: break;
        }
        return null;
    }
}
