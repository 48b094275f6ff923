/*
 * Base class for xNode flow nodes. An override of Execute runs its step and passes the next node
 * to onComplete, which ReasoningFlowNode finds by output port name through GetNextNode.
 */
using UnityEngine;
using XNode;
using System;

// 基础流程节点，用于非视觉的流程控制
public abstract class GameFlowNode : Node
{
    // 节点执行逻辑
    // onComplete: 执行完成后的回调，用于流转到下一个节点
    // 返回值: 下一个要执行的节点 (或者同步执行流转后返回null)
    public virtual GameFlowNode Execute(Action<GameFlowNode> onComplete = null)
    {
        // 默认实现：没有耗时操作，直接以 null 调用回调
        // 具体的节点需要重写此方法
        if (onComplete != null) onComplete(null);
        return null;
    }
    
    // 辅助：获取标准下一个节点
    public GameFlowNode GetNextNode(string portName)
    {
        NodePort outputPort = GetOutputPort(portName);
        if (outputPort != null && outputPort.IsConnected)
        {
            // Gives null when the port is absent or unwired, or when the connected node isn't a
            // GameFlowNode.
            return outputPort.Connection.node as GameFlowNode;
        }
        return null;
    }
    
    public virtual Color GetNodeColor()
    {
        return Color.white;
    }
}
