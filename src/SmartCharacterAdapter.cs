/*
 * Copies a CharacterDataSO's display name onto a Fungus Character in the scene. SyncDataToFungus
 * finds the Character whose GameObject name equals fungusCharacterName and sets its standard name
 * text. It does nothing when the data is missing, the name is empty or no match is found.
 */
using UnityEngine;
using Fungus;

/// <summary>
/// 智能角色适配器
/// 桥接自定义 CharacterDataSO 与 Fungus Character 系统
/// </summary>
public class SmartCharacterAdapter : MonoBehaviour
{
    [Header("角色数据")]
    public CharacterDataSO characterData;
    
    [Header("Fungus 设置")]
    [Tooltip("Fungus Flowchart 中的 Character 对象名称")]
    public string fungusCharacterName;

    /// <summary>
    /// 将数据同步到 Fungus
    /// </summary>
    public void SyncDataToFungus()
    {
        if (characterData == null) return;

        // 查找 Fungus Character
        Character fungusChar = FindFungusCharacter(fungusCharacterName);
        
        if (fungusChar != null)
        {
            // 已知角色：显示真名
            fungusChar.SetStandardText(characterData.characterName);
        }
    }

    private Character FindFungusCharacter(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        
        // Searches the scene's objects on every call and returns the first with a matching name,
        // so duplicate names make the choice depend on search order.
        var chars = FindObjectsOfType<Character>();
        foreach (var c in chars)
        {
            if (c.name == name) return c;
        }
        return null;
    }
}
