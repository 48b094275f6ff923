/*
 * Graph node that opens a reasoning puzzle and resumes the flow through its onSuccess port once
 * the puzzle is solved.
 */
using UnityEngine;
using XNode;
using System;

[CreateNodeMenu("流程节点/开启推理")]
public class ReasoningFlowNode : GameFlowNode
{
    [Input]
    public Nothing input;
    [Output]
    public Nothing onSuccess;
    [Output]
    public Nothing onFail;

    public ReasoningPuzzleSO puzzleData;

    public override Color GetNodeColor()
    {
        return new Color(0.5f, 0.2f, 0.6f); // Purple-ish
    }

    public override GameFlowNode Execute(Action<GameFlowNode> onComplete = null)
    {
        if (ReasoningManager.Instance != null && puzzleData != null)
        {
            // 注册成功事件监听，触发后自动注销
            ReasoningManager.ReasoningEvent onSolved = null;
            // The handler removes itself on its first call, so one solve advances the flow once.
            // If the manager or the puzzle data is missing, nothing is registered and onComplete
            // is never called.
            onSolved = () => {
                ReasoningManager.Instance.OnPuzzleSolved -= onSolved;
                onComplete?.Invoke(GetNextNode("onSuccess"));
            };
            ReasoningManager.Instance.OnPuzzleSolved += onSolved;
            
            // 开启推理
            ReasoningManager.Instance.StartPuzzle(puzzleData);
        }
        
        // 这里非阻塞执行，所以返回null，由事件回调触发下一步
        return null;
    }
}
