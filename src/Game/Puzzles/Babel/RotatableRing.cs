/*
 * Rotates a UI element about its anchored position by following the pointer's angular motion.
 * After release it either eases onto the nearest multiple of snapAngle or coasts with decaying
 * speed. Drag handlers update targetAngle and apply the rotation at once. Update writes the
 * rotation only while no drag is active, moving currentAngle towards the snapped target or along
 * angularVelocity. isLocked freezes both paths, while isInteractable only blocks dragging.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Game.Puzzles.Babel
{
    /// <summary>
    /// 可旋转环组件 (UI版)
    /// 配合 Image 作为旋转的环
    /// </summary>
    public class RotatableRing : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        [Header("Settings")]
        [Tooltip("是否允许旋转")]
        public bool isInteractable = true;
        [Tooltip("是否锁定 (用于固定环，如中间环)")]
        public bool isLocked = false;
        [Tooltip("是否仅允许逆时针旋转")]
        public bool allowCounterClockwiseOnly = false;
        
        /// <summary>
        /// Applied once per Update while coasting; at 0.95 the speed falls to about 36% after 20
        /// frames.
        /// </summary>
        [Tooltip("旋转阻尼 (0-1)，值越小停得越快")]
        public float damping = 0.95f;
        [Tooltip("是否吸附到网格")]
        public bool snapToGrid = true;
        [Tooltip("网格角度 (例如 60度)")]
        public float snapAngle = 60f;
        [Tooltip("吸附速度")]
        public float snapSpeed = 10f;

        [Header("Events")]
        public UnityEvent onRotationChanged;

        private float currentAngle = 0f;
        private float targetAngle = 0f;
        private bool isDragging = false;
        private float angularVelocity = 0f;
        
        // 只有 2D 支持
        private RectTransform rectTransform; 

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            
            currentAngle = rectTransform.localEulerAngles.z;
            // Because the target starts at the authored angle, with snapToGrid on the first Update
            // already eases the ring onto the nearest grid angle, so 50 with a 60 grid turns to
            // 60.
            targetAngle = currentAngle;
        }

        private void Update()
        {
            if (isLocked) return;

            if (!isDragging)
            {
                // Rounds targetAngle to the nearest multiple: 95 / 60 = 1.58 rounds to 2, giving
                // 120; exact halves follow Mathf.Round, which picks the even integer.
                if (snapToGrid)
                {
                    // 吸附到最近的网格点
                    float snappedAngle = Mathf.Round(targetAngle / snapAngle) * snapAngle;
                    
                    // 平滑插值
                    currentAngle = Mathf.LerpAngle(currentAngle, snappedAngle, Time.deltaTime * snapSpeed);
                    
                    // 如果足够接近，直接完成
                    if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, snappedAngle)) < 0.1f)
                    {
                        // Without this cutoff the lerp, which covers a fraction Time.deltaTime *
                        // snapSpeed of the remaining gap each frame (about a sixth at 60 fps with
                        // speed 10), would only approach the target.
                        currentAngle = snappedAngle;
                    }
                }
                else
                {
                    // 惯性滚动逻辑，通过 angularVelocity 实现
                    if (Mathf.Abs(angularVelocity) > 0.1f)
                    {
                        currentAngle += angularVelocity * Time.deltaTime;
                        angularVelocity *= damping;
                    }
                }

                rectTransform.localRotation = Quaternion.Euler(0, 0, currentAngle);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!isInteractable || isLocked) return;
            isDragging = true;
            angularVelocity = 0;
            targetAngle = currentAngle;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!isInteractable || isLocked) return;

            // 在父物体的局部坐标系中计算鼠标相对中心的角度
            RectTransform parentRect = rectTransform.parent as RectTransform;
            // The ring's anchoredPosition is taken as the rotation centre in the parent's space,
            // the same space the pointer points are converted into.
            Vector2 center = rectTransform.anchoredPosition;

            Vector2 currentLocal;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRect, eventData.position, eventData.pressEventCamera, out currentLocal);
            var currentDelta = currentLocal - center;
            float pointerAngle = Mathf.Atan2(currentDelta.y, currentDelta.x) * Mathf.Rad2Deg;

            Vector2 prevLocal;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRect, eventData.position - eventData.delta, eventData.pressEventCamera, out prevLocal);
            var prevDelta = prevLocal - center;
            float prevAngle = Mathf.Atan2(prevDelta.y, prevDelta.x) * Mathf.Rad2Deg;
            
            // Signed shortest difference between the previous and current pointer angles, so
            // crossing the -180/180 seam from 170 to -170 gives +20 rather than -340.
            float addAngle = Mathf.DeltaAngle(prevAngle, pointerAngle);
            
            // 处理逆时针限制逻辑 (2D Z轴: 逆时针 = 正角度变化)
            if (allowCounterClockwiseOnly)
            {
                 // Counter-Clockwise is Z increasing (positive addAngle)
                 if (addAngle < 0) addAngle = 0;
            }

            targetAngle += addAngle;
            // The last drag step's speed carries on as inertia once released without snapping.
            if (Time.deltaTime > 0) angularVelocity = addAngle / Time.deltaTime;
            currentAngle = targetAngle; // 立即响应拖拽
            rectTransform.localRotation = Quaternion.Euler(0, 0, currentAngle);
            
            onRotationChanged?.Invoke();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            isDragging = false;
            if (snapToGrid)
            {
                // 松手后让它吸附到最近的格子
                float snappedAngle = Mathf.Round(targetAngle / snapAngle) * snapAngle;
                targetAngle = snappedAngle; // 让Update中的插值去执行吸附
            }
        }

        public float GetNormalizedAngle()
        {
            float angle = rectTransform.localEulerAngles.z;
            if (angle < 0) angle += 360;
            return angle;
        }
    }
}
