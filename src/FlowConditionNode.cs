/*
 * Branches a game-flow graph on a check against GameManager state. GetNextNode runs CheckCondition
 * and follows the pass or fail output port, returning the connected node, or null when that port
 * has no connection. The check compares a flag with an expected bool, compares an integer variable
 * with a constant, or asks the clue manager whether a clue is held. Every path that cannot decide
 * returns false, so it takes the fail branch.
 */
using Fungus;
using UnityEngine;
using XNode;

[Node.CreateNodeMenu("Game Flow/Condition")]
public class FlowConditionNode : GameFlowBaseNode
{
    public enum ConditionType
    {
        GameFlag,
        GameVariable,
        HasClue
    }

    public enum CompareOp
    {
        Equal,
        Greater,
        Less
    }

    public ConditionType type;
    public string key; // Flag Name or Variable Name
    
    [Header("For GameFlag")]
    public bool expectedFlagValue = true;

    [Header("For GameVariable")]
    public int comparisonValue;
    public CompareOp operation;

    // Output Ports
    [Output]
    public Empty pass;
    [Output]
    public Empty fail;

    public override GameFlowBaseNode GetNextNode()
    {
        // These strings must match the field names pass and fail, because xNode names each output
        // port after its field.
        string portName = CheckCondition() ? "pass" : "fail";
        NodePort port = GetOutputPort(portName);
        
        if (port != null && port.IsConnected)
        {
            return port.Connection.node as GameFlowBaseNode;
        }
        return null;
    }

    private bool CheckCondition()
    {
        // With no GameManager the condition counts as failed, and the flow goes down the fail
        // branch.
        if (GameManager.Instance == null) return false;

        switch (type)
        {
            case ConditionType.GameFlag:
                // A flag that was never set reads as false, so with expectedFlagValue false an
                // unset flag passes.
                return GameManager.Instance.GetGameFlag(key) == expectedFlagValue;

            case ConditionType.GameVariable:
                // A missing variable reads as 0. For example, Less with comparisonValue 1 passes
                // for a key that was never set.
                int val = GameManager.Instance.GetGameVariable(key);
                switch (operation)
                {
                    case CompareOp.Equal: return val == comparisonValue;
                    case CompareOp.Greater: return val > comparisonValue;
                    case CompareOp.Less: return val < comparisonValue;
                }
                break;
            
            case ConditionType.HasClue:
                if (GameManager.Instance.clueManager != null)
                {
                    return GameManager.Instance.clueManager.HasClue(key);
                }
                break;
        }
        return false;
    }
}
