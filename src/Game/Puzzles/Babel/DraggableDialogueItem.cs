/*
 * Lets a UI item be dragged across its canvas while it carries a speaker name and a line of text,
 * and publishes the item being dragged through a static field so drop handlers can read it. On
 * release the item goes back under its former parent, unless something else has taken it off the
 * canvas's top level.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Game.Puzzles.Babel
{
    public class DraggableDialogueItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Header("Data")]
        public string dialogueText;
        public string speakerName;
        
        /// <summary>
        /// Set on drag start and cleared on drag end; Unity's event system sends OnDrop before
        /// OnEndDrag, so a drop handler still sees it.
        /// </summary>
        public static DraggableDialogueItem CurrentDraggingItem;

        private CanvasGroup canvasGroup;
        private Transform originalParent;
        private Canvas canvas;
        private RectTransform rectTransform;

        void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup == null) canvasGroup = gameObject.AddComponent<CanvasGroup>();
            
            canvas = GetComponentInParent<Canvas>();
        }

        public void Setup(string name, string text)
        {
            speakerName = name;
            dialogueText = text;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            CurrentDraggingItem = this;
            originalParent = transform.parent;
            
            // 脱离父物体以便在顶层显示
            if (canvas != null) transform.SetParent(canvas.transform, true);
            
            canvasGroup.alpha = 0.6f;
            canvasGroup.blocksRaycasts = false; // 允许射线穿透接收 OnDrop
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (canvas == null) return;
            // eventData.delta is in screen pixels, and dividing by the canvas scale turns it into
            // anchored units, so 10 px at scale 2 moves the item 5 units.
            rectTransform.anchoredPosition += eventData.delta / canvas.scaleFactor;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            CurrentDraggingItem = null;
            canvasGroup.alpha = 1f;
            canvasGroup.blocksRaycasts = true;

            // 归位：仍在 Canvas 顶层时返回原父物体
            if (canvas != null && transform.parent == canvas.transform)
            {
                transform.SetParent(originalParent, false);
                // 强制刷新布局
                LayoutRebuilder.ForceRebuildLayoutImmediate(originalParent as RectTransform);
            }
        }
    }
}
