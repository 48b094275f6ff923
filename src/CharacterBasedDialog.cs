/*
 * Lets a Fungus Say command use a dialog prefab chosen by its speaking character. A scene
 * component holds the CharacterStyle table. The nested CharacterStyledSay command finds that
 * component on enter, looks up the style for its character, and writes the style's prefab into
 * Say's private sayDialogPrefab field by reflection. It does this before the normal Say behaviour
 * runs.
 */
using UnityEngine;
using Fungus;
using System.Reflection;

/// <summary>
/// 基于角色的对话系统
/// 让对话样式根据角色自动调整
/// </summary>
public class CharacterBasedDialog : MonoBehaviour
{
    /// <summary>
    /// 角色对话样式配置
    /// </summary>
    [System.Serializable]
    public class CharacterStyle
    {
        public Character character;
        public GameObject dialogPrefab;
        public AudioClip voiceClip;
        public Color nameColor = Color.white;
    }

    public CharacterStyle[] characterStyles;

    /// <summary>
    /// 扩展的 Say 命令，支持角色特定样式
    /// </summary>
    [CommandInfo("Dialog", "Character Styled Say", "Display dialog with character-specific style")]
    public class CharacterStyledSay : Say
    {
        public override void OnEnter()
        {
            // 根据角色调整对话样式
            var dialogSystem = FindObjectOfType<CharacterBasedDialog>();
            if (dialogSystem != null && character != null)
            {
                // Array.Find returns the first matching entry, so if a character appears twice
                // only the earlier style is used.
                var style = System.Array.Find(dialogSystem.characterStyles,
                                             s => s.character == character);

                if (style != null && style.dialogPrefab != null)
                {
                    // The field is private to Say and is looked up by name. If it cannot be found,
                    // GetField returns null and the command falls back to its normal dialog.
                    var dialogField = typeof(Say).GetField("sayDialogPrefab",
                        BindingFlags.NonPublic | BindingFlags.Instance);
                    if (dialogField != null)
                    {
                        dialogField.SetValue(this, style.dialogPrefab);
                    }
                }
            }

            // This runs last so the replaced prefab is already in place when Say's own entry logic
            // runs; without a matching style, Say proceeds unchanged.
            base.OnEnter();
        }
    }
}
