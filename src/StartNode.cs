using UnityEngine;
using XNode;

/// <summary>
/// Entry marker for the graph. It does nothing itself, so the flow moves straight to its exit.
/// </summary>
[Node.CreateNodeMenu("Game Flow/Start")]
public class StartNode : GameFlowBaseNode
{
    // The Start node is just a marker. 
    // It passes control to the next node immediately.

    public override bool OnExecute()
    {
        Debug.Log("Game Flow Started.");
        return true; // Continue flow
    }
}
