using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Fungus;
using Game.Puzzles.Babel;

namespace Game.UI.Dialogue
{
    /// <summary>
    /// Turns lines finished by one Fungus SayDialog into bubbles in a history list, with menu
    /// choices added as bubbles from "Me".
    /// </summary>
    public class ChatDialogueHelper : MonoBehaviour
    {
        [Header("References")]
        public SayDialog targetSayDialog; // 拖拽引用那个隐藏的SayDialog
        public ScrollRect scrollRect;   // 拖拽引用ScrollView
        public Transform historyContent;// 拖拽引用Content
        public GameObject chatBubblePrefab; // 聊天气泡预制体
        
        [Header("Settings")]
        public bool autoScrollToBottom = true;
        [Tooltip("是否为Right UI的列表（如果是，则添加拖拽组件）")]
        public bool isRightUIList = false;

        private Writer writer;

        // Pending history data to wait for player interaction
        private string _pendingHistoryText = "";
        /// <summary>
        /// A line is only cached when its writer ends and is flushed when the next line starts or an
        /// option is picked, so the line now on screen is not in the history yet.
        /// </summary>
        private string _pendingHistoryName = "";

        void Awake()
        {
            // 自动查找组件
            if (targetSayDialog == null) targetSayDialog = GetComponent<SayDialog>();
            if (targetSayDialog != null)
            {
                writer = targetSayDialog.GetComponent<Writer>();
            }
        }

        void OnEnable()
        {
            // 在 OnDisable 中取消订阅，避免全局事件在卸载后残留
            WriterSignals.OnWriterState += OnWriterState;
            
            // 监听菜单选项
            MenuDialog.OnOptionSelected += OnMenuOptionSelected;
        }

        void OnDisable()
        {
            WriterSignals.OnWriterState -= OnWriterState;
            MenuDialog.OnOptionSelected -= OnMenuOptionSelected;
        }

        public void ClearHistory()
        {
            if (historyContent == null) return;
            
            // 简单的清理：销毁所有子物体
            foreach (Transform child in historyContent)
            {
                // SayDialog本身如果位于列表中，要保留
                if (child.gameObject != targetSayDialog.gameObject)
                {
                    Destroy(child.gameObject);
                }
            }
            // Pending text is dropped too, or the next Start would write an old line into a
            // cleared history.
            _pendingHistoryText = "";
            _pendingHistoryName = "";
        }

        private void OnMenuOptionSelected(string optionText)
        {
            // The line that asked goes into the history first, as the start of a new line would do.
            OnWriterState(writer, WriterState.Start);
            // 玩家选项
            CreateHistoryBubble("Me", optionText);
        }

        /// <summary>
        /// Fungus Writer 状态回调
        /// </summary>
        private void OnWriterState(Writer writer, WriterState writerState)
        {
            // 过滤：只处理属于本对话物体的writer
            if (writer != this.writer) return;
            
            // 打字机开始输出新内容时 (Start)，上一句已经完整显示过，把缓存的上一句写入历史。
            if (writerState == WriterState.Start)
            {
                // 如果没有 pending 数据，说明这是对话的第一句话，不生成
                if (!string.IsNullOrEmpty(_pendingHistoryText))
                {
                   CreateHistoryBubble(_pendingHistoryName, _pendingHistoryText);
                   _pendingHistoryText = "";
                   _pendingHistoryName = "";
                }
            }
            // 打字机结束时 (End)：此时 SayDialog 中的文本最完整。
            // 缓存下来，等下一句开始时写入历史。
            else if (writerState == WriterState.End)
            {
                // Read at End, when the whole line has been typed.
                _pendingHistoryText = targetSayDialog.StoryText;
                _pendingHistoryName = targetSayDialog.NameText;
            }
        }
        
        private void CreateHistoryBubble(string name, string text)
        {
            if (chatBubblePrefab == null || historyContent == null) return;

            GameObject newBubble = Instantiate(chatBubblePrefab, historyContent);
            
            // 查找并设置文本
            // Prefab里可以有两个Text: "NameText" 和 "StoryText"
            // 否则第一个Text显示 "名字: 内容"
            Text[] texts = newBubble.GetComponentsInChildren<Text>();
            foreach(var t in texts) {
                if (t.name == "NameText") t.text = name;
                else if (t.name == "StoryText") t.text = text;
                else if (t == texts[0]) t.text = name + ": " + text;
            }

            // 添加拖拽组件
            if (isRightUIList && newBubble.GetComponent<DraggableDialogueItem>() == null)
            {
                // 添加拖拽组件并保存数据
                var draggable = newBubble.AddComponent<DraggableDialogueItem>();
                draggable.Setup(name, text);
            }

            // 调整位置：倒数第二 (Sibling Index = CurrentCount - 2)
            // 索引0是第一个孩子，CurrentCount是包含SayDialog(Last)在内的总数
            // 我们想要它在 SayDialog 之前，所以 index = Count - 2
            int targetIndex = historyContent.childCount - 2;
            if (targetIndex < 0) targetIndex = 0;
            newBubble.transform.SetSiblingIndex(targetIndex);
            
            // 滚动到底部
            StartCoroutine(ScrollToBottom());
        }

        IEnumerator ScrollToBottom()
        {
            // Waits for layout to rebuild so the scroll lands on the real bottom after the new
            // bubble.
            yield return new WaitForEndOfFrame(); // 等待布局更新
            
            if (scrollRect != null)
            {
                // 0 is bottom
                scrollRect.verticalNormalizedPosition = 0f; 
            }
        }
    }
}
