/*
 * Keeps one tooltip panel for the scene, reachable through Instance, which rune nodes fill and
 * move on hover and hide on exit.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Puzzles.Babel
{
    public class RuneTooltipUI : MonoBehaviour
    {
        [Header("References")]
        public GameObject tooltipPanel;
        public Text tooltipText;
        public RectTransform panelRect;
        
        [Header("Settings")]
        public Vector2 offset = new Vector2(0, 50);

        public static RuneTooltipUI Instance { get; private set; }

        void Awake()
        {
            // A second copy destroys its whole GameObject, so the first one to wake stays the
            // instance.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
            HideTooltip();
        }

        public void ShowTooltip(string text, Vector3 worldPosition)
        {
            if (tooltipPanel != null)
            {
                // The panel goes to the node's world position plus offset, and offset is added in
                // world units, so its on-screen distance depends on the canvas scale.
                tooltipPanel.SetActive(true);
                if (tooltipText != null) tooltipText.text = text;
                
                // 简单的跟随逻辑：显示在节点上方 (世界坐标加偏移)
                panelRect.position = worldPosition + (Vector3)offset;
            }
        }

        public void HideTooltip()
        {
            if (tooltipPanel != null)
            {
                tooltipPanel.SetActive(false);
            }
        }
    }
}
