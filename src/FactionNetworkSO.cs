/*
 * Holds a faction network asset: pairwise faction connections, per-faction power ratings, faction
 * objectives and undercover agents, all kept as plain lists that the inspector or the methods
 * below edit. Lookups scan the lists in order and take the first match, and connection lookups
 * ignore which faction was passed first. Some getters change data: GetPowerLevel appends a default
 * rating when none exists. GetNetworkAnalysis ties the parts together, sorting power ratings,
 * filtering strong connections and calling GetPotentialConflicts for every FactionType value to
 * build one text report.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 势力间关系网络数据结构
/// </summary>
[System.Serializable]
public class InterFactionConnection
{
    public string connectionId;
    public FactionType factionA;
    public FactionType factionB;
    public string connectionType; // 合作、竞争、控制、倚赖等
    [Range(0, 100)]
    public int strength = 50; // 关系强度
    [Header("关系数值")]
    [Range(-100, 100)]
    public int relationshipValue; // 正负关系数值
    public bool isHidden; // 是否为隐藏关系
    [Header("冲突点")]
    public List<string> conflictPoints = new List<string>(); // 冲突点
    [Header("合作领域")]
    public List<string> cooperationPoints = new List<string>(); // 合作领域
    public List<string> keyPersons = new List<string>(); // 关键人物
    public List<string> evidence = new List<string>(); // 证据/线索
    public string description = ""; // 关系描述

    /// <summary>
    /// 获取关系强度描述
    /// </summary>
    public string GetStrengthDescription()
    {
        // Bands are checked from the top, so each threshold is a lower bound: 65 fails 80 and
        // returns 紧密 at 60, while anything below 20, negatives included, is 薄弱.
        if (strength >= 80) return "非常紧密";
        if (strength >= 60) return "紧密";
        if (strength >= 40) return "一般";
        if (strength >= 20) return "松散";
        return "薄弱";
    }

    /// <summary>
    /// 获取正负关系描述
    /// </summary>
    public string GetRelationshipDescription()
    {
        // Negative bands are inclusive (-50 is 紧张), while positive bands use strict less-than (20
        // is already 友善, 19 is 中立).
        if (relationshipValue <= -80) return "敌对";
        if (relationshipValue <= -50) return "紧张";
        if (relationshipValue <= -20) return "不友好";
        if (relationshipValue < 20) return "中立";
        if (relationshipValue < 50) return "友善";
        if (relationshipValue < 80) return "友好";
        return "亲密";
    }

    /// <summary>
    /// 获取连接详细描述
    /// </summary>
    public string GetConnectionDescription()
    {
        // Two-line text: both faction names and the connection type, then the strength band with
        // its raw value.
        return $"{GetFactionName(factionA)} 与 {GetFactionName(factionB)} 的{connectionType}关系\n" +
               $"强度: {GetStrengthDescription()} ({strength}/100)";
    }

    // 私有辅助方法
    private string GetFactionName(FactionType faction)
    {
        // Values outside the listed cases fall through to 无势力.
        switch (faction)
        {
            case FactionType.Citizen: return "市民";
            case FactionType.RehabCenter: return "网戒中心";
            case FactionType.VolunteerOrg: return "志愿者组织";
            case FactionType.PublicSector: return "公共势力";
            case FactionType.LocalPower: return "地方势力";
            case FactionType.Unknown: return "未知势力";
            default: return "无势力";
        }
    }
}

/// <summary>
/// 势力实力评估数据结构
/// </summary>
[System.Serializable]
public class FactionPowerLevel
{
    public FactionType factionType;
    [Range(0, 100)]
    public int overallPower = 50; // 总体实力
    [Range(0, 100)]
    public int politicalInfluence = 50; // 政治影响力
    [Range(0, 100)]
    public int economicPower = 50; // 经济实力
    [Range(0, 100)]
    public int socialSupport = 50; // 社会支持度
    [Range(0, 100)]
    public int militaryForce = 50; // 武力水平
    [Range(0, 100)]
    public int informationControl = 50; // 信息控制力

    /// <summary>
    /// 计算总体实力
    /// </summary>
    public void CalculateOverallPower()
    {
        // Integer mean of the five sub-ratings, truncated: 60+70+50+65+80 = 325, /5 = 65.
        overallPower = (politicalInfluence + economicPower + socialSupport + militaryForce + informationControl) / 5;
    }

    /// <summary>
    /// 获取实力详情描述
    /// </summary>
    public string GetPowerDescription()
    {
        return $"总体实力: {overallPower}/100\n" +
               $"政治影响力: {politicalInfluence}\n" +
               $"经济实力: {economicPower}\n" +
               $"社会支持度: {socialSupport}\n" +
               $"武力水平: {militaryForce}\n" +
               $"信息控制力: {informationControl}";
    }
}

/// <summary>
/// 势力目标数据结构
/// </summary>
[System.Serializable]
public class FactionObjective
{
    public FactionType factionType;
    public string objectiveId;
    public string description;
    public int priority; // 优先级 (1-5)
    /// <summary>
    /// GetStatus reads this as a fraction; UpdateObjectiveProgress clamps it to 0..1, but direct
    /// writes are not clamped.
    /// </summary>
    public float progress; // 进度 (0-1)
    public bool isPublic = true; // 是否为公开目标
    public List<string> relatedCharacters = new List<string>();
    public List<string> requiredResources = new List<string>();
    public List<string> obstacles = new List<string>();

    /// <summary>
    /// 获取目标完成状态描述
    /// </summary>
    public string GetStatus()
    {
        // Thresholds are lower bounds checked from the top: 0.4 gives 进行中, any positive value
        // under 0.4 gives 刚开始, and zero or negative gives 未开始.
        if (progress >= 1.0f) return "已完成";
        if (progress >= 0.7f) return "接近完成";
        if (progress >= 0.4f) return "进行中";
        if (progress > 0) return "刚开始";
        return "未开始";
    }
}

/// <summary>
/// 势力网络数据容器
/// </summary>
[CreateAssetMenu(fileName = "NewFactionNetwork", menuName = "Character System/Faction Network")]
public class FactionNetworkSO : ScriptableObject
{
    [Header("势力间关系网络")]
    public List<InterFactionConnection> connections = new List<InterFactionConnection>();

    [Header("势力实力评估")]
    public List<FactionPowerLevel> powerLevels = new List<FactionPowerLevel>();

    [Header("势力目标")]
    public List<FactionObjective> objectives = new List<FactionObjective>();

    [Header("渗透与卧底")]
    public List<UndercoverAgent> undercoverAgents = new List<UndercoverAgent>();

    /// <summary>
    /// 初始化势力实力数据
    /// </summary>
    public void InitializePowerLevels()
    {
        // Rebuilds from scratch, discarding any ratings already stored on the asset.
        powerLevels.Clear();
        foreach (FactionType faction in System.Enum.GetValues(typeof(FactionType)))
        {
            // Unknown gets no rating; any other value without a case below is added with the
            // all-50 defaults.
            if (faction != FactionType.Unknown)
            {
                var power = new FactionPowerLevel { factionType = faction };

                // 设置默认值
                switch (faction)
                {
                    // Citizen sets overallPower directly to 40 instead of averaging its
                    // sub-ratings.
                    case FactionType.Citizen:
                        power.socialSupport = 70;
                        power.economicPower = 60;
                        power.overallPower = 40;
                        break;
                    case FactionType.RehabCenter:
                        power.politicalInfluence = 60;
                        power.economicPower = 70;
                        power.informationControl = 80;
                        power.militaryForce = 65;
                        // Unset sub-ratings stay at 50: (60+70+50+65+80)/5 = 65.
                        power.CalculateOverallPower();
                        break;
                    case FactionType.VolunteerOrg:
                        power.socialSupport = 75;
                        power.informationControl = 70;
                        power.militaryForce = 40;
                        // (50+50+75+40+70)/5 = 57.
                        power.CalculateOverallPower();
                        break;
                    case FactionType.PublicSector:
                        power.politicalInfluence = 90;
                        power.economicPower = 85;
                        power.socialSupport = 70;
                        power.militaryForce = 80;
                        power.informationControl = 75;
                        // (90+85+70+80+75)/5 = 80.
                        power.CalculateOverallPower();
                        break;
                    case FactionType.LocalPower:
                        power.politicalInfluence = 40;
                        power.economicPower = 55;
                        power.socialSupport = 50;
                        power.militaryForce = 60;
                        power.informationControl = 45;
                        // (40+55+50+60+45)/5 = 50.
                        power.CalculateOverallPower();
                        break;
                }

                powerLevels.Add(power);
            }
        }
    }

    /// <summary>
    /// 获取两个势力之间的关系
    /// </summary>
    public InterFactionConnection GetConnection(FactionType factionA, FactionType factionB)
    {
        // Order-insensitive: (A,B) and (B,A) find the same entry; returns null when none exists,
        // and the first match when several cover the pair.
        return connections.FirstOrDefault(c =>
            (c.factionA == factionA && c.factionB == factionB) ||
            (c.factionA == factionB && c.factionB == factionA)
        );
    }

    /// <summary>
    /// 更新或添加势力间关系
    /// </summary>
    public void UpdateConnection(FactionType factionA, FactionType factionB, string connectionType, int strength)
    {
        var connection = GetConnection(factionA, factionB);

        // A new connection gets an id from the enum names in call order, e.g. Citizen_RehabCenter;
        // relationshipValue and the lists stay at their defaults.
        if (connection == null)
        {
            // 添加新连接
            connection = new InterFactionConnection
            {
                connectionId = $"{factionA}_{factionB}",
                factionA = factionA,
                factionB = factionB,
                connectionType = connectionType,
                strength = strength
            };
            connections.Add(connection);
        }
        else
        {
            // 更新现有连接
            connection.connectionType = connectionType;
            // An existing connection keeps its id, its original A/B order and its
            // relationshipValue; only type and strength are overwritten.
            connection.strength = strength;
        }
    }

    /// <summary>
    /// 获取势力实力
    /// </summary>
    public FactionPowerLevel GetPowerLevel(FactionType factionType)
    {
        var powerLevel = powerLevels.FirstOrDefault(p => p.factionType == factionType);

        // The lookup changes data: a missing faction gets an all-50 rating appended to
        // powerLevels, so the result is never null.
        if (powerLevel == null)
        {
            // 创建默认实力级别
            powerLevel = new FactionPowerLevel { factionType = factionType };
            powerLevels.Add(powerLevel);
        }

        return powerLevel;
    }

    /// <summary>
    /// 获取势力的所有目标
    /// </summary>
    public List<FactionObjective> GetObjectives(FactionType factionType)
    {
        // Returns a new list in insertion order, not in priority order.
        return objectives.Where(o => o.factionType == factionType).ToList();
    }

    /// <summary>
    /// 添加势力目标
    /// </summary>
    public void AddObjective(FactionType factionType, string description, int priority)
    {
        // The id suffix counts objectives of every faction: with 3 objectives already stored, a
        // PublicSector objective becomes PublicSector_obj_4. progress starts at 0 and isPublic at
        // true.
        var objective = new FactionObjective
        {
            factionType = factionType,
            objectiveId = $"{factionType}_obj_{objectives.Count + 1}",
            description = description,
            priority = priority
        };

        objectives.Add(objective);
    }

    /// <summary>
    /// 更新目标进度
    /// </summary>
    public void UpdateObjectiveProgress(string objectiveId, float progress)
    {
        // Unknown ids are ignored without error; values are clamped, so 1.3 stores 1 and -0.2
        // stores 0.
        var objective = objectives.FirstOrDefault(o => o.objectiveId == objectiveId);
        if (objective != null)
        {
            objective.progress = Mathf.Clamp01(progress);
        }
    }

    /// <summary>
    /// 获取与角色相关的所有连接
    /// </summary>
    public List<InterFactionConnection> GetConnectionsRelatedToCharacter(string characterId)
    {
        var relatedConnections = new List<InterFactionConnection>();

        foreach (var connection in connections)
        {
            // Matches only ids listed in keyPersons, by exact string comparison.
            if (connection.keyPersons.Contains(characterId))
            {
                relatedConnections.Add(connection);
            }
        }

        return relatedConnections;
    }

    /// <summary>
    /// 获取势力的冲突潜在区域
    /// </summary>
    public List<string> GetPotentialConflicts(FactionType factionType)
    {
        var conflicts = new List<string>();

        // 检查与该势力有负关系的连接
        var connectionsWithFaction = connections.Where(c =>
            c.factionA == factionType || c.factionB == factionType
        );

        foreach (var connection in connectionsWithFaction)
        {
            // Only connections with a negative relationshipValue count; at 0 or above a connection
            // contributes nothing, even with conflictPoints filled.
            if (connection.relationshipValue < 0 && connection.conflictPoints.Count > 0)
            {
                conflicts.AddRange(connection.conflictPoints);
            }
        }

        // Distinct drops points repeated across connections and keeps first-seen order.
        return conflicts.Distinct().ToList();
    }

    /// <summary>
    /// 获取势力网络分析报告
    /// </summary>
    public string GetNetworkAnalysis()
    {
        string analysis = "势力网络分析报告\n";
        analysis += "==================\n\n";

        // 势力实力排序
        analysis += "势力实力评估:\n";
        // Sorts by the stored overallPower, so a rating never passed through CalculateOverallPower
        // shows whatever value was set.
        foreach (var power in powerLevels.OrderByDescending(p => p.overallPower))
        {
            analysis += $"{GetFactionName(power.factionType)}: {power.overallPower}/100\n";
        }

        // 主要关系
        analysis += "\n重要关系网络:\n";
        // Strong links are those with strength 60 and up; relationshipValue plays no part here.
        var majorConnections = connections.Where(c => Mathf.Abs(c.strength) >= 60).ToList();
        foreach (var connection in majorConnections)
        {
            analysis += $"{GetFactionName(connection.factionA)} <-> {GetFactionName(connection.factionB)}: " +
                       $"{connection.connectionType} (强度: {connection.strength})\n";
        }

        // 潜在冲突
        analysis += "\n潜在冲突点:\n";
        // Covers every enum value, including Unknown, so a faction without a power rating can
        // still list conflicts.
        var allFactions = System.Enum.GetValues(typeof(FactionType)).Cast<FactionType>();
        foreach (var faction in allFactions)
        {
            var potentialConflicts = GetPotentialConflicts(faction);
            if (potentialConflicts.Count > 0)
            {
                // At most three conflict points per faction are printed.
                analysis += $"{GetFactionName(faction)}: {string.Join(", ", potentialConflicts.Take(3))}\n";
            }
        }

        return analysis;
    }

    /// <summary>
    /// Same mapping as the helper in InterFactionConnection, except that Unknown reads 未知.
    /// </summary>
    private string GetFactionName(FactionType faction)
    {
        switch (faction)
        {
            case FactionType.Citizen: return "市民";
            case FactionType.RehabCenter: return "网戒中心";
            case FactionType.VolunteerOrg: return "志愿者组织";
            case FactionType.PublicSector: return "公共势力";
            case FactionType.LocalPower: return "地方势力";
            case FactionType.Unknown: return "未知";
            default: return "无势力";
        }
    }
}

/// <summary>
/// 卧底代理数据结构
/// </summary>
[System.Serializable]
public class UndercoverAgent
{
    public string agentId;
    public FactionType trueFaction;
    public FactionType undercoverFaction;
    public string undercoverPosition;
    public int trustLevel; // 信任程度
    public bool isCompromised; // 是否已暴露
    public List<string> acquiredSecrets = new List<string>(); // 获取的秘密
    public List<string> riskFactors = new List<string>(); // 风险因素
    public string missionObjective = ""; // 任务目标
}
