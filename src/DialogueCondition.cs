/*
 * Serializable data for one dialogue condition: the variable to test, typed comparison values and
 * an operator.
 */
using UnityEngine;
using System;

/// <summary>
/// 对话条件类
/// </summary>
[Serializable]
public class DialogueCondition
{
    public ConditionType type;
    public string variableName;
    public bool boolValue;
    public int intValue;
    public string stringValue;
    public ComparisonOperator comparison;
}
