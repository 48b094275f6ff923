/*
 * Holds a rune's ID, name and meaning on a UI element and reports the node's angle around a given
 * centre. While the pointer is over it, it shows a highlight and the shared tooltip.
 * BabelPuzzleManager compares runeID values and calls GetWorldAngle on these nodes every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Game.Puzzles.Babel
{
    /// <summary>
    /// 通天塔符文节点 (UI版)
    /// </summary>
    public class RuneNode : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        [Header("Data")]
        public string runeID;
        [TextArea]
        public string runeMeaning;
        public string runeName;

        [Header("Visuals")]
        public Image iconImage; // UI Image 显示符文图标
        public Image highlightImage; // 选中或高亮时的背景
        
        [Header("Settings")]
        [Tooltip("是否保持直立 (不随圆环旋转而倒置)")]
        public bool keepUpright = false;

        private Quaternion initialRotation;

        private void Awake()
        {
            if (highlightImage != null) highlightImage.gameObject.SetActive(false);
            initialRotation = transform.rotation;
        }

        /// <summary>
        /// Runs after Update, so when keepUpright is set the world rotation captured in Awake is
        /// restored after the parent ring has turned this frame.
        /// </summary>
        private void LateUpdate()
        {
            if (keepUpright)
            {
                transform.rotation = initialRotation;
            }
        }

        /// <summary>
        /// 计算此节点相对于中心的 2D 角度
        /// </summary>
        public float GetWorldAngle(Vector3 centerPosition)
        {
            Vector3 dir = transform.position - centerPosition;
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            // Measured counterclockwise from the +x axis and folded into 0 to 360, so a node
            // straight below the centre gives -90 and then 270.
            return angle < 0 ? angle + 360 : angle;
        }

        public bool IsMatching(RuneNode other)
        {
            if (other == null) return false;
            return this.runeID == other.runeID;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (highlightImage != null) highlightImage.gameObject.SetActive(true);
            RuneTooltipUI.Instance?.ShowTooltip(runeMeaning, transform.position);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (highlightImage != null) highlightImage.gameObject.SetActive(false);
            RuneTooltipUI.Instance?.HideTooltip();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Debug.Log($"Clicked Rune: {runeName} ({runeID})");
        }
    }
}
