using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "Chapter1Puzzle", menuName = "Reasoning System/Puzzle Data")]
public class ReasoningPuzzleSO : ScriptableObject
{
    public string puzzleId = "ch1_puzzle_main";
    public string title = "寻找失踪的B";
    [TextArea]
    public string description = "通过收集证据和线索，确认B的下落并锁定犯罪机构。";
    [Header("Starting Nodes")]
    public List<ClueDataSO> startingNodes; // Initial clues available
    
    [Header("Puzzle Settings")]
    public int slotCount = 3;
    
    [Header("Combinations")]
    public List<ReasoningCombination> combinations;
    
    [Header("Goal")]
    public ClueDataSO finalConclusion;
}

[System.Serializable]
public class ReasoningCombination
{
    /// <summary>
    /// Matching is set-like: order is ignored, and a duplicate entry needs only one matching
    /// object.
    /// </summary>
    public List<ClueDataSO> inputs; // Required ingredients
    public List<InventoryDataSO> inputItems; // Required items from Inventory
    public ClueDataSO output; // Result
    public InventoryDataSO outputItem; // Result can be an item
    public string logicDescription; // "Gemini's recognition shows the face was tampered..."
    
    [Tooltip("Flag to set true when this combination is successfully executed")]
    public string triggerFlag;
}
