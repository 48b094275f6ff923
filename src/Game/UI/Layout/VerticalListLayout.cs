using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Layout
{
    /// <summary>
    /// 垂直列表布局组件
    /// 控制子物体垂直排列
    /// </summary>
    public class VerticalListLayout : MonoBehaviour
    {
        [Header("Layout Settings")]
        public float itemHeight = 100f;
        public float spacing = 10f;
        public float topPadding;
        public float bottomPadding;
        
        [Header("Auto Distribution")]
        [Tooltip("If true, evenly distributes items across the container height.")]
        public bool autoDistribute = true;
        [Tooltip("Total height available for distribution (usually canvas height or panel height).")]
        public float containerHeight = 1080f;
        
        /// <summary>
        /// Fractional values place items between slots; 0.5 shifts every item up by half a row
        /// pitch.
        /// </summary>
        private float currentScrollIndex = 0f; // 当前滚动到的索引 (支持小数以实现平滑滚动)
        private float dynamicSpacing;

        public float ScrollIndex
        {
            get => currentScrollIndex;
            set => currentScrollIndex = value;
        }
        
        public int ActiveItemCount => GetActiveItemCount();

        private void OnEnable()
        {
            currentScrollIndex = 0f;
            RebuildLayout();
        }

        /// <summary>
        /// Counts only children whose own active flag is set, so a child hidden by a hidden parent
        /// still counts here.
        /// </summary>
        private int GetActiveItemCount()
        {
            int count = 0;
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.activeSelf) count++;
            }
            return count;
        }

        /// <summary>
        /// 更新所有子物体的位置
        /// </summary>
        public void UpdateLayoutPositions()
        {
            int childCount = transform.childCount;
            int slotIndex = 0;
            // Counted up front so spacing is known before any child is placed; slotIndex below
            // is the running slot index.
            int activeCountNow = GetActiveItemCount();

            // Calculate Dynamic Spacing
            if (autoDistribute && activeCountNow > 1)
            {
                float availableHeight = containerHeight - topPadding - bottomPadding;
                float totalItemHeight = activeCountNow * itemHeight;
                
                // If total free space is positive, distribute it
                if (availableHeight > totalItemHeight)
                {
                    // This calculates spacing such that items span exactly from top to bottom
                    // Gap = (Total - (Items * Height)) / (Count + 1)
                    float totalSpacing = availableHeight - totalItemHeight;
                    // Example: 1080 high, no padding, 4 items of 100 leaves 680, split into 5 gaps
                    // of 136 each, including one above the first item and one below the last.
                    dynamicSpacing = totalSpacing / (activeCountNow + 1);
                }
                else
                {
                     // Not enough space, use standard spacing
                    dynamicSpacing = spacing;
                }
            }
            else
            {
                dynamicSpacing = spacing;
            }

            for (int i = 0; i < childCount; i++)
            {
                RectTransform rt = transform.GetChild(i) as RectTransform;
                // Inactive or non-RectTransform children are skipped and take no slot, so hidden
                // items leave no gap.
                if (rt == null || !rt.gameObject.activeSelf) continue;

                // 设置锚点为顶部中心
                rt.anchorMin = new Vector2(0.5f, 1f);
                rt.anchorMax = new Vector2(0.5f, 1f);
                rt.pivot = new Vector2(0.5f, 1f);

                // 垂直方向上的偏移量
                // (itemHeight + dynamicSpacing) * (index - currentScrollIndex)
                // Y轴向下为负
                // If Auto Distribute is active, we need to shift the start point down by the first spacing
                float startOffset = (autoDistribute && activeCountNow > 0 && (containerHeight - topPadding - bottomPadding > activeCountNow * itemHeight)) ? dynamicSpacing : 0;
                
                // The slot index is the count of active items placed so far, not the sibling
                // index, minus the scroll offset.
                rt.anchoredPosition = CalculatePosition(slotIndex - currentScrollIndex, startOffset);
                rt.localRotation = Quaternion.identity;
                slotIndex++;
            }
        }

        /// <summary>
        /// Example: topPadding 0, startOffset 136, spacing 136, item 100, index 2 gives y = -136 -
        /// 472 = -608.
        /// </summary>
        private Vector2 CalculatePosition(float index, float startOffset)
        {
            // Y轴向下为负
            float yPos = -topPadding - startOffset - (index * (itemHeight + dynamicSpacing));
            return new Vector2(0, yPos);
        }
        
        public void RebuildAndAnimate()
        {
            currentScrollIndex = 0f; 
            RebuildLayout();
        }

        public void RebuildLayout()
        {
            UpdateLayoutPositions();
        }
        
        /// <summary>
        /// 预测滚动到某个位置需要的 index
        /// 目标 y 是以 Content Local Pos Y 为准
        /// </summary>
        public int GetItemIndexAtPosition(float targetY)
        {
            // 考虑动态间距
            // index = currentScrollIndex + (-y - topPadding - startOffset) / (itemHeight + dynamicSpacing)
            
            float itemTotalHeight = itemHeight + dynamicSpacing;
            // Guards the divide below when item height plus spacing is zero or negative.
            if (itemTotalHeight <= 0.001f) return 0;
            
            int activeCountNow = GetActiveItemCount();
            // Must match the startOffset rule in UpdateLayoutPositions, or the predicted index
            // drifts from the drawn one.
            float startOffset = (autoDistribute && activeCountNow > 0 && (containerHeight - topPadding - bottomPadding > activeCountNow * itemHeight)) ? dynamicSpacing : 0;

            float offsetIndices = (-targetY - topPadding - startOffset) / itemTotalHeight;
            // Rounds to the nearest slot and can return a value below zero or past the last item;
            // callers must clamp.
            return Mathf.RoundToInt(currentScrollIndex + offsetIndices);
        }
    }
}
