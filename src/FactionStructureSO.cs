/*
 * Builds readable text for faction positions and departments: a position shows its name, rank and
 * description, and a department shows its name, description and one bulleted line per function.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 派系组织的职位信息
/// </summary>
public partial class FactionPosition
{
    public int rank = 1; // 职位等级
    public List<string> requiredQualifications = new List<string>(); // 必要资质

    /// <summary>
    /// 获取职位详情描述
    /// </summary>
    public string GetPositionDescription()
    {
        return $"{positionName} (等级{rank})\n" +
               $"描述: {description}";
    }
}

/// <summary>
/// 派系组织的部门或组织单位
/// </summary>
public partial class FactionDepartment
{
    /// <summary>
    /// 获取部门详情描述
    /// </summary>
    public string GetDepartmentDescription()
    {
        string desc = $"{departmentName}\n" +
                     $"{description}\n\n" +
                     $"职能:";
        // An empty functions list leaves the text ending at 职能: with no items.
        foreach (var func in functions)
        {
            desc += $"\n- {func}";
        }
        return desc;
    }
}
