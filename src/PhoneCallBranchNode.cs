/*
 * Pauses a game-flow graph until the player calls one of the listed character IDs, then resumes
 * along the output port at that ID's list index. OnExecute clears the previous choice and
 * subscribes to the phone call event. A call to a listed ID unsubscribes, records the ID and asks
 * GameFlowManager to advance. Calls to unlisted IDs are logged and leave the node waiting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XNode;

[Node.CreateNodeMenu("Game Flow/Phone Call Branch")]
public class PhoneCallBranchNode : GameFlowBaseNode
{
    [Tooltip("List of Character IDs to wait for. Ports will be named 'branches 0', 'branches 1', etc.")]
    [Output(dynamicPortList = true)]
    public List<string> branches;

    [Tooltip("Wait indefinitely until one of the valid numbers is called?")]
    public bool loopUntilValidCall = true;

    // The ID of the character that was actually called
    private string selectedBranchID = "";

    public override bool OnExecute()
    {
        selectedBranchID = ""; // Reset

        // Subscribe to the phone call event
        PhoneCallManager.Instance.OnPhoneCallStarted += OnPhoneCallStarted;
        
        Debug.Log("GameFlow: Waiting for phone call branch...");
        return false; // Pause flow
    }

    // Override port logic to support dynamic ports "branches 0", "branches 1"
    public override GameFlowBaseNode GetNextNode()
    {
        // IndexOf returns the first match, so with a duplicated ID the later port is never chosen.
        // Before any valid call, the empty ID gives -1 and the result is null.
        int index = branches.IndexOf(selectedBranchID);
        if (index != -1)
        {
            // Construct dynamic port name
            string portName = "branches " + index;
            NodePort port = GetOutputPort(portName);
            
            if (port != null && port.IsConnected)
            {
                return port.Connection.node as GameFlowBaseNode;
            }
        }

        Debug.LogWarning($"PhoneCallBranchNode: No connection found for branch '{selectedBranchID}' or index error.");
        return null;
    }

    private void OnPhoneCallStarted(string characterID)
    {
        if (branches.Contains(characterID))
        {
            Debug.Log($"GameFlow: Valid branch call detected: {characterID}");

            // Unsubscribe immediately
            PhoneCallManager.Instance.OnPhoneCallStarted -= OnPhoneCallStarted;
            
            // Set before Next is called, because GetNextNode looks up its port from this value.
            selectedBranchID = characterID;

            // Resume Flow
            if (GameFlowManager.Instance != null)
            {
                GameFlowManager.Instance.Next();
            }
        }
        else
        {
            Debug.Log($"GameFlow: Call to {characterID} ignored (not in branch list).");
        }
    }
}
