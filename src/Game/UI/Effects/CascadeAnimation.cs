/*
 * Plays a staggered entrance on the active children of this object. All of them are hidden at
 * once, then each starts its own fade, scale and optional slide coroutine, delayBetweenItems
 * apart. It uses unscaled time, so it still runs while Time.timeScale is zero. Enabling the object
 * replays it when playOnEnable is set, and calling PlayAnimation again stops every running
 * coroutine of this component before starting over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.UI.Effects
{
    /// <summary>
    /// 级联动画组件
    /// 支持淡入、缩放/滑入动画，依次播放所有子物体
    /// </summary>
    public class CascadeAnimation : MonoBehaviour
    {
        [Header("Settings")]
        [Tooltip("每个元素出现的间隔时间")]
        public float delayBetweenItems = 0.1f;
        [Tooltip("单个元素的动画持续时间")]
        public float animationDuration = 0.3f;
        [Tooltip("是否在启用时自动播放")]
        public bool playOnEnable = true;
        
        [Header("Effects")]
        public bool useFade = true;
        public bool useScale = true;
        public bool useSlide = false; // 滑入效果 (可选)
        public Vector2 slideOffset = new Vector2(0, -50);

        private void OnEnable()
        {
            if (playOnEnable)
            {
                PlayAnimation();
            }
        }

        [ContextMenu("Play Animation")]
        public void PlayAnimation()
        {
            StopAllCoroutines();
            
            // 收集所有子物体
            List<Transform> children = new List<Transform>();
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf) // 只对激活的物体做动画
                {
                    children.Add(child);
                    // Every child is hidden before the first one animates, so later children are
                    // not shown at full size while they wait for their turn.
                    PrepareChild(child);
                }
            }

            StartCoroutine(AnimateChildrenRoutine(children));
        }

        private void PrepareChild(Transform child)
        {
            // 初始化状态
            if (useFade)
            {
                CanvasGroup cg = child.GetComponent<CanvasGroup>();
                if (cg == null) cg = child.gameObject.AddComponent<CanvasGroup>();
                cg.alpha = 0;
            }
            
            if (useScale)
            {
                child.localScale = Vector3.zero;
            }
        }

        private IEnumerator AnimateChildrenRoutine(List<Transform> children)
        {
            foreach (var child in children)
            {
                StartCoroutine(AnimateSingleChild(child));
                // Children start delayBetweenItems apart and each lasts animationDuration, so with
                // 0.1 and 0.3, four children finish about 0.6 seconds after the start.
                yield return new WaitForSecondsRealtime(delayBetweenItems);
            }
        }

        private IEnumerator AnimateSingleChild(Transform child)
        {
            float timer = 0f;
            CanvasGroup canvasGroup = child.GetComponent<CanvasGroup>();
            
            RectTransform rect = child as RectTransform;
            // The resting position is read when this child's turn comes, and a slide begins
            // slideOffset away from it, 50 units below with the default offset.
            Vector2 originalPos = rect != null ? rect.anchoredPosition : Vector2.zero;
            Vector2 startPos = originalPos + slideOffset;

            // With animationDuration at zero or below this loop never runs, and only the
            // assignments after it set the end state.
            while (timer < animationDuration)
            {
                timer += Time.unscaledDeltaTime; // 使用 UnscaledTime 防止暂停时无法动画
                // Clamped so the last frame lands on 1; with the ease-out below, t = 0.5 gives
                // 0.75, so most of the change happens early.
                float t = Mathf.Clamp01(timer / animationDuration);
                
                // 曲线：UI常用 Ease-out
                // f(t) = 1 - (1-t)^2
                float easeT = 1f - (1f - t) * (1f - t); 

                if (useFade && canvasGroup != null)
                {
                    canvasGroup.alpha = easeT;
                }

                if (useScale)
                {
                    child.localScale = Vector3.one * easeT;
                }

                if (useSlide && rect != null)
                {
                    rect.anchoredPosition = Vector2.Lerp(startPos, originalPos, easeT);
                }
                
                yield return null;
            }
            
            // 确保最终状态
            if (useFade && canvasGroup != null) canvasGroup.alpha = 1f;
            if (useScale) child.localScale = Vector3.one;
            if (useSlide && rect != null) rect.anchoredPosition = originalPos;
        }
    }
}
