/*
 * Pauses the flow until the player calls the character whose ID exactly equals targetCharacterID.
 * OnExecute subscribes to the phone call event. The matching call unsubscribes and asks
 * GameFlowManager to advance. Other calls are ignored and leave the subscription in place.
 */
using UnityEngine;
using XNode;

[Node.CreateNodeMenu("Game Flow/Wait For Phone Call")]
public class WaitForPhoneCallNode : GameFlowBaseNode
{
    [Tooltip("The ID or Name of the character being called")]
    public string targetCharacterID;

    public override bool OnExecute()
    {
        PhoneCallManager.Instance.OnPhoneCallStarted += OnPhoneCallStarted;
        Debug.Log($"GameFlow: Waiting for player to call {targetCharacterID}...");
        return false; // Pause flow
    }

    private void OnPhoneCallStarted(string characterID)
    {
        if (characterID == targetCharacterID)
        {
            Debug.Log($"GameFlow: Player called {targetCharacterID}. Resuming flow.");
            PhoneCallManager.Instance.OnPhoneCallStarted -= OnPhoneCallStarted;
            
            if (GameFlowManager.Instance != null)
            {
                GameFlowManager.Instance.Next();
            }
        }
    }
}
