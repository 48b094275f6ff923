/*
 * Sets one GameManager flag from the node's fields and always lets the flow continue at once. It
 * continues even when the flag cannot be set because GameManager is missing or the name is empty.
 */
using UnityEngine;
using XNode;

[Node.CreateNodeMenu("Game Flow/Set Game Flag")]
public class SetFlagNode : GameFlowBaseNode
{
    [Tooltip("The name of the flag to set")]
    public string flagName;

    [Tooltip("The value to set")]
    public bool value = true;

    public override bool OnExecute()
    {
        if (GameManager.Instance != null && !string.IsNullOrEmpty(flagName))
        {
            GameManager.Instance.SetGameFlag(flagName, value);
            Debug.Log($"GameFlow: Set Flag '{flagName}' to {value}");
        }
        else
        {
            Debug.LogWarning("GameFlow: Cannot set flag - GameManager missing or flag name empty");
        }

        return true; // Continue flow immediately
    }
}
