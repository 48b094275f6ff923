/*
 * Places every active RectTransform child on a circle of the given radius by setting its
 * anchoredPosition, each next child angleSpacing degrees lower in angle (clockwise for positive
 * spacing), and can turn children to face outward. Update rebuilds the arc every frame when
 * autoUpdate is set, and also runs in edit mode. Mouse-wheel scrolling shifts all children along
 * the arc by a fractional index. RebuildLayout is the only place that counts active children, so
 * scrolling depends on it having run first.
 */
using UnityEngine;

namespace Game.UI.Layout
{
    /// <summary>
    /// Arranges child RectTransforms in a circular arc.
    /// Attach to a Parent RectTransform, and all children will be positioned in an arc.
    /// </summary>
    [ExecuteInEditMode]
    public class CurvedLayoutGroup : MonoBehaviour
    {
        [Header("Settings")]
        public float radius = 200f;
        
        public float startAngle = 90f; // 90 is Top
        
        public float angleSpacing = 30f;
        
        public bool alignRotation = true;

        [Header("Scrolling")]
        public bool enableScroll = false;
        /// <summary>
        /// Fractional number of slots the arc is shifted by; HandleScrollInput keeps it between 0
        /// and totalItems minus maxVisibleItems.
        /// </summary>
        private float currentScrollIndex = 0f;
        private int totalItems = 0;
        
        [Header("Update")]
        public bool autoUpdate = true;

        public int maxVisibleItems = 5;
        
        public float scrollSpeed = 10f;

        void Update()
        {
            if (autoUpdate)
            {
                RebuildLayout();
            }

            // totalItems is only refreshed inside RebuildLayout, so with autoUpdate off scrolling
            // stays disabled until a rebuild, for example from the context menu, has counted the
            // children.
            if (enableScroll && totalItems > maxVisibleItems)
            {
                HandleScrollInput();
            }
        }

        private void HandleScrollInput()
        {
             float scroll = Input.mouseScrollDelta.y;
             if (Mathf.Abs(scroll) > 0.01f)
             {
                 // Wheel up (positive y) lowers the index. With scrollSpeed 10 and a 0.016 s
                 // frame, one notch moves it by 0.16 of a slot.
                 currentScrollIndex -= scroll * scrollSpeed * Time.deltaTime;
                 
                 // Clamp
                 float maxScroll = Mathf.Max(0, totalItems - maxVisibleItems);
                 currentScrollIndex = Mathf.Clamp(currentScrollIndex, 0f, maxScroll);
                 
                 RebuildLayout();
             }
        }

        [ContextMenu("Rebuild Layout")]
        public void RebuildLayout()
        {
            int count = transform.childCount;
            if (count == 0) return;

            // Recalculate total items
            totalItems = 0;
            for (int i = 0; i < count; i++)
                if (transform.GetChild(i).gameObject.activeSelf) totalItems++;

            int activeIndex = 0;
            
            for (int i = 0; i < count; i++)
            {
                RectTransform child = transform.GetChild(i) as RectTransform;
                if (child == null || !child.gameObject.activeSelf) continue;

                // Apply Scroll Offset
                float visualIndex = activeIndex - currentScrollIndex;
                
                // Angle falls as the index rises. With startAngle 90, spacing 30, radius 200 and
                // no scroll, item 0 sits at 90° → (0, 200) and item 1 at 60° → (100, 173.2).
                float currentAngle = startAngle - (visualIndex * angleSpacing);
                
                // Position on Arc
                float rad = currentAngle * Mathf.Deg2Rad;
                
                // X = cos(angle) * r, Y = sin(angle) * r
                float x = Mathf.Cos(rad) * radius;
                float y = Mathf.Sin(rad) * radius;
                
                child.anchoredPosition = new Vector2(x, y);

                // Rotation
                if (alignRotation)
                {
                    // Subtracting 90 keeps an item at the top upright and tilts the others so
                    // their up axis points away from the centre; item 1 above turns by -30°.
                    child.localRotation = Quaternion.Euler(0, 0, currentAngle - 90);
                }
                else
                {
                    child.localRotation = Quaternion.identity;
                }

                activeIndex++;
            }
        }
    }
}
