/*
 * One entry in a reasoning list. It shows the icon of a ClueDataSO or InventoryDataSO through a
 * standard Image, a RawImage or both, and toggles a highlight. On click it hands its stored data
 * to the callback given in Setup. The button listener is added once in Awake, while Setup can be
 * called again to rebind the same slot to new data and a new callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Data;

namespace Game.UI.Reasoning
{
    public class ReasoningSlotUI : MonoBehaviour
    {
        [Header("UI Components (Assign one type for each)")]
        [Tooltip("Standard Image component for Icon")]
        public Image iconImage;
        
        [Tooltip("RawImage component for Icon")]
        public RawImage iconRawImage;

        [Tooltip("Standard Image component for Highlight")]
        public Image selectionImage; 

        [Tooltip("RawImage component for Highlight")]
        public RawImage selectionRawImage;
        
        public Button button;

        private object data;
        private bool isSelected;
        private System.Action<object> onClickCallback;

        void Awake()
        {
            if (button != null) button.onClick.AddListener(OnClick);
        }

        public void Setup(object data, System.Action<object> callback)
        {
            this.data = data;
            this.onClickCallback = callback;

            Sprite iconSpr = null;
            Texture iconTexture = null;

            if (data is ClueDataSO clue)
            {
                iconSpr = clue.clueImage;
            }
            else if (data is InventoryDataSO item)
            {
                iconSpr = item.icon;
            }
            
            // Logic to set Icon using EITHER Image or RawImage
            if (iconImage != null)
            {
                 iconImage.sprite = iconSpr;
                 // Disabled when there is no sprite, so an empty slot does not draw a plain filled
                 // rectangle.
                 iconImage.enabled = (iconSpr != null);
            }
            
            if (iconRawImage != null)
            {
                // RawImage takes a Texture, so the sprite's texture is used, and the RawImage is
                // hidden when there is none.
                if (iconSpr != null) iconTexture = iconSpr.texture;
                iconRawImage.texture = iconTexture;
                iconRawImage.enabled = (iconTexture != null);
            }

            // Reset selection
            UpdateState(false);
        }

        /// <summary>
        /// Shows or hides whichever highlight objects are assigned. Setup calls this with false, so
        /// callers set the real selection after binding.
        /// </summary>
        public void UpdateState(bool selected)
        {
            isSelected = selected;
            
            // Logic to Highlight using EITHER Image or RawImage
            if (selectionImage != null) selectionImage.gameObject.SetActive(selected);
            if (selectionRawImage != null) selectionRawImage.gameObject.SetActive(selected);
        }

        private void OnClick()
        {
            // Does nothing until Setup has provided a callback.
            onClickCallback?.Invoke(data);
        }
    }
}
