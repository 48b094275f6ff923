/*
 * Changes game time through GameManager when executed, either jumping to targetTime or stepping to
 * the next period. It always completes at once and does nothing when no GameManager exists.
 */
using UnityEngine;
using XNode;

[Node.CreateNodeMenu("Game Flow/Time Control")]
public class TimeNode : GameFlowBaseNode
{
    public enum TimeAction
    {
        SetTime,
        AdvanceTime
    }

    public TimeAction action;
    public GlobalEnums.TimePeriod targetTime;

    public override bool OnExecute()
    {
        if (GameManager.Instance == null) return true;

        switch (action)
        {
            case TimeAction.SetTime:
                GameManager.Instance.SetTime(targetTime);
                break;
            case TimeAction.AdvanceTime:
                GameManager.Instance.AdvanceTime();
                break;
        }

        return true; // Immediate completion
    }
}
