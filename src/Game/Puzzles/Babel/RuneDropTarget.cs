/*
 * Rewrites the RuneNode on the same object when a dragged dialogue item whose text contains
 * matchKeyword is dropped here, giving the node targetRuneID and newMeaning. BabelPuzzleManager
 * compares those IDs on its next check.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Puzzles.Babel
{
    public class RuneDropTarget : MonoBehaviour, IDropHandler
    {
        private RuneNode runeNode;

        [Header("Configuration")]
        [Tooltip("如果拖入的对话包含此关键词，则匹配成功")]
        public string matchKeyword;
        [Tooltip("匹配成功后赋予该 Rune 的新 ID")]
        public string targetRuneID;
        [Tooltip("匹配成功后更新的含义文本")]
        public string newMeaning;

        void Awake()
        {
            runeNode = GetComponent<RuneNode>();
        }

        public void OnDrop(PointerEventData eventData)
        {
            // 检查是否是一个对话气泡
            // 注意：拖拽的物体上必须挂载 DraggableDialogueItem
            DraggableDialogueItem droppedItem = DraggableDialogueItem.CurrentDraggingItem;
            if (droppedItem != null)
            {
                Debug.Log($"Dropped dialogue: {droppedItem.dialogueText} on Rune: {gameObject.name}");
                
                // 验证逻辑：对话内容包含特定关键词
                if (!string.IsNullOrEmpty(matchKeyword) && droppedItem.dialogueText.Contains(matchKeyword))
                {
                    // Reached only with a non-empty keyword found by Contains, a case-sensitive
                    // ordinal search, so Tower does not match tower.
                    Debug.Log("Keyword Matched! Updating Rune...");
                    
                    // Without a RuneNode on this object, a matching drop only logs.
                    if (runeNode != null)
                    {
                        runeNode.runeID = targetRuneID;
                        runeNode.runeMeaning = newMeaning;
                    }
                }
                else
                {
                    Debug.Log("Keyword mismatch.");
                }
            }
        }
    }
}
