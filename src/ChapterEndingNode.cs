/*
 * Decides a chapter's ending from GameManager flags, records it, and routes the flow graph to one
 * of four output ports. Execute stops with null when GameManager is absent. It sends chapter 1 to
 * EvaluateChapter1Ending, which reads fixed flag names, and handles every other chapter with the
 * inspector-set flag keys. Both paths finish with SaveAndAutoSave and then GetNextNode. The port
 * name is built as "ending" plus the id, so it must keep matching the field names ending1 to
 * ending4.
 */
using UnityEngine;
using XNode;

/// <summary>
/// 章节结局判定节点
/// 根据章节标志判定结局并应用标签
/// 这样设计的原因是将结局逻辑与对话流程分离，便于调整判定条件
/// </summary>
[CreateNodeMenu("流程节点/章节结局判定")]
public class ChapterEndingNode : GameFlowNode
{
    [Header("Configuration")]
    public int chapterId = 1;
    
    [Header("Flag Keys")]
    public string flagPlayerParticipated = "PlayerParticipated";
    public string flagRescueSuccess = "RescueSuccess";
    public string flagHelpedByC = "HelpedByC";
    public string flagHelpedByD = "HelpedByD";
    public string flagMetD = "MetD";
    public string flagFoundSafeHouse = "FoundSafeHouse";

    [Input]
    public NodePort input; // Flow input
    
    // Outputs correspond to Ending 1-4
    [Header("Outputs")]
    [Output]
    public NodePort ending1;
    [Output]
    public NodePort ending2;
    [Output]
    public NodePort ending3;
    [Output]
    public NodePort ending4;

    public override Color GetNodeColor()
    {
        return new Color(0.8f, 0.2f, 0.2f); // Red for Flow Control
    }

    public override GameFlowNode Execute(System.Action<GameFlowNode> onComplete = null)
    {
        // Returning null here ends the flow with no next node, and nothing is saved or marked
        // completed.
        if (GameManager.Instance == null)
        {
            Debug.LogError("GameManager is missing!");
            return null;
        }

        if (chapterId == 1)
        {
            return EvaluateChapter1Ending();
        }
        
        bool participated = GameManager.Instance.GetGameFlag(flagPlayerParticipated);
        bool rescued = GameManager.Instance.GetGameFlag(flagRescueSuccess);
        bool helpedByC = GameManager.Instance.GetGameFlag(flagHelpedByC);
        bool helpedByD = GameManager.Instance.GetGameFlag(flagHelpedByD);
        bool metD = GameManager.Instance.GetGameFlag(flagMetD);
        
        Debug.Log($"Evaluating Ending for Chapter {chapterId}...");
        
        // Every branch below overwrites this with a value from 1 to 4, so no port named "ending0"
        // is ever requested.
        int endingId = 0;

        // Determine chapter end state
        if (!participated)
        {
            endingId = 4;
            Debug.Log("Ending 4: A did not participate. C rescues B to D's safehouse.");
        }
        else if (rescued)
        {
            // Only HelpedByC chooses between endings 2 and 1; MetD and HelpedByD are logged but
            // never change the port taken.
            if (helpedByC)
            {
                endingId = 2;
                Debug.Log("Ending 2: A rescued B with C's help.");
                LogTags(metD, helpedByD);
            }
            else
            {
                endingId = 1;
                Debug.Log("Ending 1: A rescued B independently.");
                LogTags(metD, helpedByD);
                
                // B's shelter status
                if (!helpedByD && !GameManager.Instance.GetGameFlag(flagFoundSafeHouse))
                {
                    Debug.LogWarning("Ending 1 Note: B needs a safe place!");
                }
            }
        }
        else
        {
            endingId = 3;
            Debug.Log("Ending 3: Rescue Failed.");
            Debug.Log($"Tags: HelpedByC={helpedByC}, HelpedByD={helpedByD}");
        }

        // Saving happens before the next node is looked up, so whatever runs next already sees the
        // chapter marked completed.
        SaveAndAutoSave(endingId);
        
        // Return the node connected to the corresponding ending port
        return GetNextNode($"ending{endingId}");
    }

    /// <summary>
    /// Sealing is tested before participation. Sealed with C contacted gives 2 and sealed alone
    /// gives 1, even if the participation flag is false. When not sealed, missing participation
    /// gives 4, otherwise 3.
    /// </summary>
    private GameFlowNode EvaluateChapter1Ending()
    {
        bool institutionSealed = GameManager.Instance.GetGameFlag("Ch1_Institution_Sealed");
        bool cContactedInitially = GameManager.Instance.GetGameFlag("Ch1_C_Contacted");
        
        int endingId = 0;
        
        if (institutionSealed)
        {
            if (cContactedInitially)
            {
                endingId = 2;
                Debug.Log("Chapter 1 Ending 2: Institution Sealed with C's initial help.");
            }
            else
            {
                endingId = 1;
                Debug.Log("Chapter 1 Ending 1: Institution Sealed independently.");
            }
        }
        else
        {
            if (!GameManager.Instance.GetGameFlag(flagPlayerParticipated))
            {
                endingId = 4;
                Debug.Log("Chapter 1 Ending 4: Did not participate.");
            }
            else
            {
                endingId = 3;
                Debug.Log("Chapter 1 Ending 3: Failed to seal institution.");
            }
        }
        
        SaveAndAutoSave(endingId);
        return GetNextNode($"ending{endingId}");
    }


    /// <summary>
    /// For chapterId 2 and ending 3, this sets variable "Chapter2_Ending" to 3 and flag
    /// "Chapter2_Completed" to true. The autosave is skipped without a SaveSystem, but both values
    /// are still written.
    /// </summary>
    private void SaveAndAutoSave(int endingId)
    {
        GameManager.Instance.SetGameVariable($"Chapter{chapterId}_Ending", endingId);
        GameManager.Instance.SetGameFlag($"Chapter{chapterId}_Completed", true);
        
        if (SaveSystem.Instance != null)
        {
            SaveSystem.Instance.AutoSave();
        }
    }
    
    private void LogTags(bool metD, bool helpedByD)
    {
        Debug.Log($"Tags: MetD={metD}, HelpedByD={helpedByD}");
    }
}
