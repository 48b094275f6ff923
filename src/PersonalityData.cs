/*
 * Stores four personality sliders from 0 to 100 and turns each into a pair of opposite trait
 * weights from 0 to 1 that sum to 1. The weights are refreshed only by CalculateTraitWeights,
 * which runs in the constructor and after RandomizePersonality. Slider changes made any other way
 * leave the weights stale until it runs again. GetPersonalitySummary labels each axis by which
 * side of 50 it falls on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 角色性格数据类
/// </summary>
[Serializable]
public class PersonalityData
{
    [Header("性格配置 (0-100)")]
    [Tooltip("直觉更强，判断更依赖情报和信息；理性更强，判断更依赖证物和证据")]
    [Range(0, 100)]
    public int intuitionVsReason = 50;
    
    [Tooltip("好奇心更强，在中性的环境中更容易获得线索和信息；多疑则在所有环境中更容易获得证据，在压力/负性环境中更容易获得隐藏信息")]
    [Range(0, 100)]
    public int curiosityVsSkepticism = 50;
    
    [Tooltip("开放性更强，更容易获得情报和信息；更审慎，营救和逃离成功率更高")]
    [Range(0, 100)]
    public int opennessVsCaution = 50;
    
    [Tooltip("容易担忧，在关系亲近与暴力面前更容易崩溃；淡然处之，在压力和他人苦难面前更能忍耐")]
    [Range(0, 100)]
    public int worryVsComposure = 50;

    [Header("性格特质权重")]
    public Dictionary<PersonalityTrait, float> traitWeights = new Dictionary<PersonalityTrait, float>();

    public PersonalityData()
    {
        CalculateTraitWeights();
    }

    public void CalculateTraitWeights()
    {
        // Clearing first leaves the dictionary holding exactly the eight freshly computed weights.
        traitWeights.Clear();
        
        // 计算各特质权重 (0-1)
        traitWeights[PersonalityTrait.Intuitive] = intuitionVsReason / 100f;
        // Each pair is complementary. For example, intuitionVsReason 70 gives Intuitive 0.7 and
        // Reason 1 - 0.7 = 0.3.
        traitWeights[PersonalityTrait.Reason] = 1f - (intuitionVsReason / 100f);
        
        traitWeights[PersonalityTrait.Curious] = curiosityVsSkepticism / 100f;
        traitWeights[PersonalityTrait.Skeptical] = 1f - (curiosityVsSkepticism / 100f);
        
        traitWeights[PersonalityTrait.Open] = opennessVsCaution / 100f;
        traitWeights[PersonalityTrait.Cautious] = 1f - (opennessVsCaution / 100f);
        
        traitWeights[PersonalityTrait.Worrisome] = worryVsComposure / 100f;
        traitWeights[PersonalityTrait.Composed] = 1f - (worryVsComposure / 100f);
    }

    public string GetPersonalitySummary()
    {
        string summary = "";
        summary += GetDominantTrait(intuitionVsReason, "直觉型", "理性型") + " / ";
        summary += GetDominantTrait(curiosityVsSkepticism, "好奇型", "多疑型") + " / ";
        summary += GetDominantTrait(opennessVsCaution, "开放型", "审慎型") + " / ";
        summary += GetDominantTrait(worryVsComposure, "易担忧型", "淡然型");
        return summary;
    }

    private string GetDominantTrait(int value, string traitA, string traitB)
    {
        // A value of exactly 50 on an axis gets the balanced label.
        if (value > 50) return traitA;
        if (value < 50) return traitB;
        return "平衡型";
    }

    public void RandomizePersonality()
    {
        // The integer Random.Range excludes its maximum, so 101 yields 0 to 100 inclusive.
        intuitionVsReason = UnityEngine.Random.Range(0, 101);
        curiosityVsSkepticism = UnityEngine.Random.Range(0, 101);
        opennessVsCaution = UnityEngine.Random.Range(0, 101);
        worryVsComposure = UnityEngine.Random.Range(0, 101);
        CalculateTraitWeights();
    }
    
    public float GetTraitWeight(PersonalityTrait trait)
    {
        // A trait missing from the dictionary reads as the neutral 0.5.
        if (!traitWeights.ContainsKey(trait)) return 0.5f;
        return traitWeights[trait];
    }
    
    public bool HasStrongTrait(PersonalityTrait trait, float threshold = 0.7f)
    {
        // For example, a slider at 80 gives 0.8 for the first trait of its pair, which is strong
        // at the default 0.7, and 0.2 for the second, which is not.
        return GetTraitWeight(trait) >= threshold;
    }
}
