/*
 * Stretches and rotates a UI image so it spans two transforms as a straight connecting line. Setup
 * centres it at their midpoint, sizes its length from their world distance, keeps it flat on local
 * z, and colours it by matched state. SetColor and SetVisible change its look afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Puzzles.Babel {
    public class UILineConnector : MonoBehaviour {
        [Header("Settings")]
        public float lineWidth = 5f;
        public Color defaultColor = Color.gray;
        public Color highlightColor = Color.white;
        public Color matchedColor = Color.cyan;

        public RectTransform lineRect;
        public Image lineImage;

        /// <summary>
        /// Uses components on this object when the fields are unassigned; start and end must be
        /// non-null.
        /// </summary>
        public void Setup(Transform start, Transform end, bool isMatched) {
            if (lineRect == null) lineRect = GetComponent<RectTransform>();
            if (lineImage == null) lineImage = GetComponent<Image>();

            // 获取世界坐标
            Vector3 startPos = start.position;
            Vector3 endPos = end.position;

            // 计算中点（作为线条的位置）
            Vector3 middle = (startPos + endPos) / 2;

            // 设置线条中心在两点中间
            lineRect.position = middle;

            // 计算方向和距离
            Vector3 diff = endPos - startPos;

            // 设置线条长度（根据世界坐标距离计算，相应缩放）
            float distance = diff.magnitude / lineRect.lossyScale.x;  // 考虑父级缩放
            // Dividing by lossyScale.x turns world distance into local width: a world gap of 200
            // at scale 2 gives width 100.
            lineRect.sizeDelta = new Vector2(distance, lineWidth);

            // 重置缩放
            lineRect.localScale = Vector3.one;

            // 确保Z轴位置不受父级影响
            Vector3 localPos = lineRect.localPosition;
            localPos.z = 0;
            lineRect.localPosition = localPos;

            // 设置旋转角度（世界角度）
            float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
            // Atan2 measures from +x, so a diff of (0,5) gives 90 degrees and the width axis
            // follows the line.
            lineRect.rotation = Quaternion.Euler(0, 0, angle);

            // 设置初始颜色状态
            if (isMatched) {
                lineImage.color = matchedColor;
            } else {
                lineImage.color = defaultColor;
            }
        }

        // 辅助方法：设置颜色
        public void SetColor(Color color) {
            // Does nothing while lineImage is unassigned, for example before Setup has looked it
            // up.
            if (lineImage != null) {
                lineImage.color = color;
            }
        }

        // 辅助方法：显示/隐藏
        public void SetVisible(bool visible) {
            gameObject.SetActive(visible);
        }
    }
}
