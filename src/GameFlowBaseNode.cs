using System;
using XNode;

/// <summary>
/// Base of every flow node. OnExecute returning false pauses the flow until the node itself calls
/// GameFlowManager.Next.
/// </summary>
public abstract class GameFlowBaseNode : Node
{
    [Serializable]
    public class Empty
    {
    }

    [Input]
    public Empty entry;
    [Output]
    public Empty exit;

    /// <summary>
    /// Executes the node.
    /// Returns true if the node completes immediately (flow continues).
    /// Returns false if the node has started an asynchronous task (flow pauses).
    /// </summary>
    public virtual bool OnExecute()
    {
        // Default: Node does nothing and completes immediately
        return true;
    }

    /// <summary>
    /// Gets the next node to execute.
    /// Override this for conditional nodes.
    /// </summary>
    public virtual GameFlowBaseNode GetNextNode()
    {
        // The string must match the field name "exit". Only the first connection is followed, so
        // one exit leads to one node.
        NodePort port = GetOutputPort("exit");
        if (port != null && port.IsConnected)
        {
            return port.Connection.node as GameFlowBaseNode;
        }
        // A null return has no next node to run.
        return null;
    }
}
