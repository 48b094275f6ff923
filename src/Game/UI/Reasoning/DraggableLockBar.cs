using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.UI.Reasoning
{
    /// <summary>
    /// The bar the player drags up and down the lists; the entries level with it are offered for
    /// a match.
    /// </summary>
    public class DraggableLockBar : MonoBehaviour, IDragHandler
    {
        private RectTransform rectTransform;
        private Canvas canvas;

        void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            canvas = GetComponentInParent<Canvas>();
        }

        public void OnDrag(PointerEventData eventData)
        {
            rectTransform.anchoredPosition += new Vector2(0, eventData.delta.y / canvas.scaleFactor);
        }

        public float GetCurrentY()
        {
            return rectTransform.anchoredPosition.y;
        }
    }
}
