/*
 * Decides whether a list of dialogue conditions holds, combining flags, inventory, clues,
 * character values and a local day/time. CheckConditions requires all conditions to pass and stops
 * at the first failure. EvaluateCondition routes each condition type to the matching system, and
 * CompareValues applies the comparison operator to numeric checks. A missing GameStateManager
 * makes every condition pass. A missing CharacterManager passes Affection and Trust checks, while
 * a missing InventorySystem or ClueManager fails Item and Clue checks.
 */
using UnityEngine;

/// <summary>
/// 条件评估器
/// 评估对话条件，结合其他系统
/// </summary>
public class ConditionEvaluator : MonoBehaviour
{
    [Header("依赖引用")]
    public CharacterManager characterManager;
    public ClueManager clueManager;
    public GameStateManager gameStateManager;

    [Header("时间系统")]
    public int currentDay = 1;
    public string timeOfDay = "Morning";  // Morning, Afternoon, Evening

    public bool CheckConditions(System.Collections.Generic.List<DialogueCondition> conditions)
    {
        // A null or empty list counts as satisfied.
        if (conditions == null || conditions.Count == 0)
            return true;

        foreach (var condition in conditions)
        {
            if (!EvaluateCondition(condition))
                return false;
        }

        return true;
    }

    private bool EvaluateCondition(DialogueCondition condition)
    {
        // This guard comes before the switch, so without a GameStateManager even Clue and
        // Affection conditions pass.
        if (gameStateManager == null) return true;

        switch (condition.type)
        {
            case ConditionType.Flag:
                return gameStateManager.CheckFlag(condition.variableName, condition.boolValue);

            case ConditionType.Item:
                // boolValue false means "must not have". For example, a missing item with
                // boolValue false passes. If the system itself is absent, the condition fails
                // either way.
                return InventorySystem.Instance != null && InventorySystem.Instance.HasItem(condition.variableName) == condition.boolValue;

            case ConditionType.Clue:
                return clueManager != null && clueManager.HasClue(condition.variableName) == condition.boolValue;

            case ConditionType.Affection:
                // A character id unknown to the manager reads affection 0 and is compared as such.
                if (characterManager == null) return true;
                int affection = characterManager.GetAffection(condition.variableName);
                return CompareValues(affection, condition.intValue, condition.comparison);

            case ConditionType.Trust:
                if (characterManager == null) return true;
                int trust = characterManager.GetTrust(condition.variableName);
                return CompareValues(trust, condition.intValue, condition.comparison);

            case ConditionType.Day:
                return CompareValues(currentDay, condition.intValue, condition.comparison);

            case ConditionType.TimeOfDay:
                // This is an exact, case-sensitive string match, so "morning" does not equal
                // "Morning".
                return timeOfDay == condition.stringValue;

            default:
                return true;
        }
    }

    /// <summary>
    /// The actual value is on the left. For example, trust 60 with Greater and 50 gives 60 &gt; 50,
    /// which is true. An unrecognised operator passes.
    /// </summary>
    private bool CompareValues(int actual, int expected, ComparisonOperator comparison)
    {
        switch (comparison)
        {
            case ComparisonOperator.Equal:
                return actual == expected;
            case ComparisonOperator.NotEqual:
                return actual != expected;
            case ComparisonOperator.Greater:
                return actual > expected;
            case ComparisonOperator.GreaterOrEqual:
                return actual >= expected;
            case ComparisonOperator.Less:
                return actual < expected;
            case ComparisonOperator.LessOrEqual:
                return actual <= expected;
            default:
                return true;
        }
    }
}
