/*
 * Serializable data classes describe a faction's departments, the positions inside them, and the
 * standing between two factions, so Unity can show and save them in the inspector. The only logic
 * turns a relationship value into a status label.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 势力部门信息
/// </summary>
[System.Serializable]
public partial class FactionDepartment
{
    public string departmentName;
    public string description;
    public List<string> functions = new List<string>();
    public List<FactionPosition> positions = new List<FactionPosition>();
}

/// <summary>
/// 势力职位信息
/// </summary>
[System.Serializable]
public partial class FactionPosition
{
    public string positionName;
    public string description;
    public List<string> responsibilities = new List<string>();
    public List<string> permissions = new List<string>();
}

/// <summary>
/// 势力间关系定义
/// </summary>
[System.Serializable]
public class FactionRelationship
{
    public FactionType factionA;
    public FactionType factionB;
    [Range(-100, 100)]
    public int relationshipValue;  // -100到100，负值表示敌对，正值表示友好
    /// <summary>
    /// This is stored separately from relationshipValue. GetRelationshipDescription never reads or
    /// writes this field, so the two can disagree if only one is edited.
    /// </summary>
    public string status = "中立";  // 敌对/紧张/不友好/中立/友善/友好/盟友
    public List<string> conflictPoints = new List<string>();     // 冲突点
    public List<string> cooperationPoints = new List<string>();  // 合作点
    public List<string> historicalEvents = new List<string>();   // 历史事件
    
    /// <summary>
    /// 获取关系描述
    /// </summary>
    public string GetRelationshipDescription()
    {
        // Thresholds are checked from most hostile upward and the first hit wins. For example, -50
        // fails <= -80 but passes <= -50 and gives 紧张, 19 gives 中立, and 20 gives 友善.
        if (relationshipValue <= -80) return "敌对";
        if (relationshipValue <= -50) return "紧张";
        if (relationshipValue <= -20) return "不友好";
        if (relationshipValue < 20) return "中立";
        if (relationshipValue < 50) return "友善";
        if (relationshipValue < 80) return "友好";
        return "盟友";
    }
}
