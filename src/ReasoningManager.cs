/*
 * Single persistent manager for the deduction board. It keeps a pool of clues and inventory items
 * with a stock count for each entry, a limited set of slots, and the current puzzle's recipes.
 * Entries reach the pool from StartPuzzle, the two add methods and recipe outputs. Slotting,
 * single-entry investigation and direct pair combining look up a matching recipe, and
 * ExecuteCombination consumes the inputs, adds the outputs, sets flags and reports a solve. UI
 * refreshes from OnStateUpdated after each change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ReasoningManager : MonoBehaviour
{
    public static ReasoningManager Instance { get; private set; }

    public delegate void ReasoningEvent();

    [Header("Current Puzzle")]
    public ReasoningPuzzleSO currentPuzzle;
    
    // Available Nodes (Clues) in the pool
    private List<ClueDataSO> availableNodes = new List<ClueDataSO>();

    // Available Inventory (Items) in the pool
    private List<InventoryDataSO> availableInventory = new List<InventoryDataSO>();
    /// <summary>
    /// A stock entry stays in place after its item leaves the pool at zero. That is why adding the
    /// item again starts from initialStock instead of incrementing.
    /// </summary>
    private Dictionary<InventoryDataSO, int> inventoryStocks = new Dictionary<InventoryDataSO, int>();

    // Active Slots for combination
    private List<object> activeSlots = new List<object>();

    // Stock Management
    private Dictionary<ClueDataSO, int> clueStocks = new Dictionary<ClueDataSO, int>();

    // Events
    public event ReasoningEvent OnPuzzleStarted;
    public event ReasoningEvent OnStateUpdated; // Generic update for UI refresh
    public event ReasoningEvent OnPuzzleSolved;

    void Awake()
    {
        // Later duplicates destroy themselves, so Instance stays the first manager, which survives
        // scene loads.
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Switches the current puzzle and empties the slots but keeps the pool and stocks, so entries
    /// gathered earlier stay usable. A starting node already in the pool is skipped, so restarting
    /// a puzzle does not raise its stock.
    /// </summary>
    public void StartPuzzle(ReasoningPuzzleSO puzzle)
    {
        currentPuzzle = puzzle;
        // 不清空 availableNodes，允许在推理过程中获取新物品
        activeSlots.Clear();

        // With a null puzzle, currentPuzzle becomes null and OnPuzzleStarted is not raised.
        // TryInvestigate, CheckCombination and TryCombine then return null.
        if (puzzle == null) return;
        
        // 添加 StartingNodes 到 pool
        foreach(var node in puzzle.startingNodes)
        {
            if (!availableNodes.Contains(node))
            {
                AddNodeToAvailable(node);
            }
        }
        
        Debug.Log($"Reasoning Puzzle Started: {puzzle.title}");
        OnPuzzleStarted?.Invoke();
    }

    public void AddNodeToAvailable(ClueDataSO node)
    {
        if (node == null) 
        {
             return;
        }
        Debug.Log($"[ReasoningManager] AddClueToAvailable: {node.clueName} (ID: {node.clueId})");
        
        if (!availableNodes.Contains(node))
        {
            availableNodes.Add(node);
            // Example: a clue with initialStock 0 enters at 1. Once consumed to 0 it leaves the
            // pool, and a later add sets it to 1 again rather than adding 1.
            if (!clueStocks.ContainsKey(node) || clueStocks[node] <= 0)
            {
                // A new or used-up clue starts at its initialStock, or at 1 when that is zero or
                // negative; adding it again adds one.
                clueStocks[node] = node.initialStock > 0 ? node.initialStock : 1;
            }
        }
        else if (clueStocks.ContainsKey(node))
        {
            clueStocks[node]++;
        }
        else
        {
             // Should not happen if contained but logic ensures consistency usually.
             clueStocks[node] = 1;
        }
        OnStateUpdated?.Invoke();
    }
    
    /// <summary>
    /// Same pool and stock rules as AddNodeToAvailable, applied to inventory items.
    /// </summary>
    public void AddInventoryToAvailable(InventoryDataSO item)
    {
        if (item == null) return;
        
        if (!availableInventory.Contains(item))
        {
            availableInventory.Add(item);
            if (!inventoryStocks.ContainsKey(item) || inventoryStocks[item] <= 0)
            {
                inventoryStocks[item] = item.initialStock > 0 ? item.initialStock : 1;
            }
        }
        else if (inventoryStocks.ContainsKey(item))
        {
            inventoryStocks[item]++;
        }
        else
        {
            inventoryStocks[item] = 1;
        }
        OnStateUpdated?.Invoke();
    }

    /// <summary>
    /// Accepts only clues and items that are in the pool and not already slotted, up to
    /// currentPuzzle.slotCount. Each accepted entry triggers an immediate recipe check, which
    /// clears the slots when a recipe fires. Example: with slotCount 3 and three entries placed, a
    /// fourth is refused with a log.
    /// </summary>
    public void AddNodeToSlot(object node)
    {
        if (!(node is ClueDataSO) && !(node is InventoryDataSO)) return;
        
        // 严格检查：只有当物品在可用列表中时，才能放入卡槽
        if (node is ClueDataSO clue && !availableNodes.Contains(clue)) return;
        if (node is InventoryDataSO item && !availableInventory.Contains(item)) return;

        if (activeSlots.Contains(node)) return; // Already in slot
        
        if (activeSlots.Count >= currentPuzzle.slotCount)
        {
            Debug.Log("Slots full!");
            return;
        }
        
        activeSlots.Add(node);
        OnStateUpdated?.Invoke();
        
        // Check for combination immediately
        CheckCombination();
    }

    /// <summary>
    /// Removing an entry that isn't slotted does nothing and raises no event.
    /// </summary>
    public void RemoveNodeFromSlot(object node)
    {
        if (activeSlots.Contains(node))
        {
            activeSlots.Remove(node);
            OnStateUpdated?.Invoke();
        }
    }

    /// <summary>
    /// Runs the first recipe, in list order, whose inputs are exactly this one clue or this one
    /// item and nothing of the other kind. The entry need not be in the pool or a slot. Returns the
    /// recipe's clue output, which is null for item-only results, or null when nothing matches.
    /// </summary>
    public ClueDataSO TryInvestigate(object node)
    {
        if (currentPuzzle == null || node == null) return null;
        
        if (node is ClueDataSO clue)
        {
            // Search for a combination that contains this single node
            foreach (var combo in currentPuzzle.combinations)
            {
                // Check if inputs contain exactly this clue (and nothing else)
                bool clueMatch = (combo.inputs != null && combo.inputs.Count == 1 && combo.inputs[0] == clue);
                bool itemMatch = (combo.inputItems == null || combo.inputItems.Count == 0);
                
                if (clueMatch && itemMatch)
                {
                    return ExecuteCombination(combo);
                }
            }
        }
        else if (node is InventoryDataSO invItem)
        {
            // Support investigating Inventory items (e.g. Magnifying Glass)
            foreach (var combo in currentPuzzle.combinations)
            {
               bool itemMatch = (combo.inputItems != null && combo.inputItems.Count == 1 && combo.inputItems[0] == invItem);
               bool clueMatch = (combo.inputs == null || combo.inputs.Count == 0);
               
               if (itemMatch && clueMatch)
               {
                   return ExecuteCombination(combo);
               }
            }
        }
        
        return null; // Nothing found
    }

    /// <summary>
    /// Splits the slotted entries by type and runs the first recipe, in list order, that
    /// IsCombinationMatch accepts.
    /// </summary>
    public ClueDataSO CheckCombination()
    {
        if (currentPuzzle == null || activeSlots.Count < 2) return null;

        // Extract clues and items from activeSlots
        List<ClueDataSO> currentClues = new List<ClueDataSO>();
        List<InventoryDataSO> currentItems = new List<InventoryDataSO>();

        foreach (var item in activeSlots)
        {
            if (item is ClueDataSO c) currentClues.Add(c);
            else if (item is InventoryDataSO i) currentItems.Add(i);
        }
        
        // Check against all combinations
        foreach (var combo in currentPuzzle.combinations)
        {
            if (IsCombinationMatch(combo, currentClues, currentItems))
            {
                return ExecuteCombination(combo);
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Matches when the counts of clues and items equal the recipe's and every required input is
    /// present, so order doesn't matter and a null input list counts as empty. Example: recipe
    /// clues {A, B} match slots {B, A} but not {A, C} or {A, B, C}.
    /// </summary>
    private bool IsCombinationMatch(ReasoningCombination combo, List<ClueDataSO> currentClues, List<InventoryDataSO> currentItems)
    {
        int comboClueCount = combo.inputs != null ? combo.inputs.Count : 0;
        int comboItemCount = combo.inputItems != null ? combo.inputItems.Count : 0;
        
        // Quick check on count
        if (comboClueCount != currentClues.Count) return false;
        if (comboItemCount != currentItems.Count) return false;
        
        // Check Clues
        if (combo.inputs != null)
        {
            foreach (var requiredClue in combo.inputs)
            {
                if (!currentClues.Contains(requiredClue)) return false;
            }
        }
        
        // Check Items
        if (combo.inputItems != null)
        {
            foreach (var requiredItem in combo.inputItems)
            {
                if (!currentItems.Contains(requiredItem)) return false;
            }
        }
        
        return true;
    }

    /// <summary>
    /// Combines two entries directly, without checking the pool or the slots. Objects that are
    /// neither clue nor item go into neither list.
    /// </summary>
    public ClueDataSO TryCombine(object nodeA, object nodeB)
    {
        if (currentPuzzle == null || nodeA == null || nodeB == null) return null;
        
        // Direct combination for the match button: the pair is matched by the slots' rule, with
        // clues and items apart, so clue + clue and clue + item both work
        var pairClues = new List<ClueDataSO>();
        var pairItems = new List<InventoryDataSO>();
        foreach (var node in new[] { nodeA, nodeB })
        {
            if (node is ClueDataSO c) pairClues.Add(c);
            else if (node is InventoryDataSO i) pairItems.Add(i);
        }
        foreach (var combo in currentPuzzle.combinations)
        {
            if (IsCombinationMatch(combo, pairClues, pairItems))
            {
                return ExecuteCombination(combo);
            }
        }
        
        return null;
    }

    /// <summary>
    /// Applies a recipe in a fixed order: consume consumable inputs, clear the slots, add outputs,
    /// set the trigger flag, report a solve, then raise OnStateUpdated. Returns the clue output, or
    /// null when the recipe only yields an item. resultName is used only for the log.
    /// </summary>
    private ClueDataSO ExecuteCombination(ReasoningCombination combo)
    {
        string resultName = "Unknown";
        if (combo.output != null) resultName = combo.output.clueName;
        else if (combo.outputItem != null) resultName = combo.outputItem.itemName;
        
        Debug.Log($"Combination Found! Result: {resultName}");
        
        // 1. 处理消耗 (Clues)
        if (combo.inputs != null)
        {
            foreach (var input in combo.inputs)
            {
                // Stock drops by one per use; at zero the entry leaves the pool, and a later add
                // starts its stock afresh.
                if (input.isConsumable) 
                {
                    if (clueStocks.ContainsKey(input))
                    {
                        clueStocks[input]--;
                        if (clueStocks[input] <= 0)
                        {
                            availableNodes.Remove(input);
                        }
                    }
                    else
                    {
                        // A consumable input with no stock entry is removed outright.
                        availableNodes.Remove(input);
                    }
                }
            }
        }
        
        // 2. 处理消耗 (Inventory Items)
        if (combo.inputItems != null)
        {
            foreach (var itemInput in combo.inputItems)
            {
                if (itemInput.isConsumable)
                {
                    if (inventoryStocks.ContainsKey(itemInput))
                    {
                        inventoryStocks[itemInput]--;
                        if (inventoryStocks[itemInput] <= 0)
                        {
                            availableInventory.Remove(itemInput);
                        }
                    }
                    else
                    {
                        availableInventory.Remove(itemInput);
                    }
                }
            }
        }
        
        // 3. 清理 Active Slots
        activeSlots.Clear();
        
        // 4. 添加产出
        if (combo.output != null)
        {
            // Outputs are added after inputs are consumed. So when an output is also one of the
            // consumed inputs, that entry comes back with fresh or raised stock.
            AddNodeToAvailable(combo.output);
        }
        if (combo.outputItem != null)
        {
            AddInventoryToAvailable(combo.outputItem);
        }
        
        // 5. 处理 Trigger Flag
        if (!string.IsNullOrEmpty(combo.triggerFlag))
        {
            GameManager.Instance.SetGameFlag(combo.triggerFlag, true);
        }
        
        // 6. Check Solved
        if (combo.output != null && combo.output == currentPuzzle.finalConclusion)
        {
            // A solve requires the recipe's clue output to be the puzzle's finalConclusion. Solve
            // handlers run before the closing OnStateUpdated.
            Debug.Log("Puzzle Solved!");
            OnPuzzleSolved?.Invoke();
        }
        
        OnStateUpdated?.Invoke();
        return combo.output;
    }

    /// <summary>
    /// These return the live lists, not copies, so a caller that edits them changes the manager's
    /// state directly.
    /// </summary>
    public List<ClueDataSO> GetAvailableNodes() => availableNodes;
    public List<InventoryDataSO> GetAvailableInventory() => availableInventory;
    public List<object> GetActiveSlots() => activeSlots;
}
