/*
 * Holds one character's static data as an asset: identity, display colour, portraits per
 * expression, hidden secret and motives, the chapters they appear in, and availability by time of
 * day. CharacterManager registers these assets under characterId and keeps the changing
 * relationship values separately. IsAvailable and GetPortrait map case-insensitive strings onto
 * the matching fields, with fallbacks for unknown input.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 角色数据ScriptableObject
/// 定义游戏中的角色信息
/// </summary>
[CreateAssetMenu(fileName = "NewCharacterData", menuName = "Character System/Character Data")]
public class CharacterDataSO : ScriptableObject
{
    [Header("Basic Info")]
    public string characterId = "character_001";
    public string characterName = "Character Name";
    public int age;
    [TextArea(2, 4)]
    public string description = "Description";
    public Color nameColor = Color.white;

    [Header("Personality & Role")]
    public string personalityType;
    public string roleInStory;

    [Header("Phone & Contact Info")]
    public string nickname;
    public Sprite phonePortalIcon;
    public bool isUnknown;

    [Header("Appearance")]
    public Sprite defaultPortrait;

    [Header("Expressions")]
    public Sprite normalPortrait;
    public Sprite happyPortrait;
    public Sprite angryPortrait;
    public Sprite sadPortrait;
    public Sprite surprisedPortrait;

    [Header("Hidden Info")]
    [TextArea(3, 5)]
    public string secret = "";          // 角色的秘密
    public List<string> motives = new List<string>();      // 作案动机
    public List<string> alibis = new List<string>();       // 可不在场证明

    [Header("Chapter Involvement")]
    public List<int> involvedChapters = new List<int>();

    [Header("Availability")]
    public bool availableMorning = true;
    public bool availableAfternoon = true;
    public bool availableEvening = true;
    public string unavailableMessage = "暂时联系不到该角色。";

    /// <summary>
    /// The input is lower-cased first, so "Evening" and "EVENING" both read availableEvening. Any
    /// other string, such as "Night", counts as available.
    /// </summary>
    public bool IsAvailable(string timeOfDay)
    {
        switch (timeOfDay.ToLower())
        {
            case "morning": return availableMorning;
            case "afternoon": return availableAfternoon;
            case "evening": return availableEvening;
            default: return true;
        }
    }

    /// <summary>
    /// Named expressions fall back to defaultPortrait when their sprite is unset. For example,
    /// "Sad" with no sadPortrait returns defaultPortrait. "normal" and unknown names also return
    /// defaultPortrait.
    /// </summary>
    public Sprite GetPortrait(string expression)
    {
        switch (expression.ToLower())
        {
            case "happy": return happyPortrait != null ? happyPortrait : defaultPortrait;
            case "angry": return angryPortrait != null ? angryPortrait : defaultPortrait;
            case "sad": return sadPortrait != null ? sadPortrait : defaultPortrait;
            case "surprised": return surprisedPortrait != null ? surprisedPortrait : defaultPortrait;
            case "normal": 
            default: return defaultPortrait;
        }
    }

    /// <summary>
    /// Only the name and description go into the summary; hidden fields such as secret are left
    /// out.
    /// </summary>
    public string GetCharacterSummary()
    {
        return $"Character: {characterName}\nDescription: {description}";
    }
}
