/*
 * Minimal xNode task graph. Each task node has one entry and one exit port, GetNextNode follows
 * the exit wire, and Execute logs and returns true.
 */
using XNode;
using UnityEngine;

public abstract class BaseTaskNode : Node
{
    [Input(backingValue = ShowBackingValue.Never)] 
    public BaseTaskNode entry;
    [Output]
    public BaseTaskNode exit;

    public BaseTaskNode GetNextNode()
    {
        var port = GetOutputPort("exit");
        // Returns null for an unwired exit or for a connected node that isn't a BaseTaskNode.
        if (port == null || !port.IsConnected) return null;
        return port.Connection.node as BaseTaskNode;
    }

    public virtual bool Execute()
    {
        Debug.Log($"Executing node: {name}");
        return true;
    }
}

[CreateNodeMenu("Tasks/Simple Task")]
public class SimpleTaskNode : BaseTaskNode 
{
    [TextArea]
    public string taskDescription;
    public bool isCritical; // Example of an "Attribute"

    public override bool Execute()
    {
        // Logs the node name through the base class before logging its own description.
        base.Execute();
        Debug.Log($"Processing Task: {taskDescription} (Critical: {isCritical})");
        return true;
    }
}

[CreateAssetMenu(menuName = "Task Graph/New Graph", fileName = "New Task Graph")]
public class TaskGraph : NodeGraph
{
}
