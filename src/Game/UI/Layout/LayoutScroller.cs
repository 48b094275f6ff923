/*
 * Turns mouse-wheel input into a scroll index on a separate VerticalListLayout. The index is
 * limited by how many rows fit into this object's own RectTransform height and, when looping,
 * wraps past either end. The new index is written into the layout, which is then asked to
 * reposition its items right away.
 */
using UnityEngine;

namespace Game.UI.Layout
{
    public class LayoutScroller : MonoBehaviour
    {
        [Header("Target")]
        public VerticalListLayout targetLayout;
        
        [Header("Settings")]
        public bool enableScroll = true;
        public int maxVisibleItems = 5;
        public float scrollSpeed = 10f;
        
        [Header("Loop Settings")]
        public bool loopScroll = true;

        void Update()
        {
            if (targetLayout == null || !enableScroll || targetLayout.transform.childCount == 0) return;

             // Input
             float scroll = Input.mouseScrollDelta.y;
             if (Mathf.Abs(scroll) > 0.01f)
             {
                 float current = targetLayout.ScrollIndex;
                 
                 current -= scroll * scrollSpeed * Time.deltaTime;
                 
                 // Counts only the active children, the ones the layout gives a slot.
                 int total = targetLayout.ActiveItemCount;
                 
                 // Number of items that fit in this scroller's height
                 int visibleCount = Mathf.FloorToInt(GetComponent<RectTransform>().rect.height / (targetLayout.itemHeight + targetLayout.spacing));
                 // Example: a 500-unit-high scroller with itemHeight 80 and spacing 20 fits
                 // floor(500 / 100) = 5 rows; with 8 active items maxScroll becomes 3.
                 float maxScroll = Mathf.Max(0, total - visibleCount);
                 
                 // Wrapping only applies when there is more than fits: stepping below 0 jumps to
                 // maxScroll and stepping past maxScroll returns to 0. Otherwise the index is
                 // clamped to that range.
                 if (loopScroll && total > visibleCount)
                 {
                     if (current < 0)
                     {
                         current = maxScroll;
                     }
                     else if (current > maxScroll)
                     {
                         current = 0;
                     }
                 }
                 else
                 {
                     current = Mathf.Clamp(current, 0f, maxScroll);
                 }
                 
                 targetLayout.ScrollIndex = current;
                 targetLayout.UpdateLayoutPositions();
             }
        }
    }
}
