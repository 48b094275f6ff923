/*
 * Runs a linear story flow built as an xNode graph and connects story events to Fungus.
 * GameFlowManager finds the graph's StartNode and executes nodes one by one. When a node's
 * OnExecute returns true the flow moves on at once; when it returns false the flow waits until
 * something calls GameFlowManager.Next. ChapterNode sets date, chapter and time and continues;
 * DialogueFlowNode plays a dialogue graph through Fungus SayDialog and MenuDialog and calls Next
 * when that graph ends; EndingNode logs and stops. GameFlowHandler is a separate singleton whose
 * methods add clues, run named Flowchart blocks, load the game-over scene or open the reasoning
 * panel.
 */
using UnityEngine;
using Fungus;
using XNode;
using System.Collections.Generic;

#region Graph & Nodes

[CreateAssetMenu(fileName = "New Game Flow", menuName = "Game Flow/Graph")]
public class GameFlowGraph : NodeGraph
{
    public GameFlowBaseNode current;
}

[XNode.Node.CreateNodeMenu("Game Flow/Chapter")]
public class ChapterNode : GameFlowBaseNode
{
    public string chapterName;
    public ChapterDataSO chapterData;
    [TextArea]
    public string chapterDescription;
    
    /// <summary>
    /// When set, entering the chapter sets the time to startTime.
    /// </summary>
    public bool setTimeOnEnter;
    public GlobalEnums.TimePeriod startTime;

    /// <summary>
    /// Date and chapter are set only when both GameManager and chapterData exist, while the time
    /// jump needs only GameManager. Returning true makes the manager move straight to the next
    /// node.
    /// </summary>
    public override bool OnExecute()
    {
        // Setup Time
        if (GameManager.Instance != null && chapterData != null)
        {
            GameManager.Instance.SetDateString(chapterData.timeDisplay);
            GameManager.Instance.currentChapter = chapterData; // Update current chapter reference
        }
        if (setTimeOnEnter && GameManager.Instance != null) GameManager.Instance.SetTime(startTime);
        
        return true; 
    }
}

[XNode.Node.CreateNodeMenu("Game Flow/Dialogue")]
public class DialogueFlowNode : GameFlowBaseNode
{
    public DialogueEditor.DialogueGraph graphAsset;
    /// <summary>
    /// A copy of graphAsset is made on each OnExecute, so stepping through it leaves the asset
    /// untouched and each run starts from a fresh copy.
    /// </summary>
    private DialogueEditor.DialogueGraph runtimeGraph;
    
    public override bool OnExecute()
    {
        // A missing asset logs an error and returns true, so the flow skips this node instead of
        // waiting forever.
        if (graphAsset == null)
        {
            Debug.LogError("DialogueFlowNode: No Graph Asset assigned!");
            return true; // Skip to next
        }

        // Create runtime instance so multiple playthroughs don't conflict
        runtimeGraph = Object.Instantiate(graphAsset);
        
        // Start processing
        ProcessGraph(-1);
        
        // Return false because we wait for the graph to finish (finished by Next() call in graph or natural end)
        return false; 
    }

    /// <summary>
    /// Drives the dialogue graph one step at a time: index -1 advances without a choice, and an
    /// option's index picks that branch. Each step is re-entered from a Fungus callback, so the
    /// dialogue is a chain of callbacks rather than a loop. A DataType that is neither Dialogue nor
    /// Option ends the dialogue and advances the game flow.
    /// </summary>
    void ProcessGraph(int index)
    {
        // runtimeGraph is null until OnExecute has run, so a call before then does nothing.
        if (runtimeGraph == null) return;

        DialogueEditor.DialogueGraph.DataType type = runtimeGraph.Next(index);

        if (type == DialogueEditor.DialogueGraph.DataType.Dialogue)
        {
            // Use Fungus SayDialog
            SayDialog sayDialog = SayDialog.GetSayDialog();
            if (sayDialog != null)
            {
                sayDialog.SetActive(true);
                sayDialog.SetCharacterImage(runtimeGraph.dialogueInfo.sprite);
                sayDialog.NameText = runtimeGraph.dialogueInfo.name;
                // Fungus Say function: text, clearPrevious, waitForInput, fadeWhenDone, stopVoiceover, waitForVO, voiceoverClip, onComplete
                sayDialog.Say(runtimeGraph.dialogueInfo.context, true, true, true, true, false, null, () => {
                    // Runs when Fungus finishes the line and the player continues, then fetches
                    // the next step with -1.
                    ProcessGraph(-1);
                });
            }
            else
            {
                Debug.LogError("DialogueFlowNode: No active SayDialog found in the scene! Please add a Fungus SayDialog to the scene.");
            }
        }
        else if (type == DialogueEditor.DialogueGraph.DataType.Option)
        {
             MenuDialog menuDialog = MenuDialog.GetMenuDialog();
             if (menuDialog != null)
             {
                 menuDialog.SetActive(true);
                 menuDialog.Clear();
                 
                 List<string> options = runtimeGraph.optionInfo;
                 // A C# for loop shares one i across all iterations. Without the per-iteration
                 // copy below, every option would pass options.Count instead of its own index.
                 for (int i = 0; i < options.Count; i++)
                 {
                     int capturedIndex = i; // Closure capture
                     menuDialog.AddOption(options[i], delegate {
                         menuDialog.Clear();
                         menuDialog.SetActive(false);
                         ProcessGraph(capturedIndex);
                     });
                 }
             }
        }
        else
        {
            // If we reach here, we are done.
            if (GameFlowManager.Instance != null)
                GameFlowManager.Instance.Next();
        }
    }
}

[XNode.Node.CreateNodeMenu("Game Flow/Ending")]
public class EndingNode : GameFlowBaseNode
{
    public string endingID;
    [TextArea]
    public string endingDescription;
    public bool isGoodEnding;

    public override bool OnExecute()
    {
        // Returns false, and this node never calls Next, so the flow stays on the ending.
        Debug.Log($"GAME OVER - Ending: {endingID} ({endingDescription})");
        return false;
    }
}
#endregion

#region Manager & Handler

public class GameFlowManager : MonoBehaviour
{
    /// <summary>
    /// Singleton: Awake keeps the first instance and destroys later copies together with their
    /// GameObject. The survivor persists across scene loads.
    /// </summary>
    public static GameFlowManager Instance { get; private set; }

    public GameFlowGraph flowGraph;
    private GameFlowBaseNode currentNode;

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
    
    void Start()
    {
    }

    /// <summary>
    /// Only the first StartNode in the graph's node list is used. With no graph or no StartNode,
    /// nothing runs.
    /// </summary>
    public void StartFlow(bool restart = false)
    {
        if (flowGraph == null) return;
        
        // Find start node
        foreach (XNode.Node node in flowGraph.nodes)
        {
            if (node is StartNode)
            {
                currentNode = node as GameFlowBaseNode;
                ExecuteCurrentNode();
                return;
            }
        }
    }

    // Advance manually IF flow is waiting for a signal
    public void Next()
    {
        // Does nothing until StartFlow has set a node. When GetNextNode returns null, the flow
        // ends, and ExecuteCurrentNode logs that.
        if (currentNode == null) return;
        
        currentNode = currentNode.GetNextNode();
        ExecuteCurrentNode();
    }

    private void ExecuteCurrentNode()
    {
        if (currentNode == null) 
        {
            Debug.Log("Game Flow Reached End (No more nodes).");
            return;
        }
        
        // A run of nodes that all return true is walked recursively: ExecuteCurrentNode calls
        // Next, and Next calls ExecuteCurrentNode. This continues until a node returns false or
        // the end is reached.
        bool shouldProceed = currentNode.OnExecute();
        
        if (shouldProceed)
        {
            Next();
        }
    }
}

public class GameFlowHandler : MonoBehaviour
{
    public static GameFlowHandler Instance { get; private set; }

    [Header("Ending")]
    public string gameOverSceneName = "GameOver";

    [Header("Clues & Items")]
    public ClueDataSO alarmCallClue;
    public ClueDataSO suicidalTendenciesClue;
    public InventoryDataSO suicideNoteItem;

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

    public void ReceiveAnonymousCall()
    {
        Debug.Log("[GameFlow] Receiving Anonymous Call...");
        
        // The clue is added and the SMS scheduled only when both ReasoningManager and
        // alarmCallClue exist. Invoke finds ReceiveSMS on this component by name after 2 seconds;
        // nameof keeps that name in step with the method.
        if (ReasoningManager.Instance != null && alarmCallClue != null)
        {
            ReasoningManager.Instance.AddNodeToAvailable(alarmCallClue);
            Debug.Log($"[GameFlow] Clue Added: {alarmCallClue.clueName}");
            
            // Trigger SMS Sequence after a delay
            Invoke(nameof(ReceiveSMS), 2f);
        }
    }

    public void ReceiveSMS()
    {
        Debug.Log("[GameFlow] Receiving SMS...");
        
        // Try to find the Flowchart in the scene to trigger the block
        Flowchart flowchart = FindObjectOfType<Flowchart>();
        // Uses the first Flowchart FindObjectOfType returns. Without one, or without an
        // OnReceiveSMS block, nothing happens.
        if (flowchart != null && flowchart.HasBlock("OnReceiveSMS"))
        {
            flowchart.ExecuteBlock("OnReceiveSMS");
        }
    }

    public void OnTrustDecision(bool trust)
    {
        Debug.Log($"[GameFlow] Trust Decision: {(trust ? "Trust" : "Distrust")}");
    }

    public void OnSuicideMatchSuccess()
    {
        Debug.Log("[GameFlow] Suicide Match Success! Triggering final decision...");
        
        // Trigger Flowchart Block
        Flowchart flowchart = FindObjectOfType<Flowchart>();
        // Unlike ReceiveSMS, a missing block logs a warning here, but a missing Flowchart is still
        // silent.
        if (flowchart != null)
        {
            if (flowchart.HasBlock("FinalTrustDecision"))
            {
                flowchart.ExecuteBlock("FinalTrustDecision");
            }
            else
            {
                Debug.LogWarning("[GameFlow] Flowchart block 'FinalTrustDecision' not found!");
            }
        }
    }

    public void FinalDecision(bool trust)
    {
        // Only distrust has an effect, loading gameOverSceneName; trust only logs.
        if (trust)
        {
            // Continue the original flow
            Debug.Log("[GameFlow] Player chose TRUST. Continuing original flow...");
        }
        else
        {
            // Bad Ending: B Dies
            Debug.Log("[GameFlow] Player chose DISTRUST. B dies.");
            TriggerBadEnding();
        }
    }

    public void TriggerBadEnding()
    {
        Debug.Log("[GameFlow] Triggering Game Over...");
        // gameOverSceneName must name a scene included in the build settings for LoadScene to find
        // it.
        UnityEngine.SceneManagement.SceneManager.LoadScene(gameOverSceneName);
    }
    
    // Proceed to Reasoning (Called after "Goodbye" or final call)
    public void OpenReasoningPanel()
    {
        // Skipped silently when no UIManager exists.
        if (UIManager.Instance != null)
        {
            UIManager.Instance.ShowUIPanel(GlobalEnums.UIPanelName.ReasoningPanel, true);
        }
    }
}
#endregion
