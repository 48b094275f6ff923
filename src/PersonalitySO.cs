/*
 * Wraps a character's PersonalityData as an asset. GetInfluenceFactor scales a base value by one
 * trait weight, for example 2 × 0.7 = 1.4.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewPersonality", menuName = "Character System/Personality Data")]
public class PersonalitySO : ScriptableObject
{
    public string characterId;  // 角色ID
    public PersonalityData personalityData = new PersonalityData();
    
    public float GetInfluenceFactor(PersonalityTrait trait, float baseValue = 1f)
    {
        return baseValue * personalityData.GetTraitWeight(trait);
    }
}
