/*
 * Tracks how characters stand with factions and how factions stand with each other, in one asset.
 * Each character-faction record owns its unlock conditions, hidden infos and permissions. Changing
 * its value through ModifyRelationship re-derives the status text and then checks the conditions,
 * which in turn unlock matching hidden infos and grant permissions. Lookups prefer a
 * chapter-specific override record when a chapter of 0 or more is given, and fall back to the
 * regular list; creation, unlocking, join checks and permission levels search only the regular
 * list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 角色-势力关系数据结构
/// </summary>
[System.Serializable]
public class CharacterFactionRelationship
{
    public string characterId;
    public FactionType factionType;
    [Header("关系数值")]
    [Range(-100, 100)]
    public int relationshipValue;
    [Range(0, 100)]
    public int reputationValue; // 声望度
    [Range(0, 100)]
    public int influenceValue; // 影响力
    public bool isKnown; // 是否已被发现

    [Header("关系状态")]
    public string status = "未知"; // 关系状态描述
    [Header("解锁条件")]
    public List<FactionUnlockCondition> unlockConditions = new List<FactionUnlockCondition>(); // 解锁条件
    [Header("特殊权限")]
    public List<string> specialPermissions = new List<string>(); // 特殊权限列表
    [Header("隐藏信息")]
    public List<FactionHiddenInfo> hiddenInfos = new List<FactionHiddenInfo>(); // 隐藏信息列表

    /// <summary>
    /// 获取关系状态描述
    /// </summary>
    public string GetStatusDescription()
    {
        // Negative thresholds are inclusive (-80 is 仇恨), positive ones strict (80 is 亲密盟友, 79 is
        // 友好).
        if (relationshipValue <= -80) return "仇恨";
        if (relationshipValue <= -50) return "敌对";
        if (relationshipValue <= -20) return "不友好";
        if (relationshipValue < 20) return "中立";
        if (relationshipValue < 50) return "友善";
        if (relationshipValue < 80) return "友好";
        return "亲密盟友";
    }

    /// <summary>
    /// 修改关系值并更新状态
    /// </summary>
    public void ModifyRelationship(int amount, string reason = "")
    {
        // Clamped to -100..100, so 90 + 20 stores 100. The status is refreshed before conditions
        // are checked, so both see the clamped value.
        relationshipValue = Mathf.Clamp(relationshipValue + amount, -100, 100);
        UpdateStatus();
        CheckUnlockConditions();
    }

    /// <summary>
    /// 更新状态描述
    /// </summary>
    public void UpdateStatus()
    {
        status = GetStatusDescription();
    }

    /// <summary>
    /// 检查解锁条件
    /// </summary>
    private void CheckUnlockConditions()
    {
        foreach (var condition in unlockConditions)
        {
            // The isUnlocked guard makes each condition fire OnConditionUnlocked at most once,
            // even across many modifications.
            if (!condition.isUnlocked && condition.CheckCondition(this))
            {
                condition.isUnlocked = true;
                OnConditionUnlocked(condition);
            }
        }
    }

    /// <summary>
    /// 条件解锁时的处理
    /// </summary>
    private void OnConditionUnlocked(FactionUnlockCondition condition)
    {
        // 解锁相关的隐藏信息
        foreach (var info in hiddenInfos)
        {
            // Several infos may share one condition id, and all of them are unlocked.
            if (info.requiredConditionId == condition.conditionId)
            {
                info.isUnlocked = true;
            }
        }

        // 解锁特殊权限
        foreach (var permission in condition.unlockedPermissions)
        {
            // Keeps the permission list free of duplicates.
            if (!specialPermissions.Contains(permission))
            {
                specialPermissions.Add(permission);
            }
        }
    }

    /// <summary>
    /// 获取可解锁的隐藏信息
    /// </summary>
    public List<FactionHiddenInfo> GetAccessibleHiddenInfos()
    {
        // Returns a new list holding infos unlocked either by a condition or by
        // UnlockFactionHiddenInfo.
        return hiddenInfos.Where(info => info.isUnlocked).ToList();
    }

    /// <summary>
    /// 检查是否拥有特定权限
    /// </summary>
    public bool HasPermission(string permission)
    {
        return specialPermissions.Contains(permission);
    }
}

/// <summary>
/// 势力解锁条件
/// </summary>
[System.Serializable]
public class FactionUnlockCondition
{
    public string conditionId;
    public string conditionName;
    public string conditionType; // relationship, reputation, influence等
    public int requiredValue;
    public bool isUnlocked;
    public List<string> unlockedPermissions = new List<string>(); // 解锁后能获得的权限

    /// <summary>
    /// 检查条件是否满足
    /// </summary>
    public bool CheckCondition(CharacterFactionRelationship relationship)
    {
        // A condition that is already unlocked counts as met whatever the current values, so a
        // later drop does not relock it.
        if (isUnlocked) return true;

        // Type matching ignores case, so Reputation works too. requiredValue is an inclusive lower
        // bound (reputation 40 meets 40), and unrecognised types never pass.
        switch (conditionType.ToLower())
        {
            case "relationship":
                return relationship.relationshipValue >= requiredValue;
            case "reputation":
                return relationship.reputationValue >= requiredValue;
            case "influence":
                return relationship.influenceValue >= requiredValue;
            default:
                return false;
        }
    }
}

/// <summary>
/// 势力隐藏信息
/// </summary>
[System.Serializable]
public class FactionHiddenInfo
{
    public string infoId;
    public string title;
    [TextArea(2, 4)]
    public string content;
    /// <summary>
    /// Must equal a conditionId on the same relationship record for OnConditionUnlocked to reveal
    /// this info.
    /// </summary>
    public string requiredConditionId; // 需要解锁的条件ID
    public bool isUnlocked;
    public List<string> relatedFactions = new List<string>(); // 相关势力
}

/// <summary>
/// 势力-势力关系数据结构
/// </summary>
[System.Serializable]
public class FactionToFactionRelationship
{
    public FactionType factionA;
    public FactionType factionB;
    [Range(-100, 100)]
    public int relationshipValue;
    public string description = "";
    public List<string> historicalEvents = new List<string>(); // 历史事件
    public List<string> currentIssues = new List<string>(); // 当前问题
}

/// <summary>
/// 势力关系数据容器
/// </summary>
[CreateAssetMenu(fileName = "NewFactionRelationshipSystem", menuName = "Character System/Faction Relationship System")]
public class FactionRelationshipSystemSO : ScriptableObject
{
    [Header("角色与势力关系")]
    public List<CharacterFactionRelationship> factionRelationships = new List<CharacterFactionRelationship>();

    [Header("势力间关系")]
    public List<FactionToFactionRelationship> factionToFactionRelationships = new List<FactionToFactionRelationship>();

    [Header("章节特定势力关系覆盖")]
    public List<ChapterFactionRelationship> chapterFactionRelationships = new List<ChapterFactionRelationship>();

    /// <summary>
    /// 处理章节变化的势力效果
    /// </summary>
    public void OnChapterChange(int newChapter)
    {
        // Only logs the chapter; no relationship data changes.
        Debug.Log($"FactionRelationshipSystemSO: 章节变化到: {newChapter}");
    }

    /// <summary>
    /// 获取角色与势力的关系
    /// </summary>
    public CharacterFactionRelationship GetCharacterFactionRelationship(string characterId, FactionType factionType, int chapter = -1)
    {
        // 首先尝试获取章节特定覆盖
        if (chapter >= 0)
        {
            // The override needs chapter, character and faction all to match, and its embedded
            // object is returned, so callers modify the override. Without a match, the first
            // regular record or null is returned.
            var chapterRelation = chapterFactionRelationships.FirstOrDefault(cfr =>
                cfr.chapter == chapter && cfr.characterId == characterId && cfr.factionType == factionType);

            if (chapterRelation != null)
            {
                return chapterRelation.relationship;
            }
        }

        // 否则返回常规关系
        return factionRelationships.FirstOrDefault(r =>
            r.characterId == characterId && r.factionType == factionType);
    }

    /// <summary>
    /// 更新角色与势力的关系
    /// </summary>
    public CharacterFactionRelationship CreateOrUpdateFactionRelationship(string characterId, FactionType factionType, int baseValue = 0)
    {
        // No chapter is passed, so only the regular list is searched, even when chapter overrides
        // exist.
        var existing = GetCharacterFactionRelationship(characterId, factionType);
        if (existing != null)
        {
            // An existing value is replaced, not adjusted, and unlock conditions are not rechecked
            // on this path.
            existing.relationshipValue = baseValue;
            existing.UpdateStatus();
            return existing;
        }

        // 创建新关系
        var newRelation = new CharacterFactionRelationship
        {
            characterId = characterId,
            factionType = factionType,
            relationshipValue = baseValue
        };

        newRelation.UpdateStatus();
        factionRelationships.Add(newRelation);

        return newRelation;
    }

    /// <summary>
    /// 修改角色与势力的关系
    /// </summary>
    public void ModifyFactionRelationship(string characterId, FactionType factionType, int amount, string reason = "", int chapter = -1)
    {
        var relation = GetCharacterFactionRelationship(characterId, factionType, chapter);
        if (relation != null)
        {
            relation.ModifyRelationship(amount, reason);
        }
        else
        {
            // When no record is found (neither an override for the given chapter nor a regular
            // one), a regular record is created with amount as its starting value: amount -10
            // yields relationshipValue -10 and status 中立.
            relation = CreateOrUpdateFactionRelationship(characterId, factionType, amount);
        }
    }

    /// <summary>
    /// 获取势力间关系
    /// </summary>
    public FactionToFactionRelationship GetFactionToFactionRelationship(FactionType factionA, FactionType factionB)
    {
        // Order-insensitive pair lookup; returns null when the pair is missing.
        return factionToFactionRelationships.FirstOrDefault(r =>
            (r.factionA == factionA && r.factionB == factionB) ||
            (r.factionA == factionB && r.factionB == factionA)
        );
    }

    /// <summary>
    /// 添加或更新势力间关系
    /// </summary>
    public void AddFactionToFactionRelationship(FactionType factionA, FactionType factionB, int relationshipValue)
    {
        var existing = GetFactionToFactionRelationship(factionA, factionB);
        if (existing == null)
        {
            factionToFactionRelationships.Add(new FactionToFactionRelationship
            {
                factionA = factionA,
                factionB = factionB,
                relationshipValue = relationshipValue
            });
        }
        else
        {
            // Only the value is replaced; description and the event lists are kept, and the stored
            // A/B order stays as first created.
            existing.relationshipValue = relationshipValue;
        }
    }

    /// <summary>
    /// 获取角色与所有势力的关系
    /// </summary>
    public List<CharacterFactionRelationship> GetAllFactionRelationshipsForCharacter(string characterId, int chapter = -1)
    {
        var relationships = new List<CharacterFactionRelationship>();

        foreach (FactionType faction in System.Enum.GetValues(typeof(FactionType)))
        {
            // Skips FactionType.None.
            if (faction != FactionType.None)
            {
                // Uses a chapter override where one exists and the regular record otherwise;
                // factions with neither are left out.
                var relation = GetCharacterFactionRelationship(characterId, faction, chapter);
                if (relation != null)
                {
                    relationships.Add(relation);
                }
            }
        }

        return relationships;
    }

    /// <summary>
    /// 解锁角色与势力的隐藏信息
    /// </summary>
    public bool UnlockFactionHiddenInfo(string characterId, FactionType factionType, string infoId)
    {
        var relation = GetCharacterFactionRelationship(characterId, factionType);
        if (relation != null)
        {
            var info = relation.hiddenInfos.FirstOrDefault(hi => hi.infoId == infoId);
            // Returns true only when this call changes the state; an unknown id, a missing regular
            // record or an info already unlocked all give false.
            if (info != null && !info.isUnlocked)
            {
                info.isUnlocked = true;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 检查角色是否可以加入某个势力
    /// </summary>
    public bool CanJoinFaction(string characterId, FactionType factionType)
    {
        var relation = GetCharacterFactionRelationship(characterId, factionType);
        // Both thresholds are inclusive: relationship 30 with reputation 20 can join. Chapter
        // overrides are not consulted.
        if (relation == null) return false;

        // 很多条件都满足时才能加入
        if (relation.relationshipValue < 30) return false; // 关系不能太差
        if (relation.reputationValue < 20) return false; // 声望不能太低

        return true; // 可以加入
    }

    /// <summary>
    /// 获取角色在势力中的权限等级
    /// </summary>
    public int GetPermissionLevel(string characterId, FactionType factionType)
    {
        var relation = GetCharacterFactionRelationship(characterId, factionType);
        if (relation == null) return 0;

        // Relationship 55 gives 2, and reputation 65 adds 65/30 = 2, for 4. Relationship 90 with
        // reputation 100 gives 3 + 3 = 6, clamped to 5. Below 20 the relationship contributes 0.
        int permissionLevel = 0;

        // 关系值影响权限
        if (relation.relationshipValue >= 80) permissionLevel = 3; // 核心成员
        else if (relation.relationshipValue >= 50) permissionLevel = 2; // 正式成员
        else if (relation.relationshipValue >= 20) permissionLevel = 1; // 候补成员

        // 声望影响权限
        permissionLevel += relation.reputationValue / 30; // 每30点声望增加1级权限

        return Mathf.Clamp(permissionLevel, 0, 5); // 最大5级权限
    }
}

/// <summary>
/// 章节势力关系覆盖数据
/// </summary>
[System.Serializable]
public class ChapterFactionRelationship
{
    public int chapter;
    public string characterId;
    public FactionType factionType;
    /// <summary>
    /// The whole record, returned as-is by lookups when chapter, characterId and factionType all
    /// match.
    /// </summary>
    public CharacterFactionRelationship relationship;
}
