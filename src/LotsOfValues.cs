/*
 * Declares global enums for personality traits, text display effects, the status and kind of
 * reasoning entries, and three enums whose numbering is set explicitly. There is no logic here;
 * these are value sets for other code to store or switch on.
 */
using System;
using UnityEngine;
using Fungus;

[System.Serializable]
public enum PersonalityTrait
{
    Intuitive,       // 直觉型：靠直觉和情绪判断
    Reason,          // 理性型：靠逻辑和证据分析
    Curious,         // 好奇型：主动探索未知
    Skeptical,       // 怀疑型：对所有说法都存疑
    Open,            // 开放型：愿意听他人解释
    Cautious,        // 谨慎型：行动前反复考虑
    Worrisome,        // 焦虑型：对危险极度敏感
    Composed             // 镇定型：关键时刻不慌乱
}

public enum TextEffect
{
    None,
    Typewriter,
    FadeIn,
    Shake,
    Wave,
    Glitch,
    Blood
}

// 推理状态
public enum ReasoningStatus
{
    /// <summary>
    /// Unresolved is 0, so a status that was never assigned reads as unresolved.
    /// </summary>
    Unresolved,     // 未解决（问题/怀疑/结论初始状态）
    InProgress,     // 进行中（验证中）
    Resolved        // 已解决（验证通过，正式结论）
}

// 推理类型（区分问题/线索/事实/结论等）
public enum ReasoningType
{
    /// <summary>
    /// Doubt is 0 and is what an unassigned type field holds.
    /// </summary>
    Doubt,      // 问题/怀疑
    Clue,       // 线索
    Fact,       // 事实
    Location,   // 地点
    Conclusion  // 结论
}
public enum LotsOfValues
{
    /// <summary>
    /// Starting at 1 shifts the whole run: TestN has value N+1, so Test100 is 101 and 0 names no
    /// member.
    /// </summary>
    Test0 = 1,
    Test1,
    Test2,
    Test3,
    Test4,
    Test5,
    Test6,
    Test7,
    Test8,
    Test9,
    Test10,
    Test11,
    Test12,
    Test13,
    Test14,
    Test15,
    Test16,
    Test17,
    Test18,
    Test19,
    Test20,
    Test21,
    Test22,
    Test23,
    Test24,
    Test25,
    Test26,
    Test27,
    Test28,
    Test29,
    Test30,
    Test31,
    Test32,
    Test33,
    Test34,
    Test35,
    Test36,
    Test37,
    Test38,
    Test39,
    Test40,
    Test41,
    Test42,
    Test43,
    Test44,
    Test45,
    Test46,
    Test47,
    Test48,
    Test49,
    Test50,
    Test51,
    Test52,
    Test53,
    Test54,
    Test55,
    Test56,
    Test57,
    Test58,
    Test59,
    Test60,
    Test61,
    Test62,
    Test63,
    Test64,
    Test65,
    Test66,
    Test67,
    Test68,
    Test69,
    Test70,
    Test71,
    Test72,
    Test73,
    Test74,
    Test75,
    Test76,
    Test77,
    Test78,
    Test79,
    Test80,
    Test81,
    Test82,
    Test83,
    Test84,
    Test85,
    Test86,
    Test87,
    Test88,
    Test89,
    Test90,
    Test91,
    Test92,
    Test93,
    Test94,
    Test95,
    Test96,
    Test97,
    Test98,
    Test99,
    Test100
}

public enum SecondIntId
{
    /// <summary>
    /// Values 5, 8 and 13 are set one by one; default(SecondIntId) is 0, which matches no name.
    /// </summary>
    Your = 5,
    Basic = 8,
    Table = 13
}

public enum ValueId : long
{
    /// <summary>
    /// The long backing lets these reach the 64-bit bounds: BigPositive is 9223372036854775807 and
    /// BigNegative is -9223372036854775807, one above long.MinValue.
    /// </summary>
    BigPositive = long.MaxValue,
    BigNegative = long.MinValue  + 1
}
