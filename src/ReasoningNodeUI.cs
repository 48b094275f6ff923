/*
 * Clickable board card for one clue. Setup stores the clue and a click callback, fills in the
 * title and icon, and tints the background by reasoning type. Each click passes the stored clue
 * back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class ReasoningNodeUI : MonoBehaviour, IPointerClickHandler
{
    [Header("References")]
    public Text titleText;
    public Image iconImage;
    public Image backgroundImage;
    [HideInInspector]
    public ClueDataSO data;

    private Action<ClueDataSO> onClickCallback;

    public void Setup(ClueDataSO clueData, Action<ClueDataSO> onClick)
    {
        data = clueData;
        onClickCallback = onClick;
        
        // Setup expects a non-null clue, since its fields are read directly.
        if (titleText != null) titleText.text = data.clueName;
        if (iconImage != null) iconImage.sprite = data.clueImage;
        
        UpdateColor();
    }
    
    /// <summary>
    /// Doubt is red, Clue is orange, and Fact, Location and Conclusion share green. Any other type
    /// leaves the background color unchanged.
    /// </summary>
    private void UpdateColor()
    {
        if (backgroundImage == null) return;
        
        // Quick color helper
        switch (data.reasoningType)
        {
            case ReasoningType.Doubt: backgroundImage.color = new Color(0.8f, 0.3f, 0.3f); break;
            case ReasoningType.Clue: backgroundImage.color = new Color(0.9f, 0.6f, 0.2f); break;
            case ReasoningType.Fact: 
            case ReasoningType.Location:
            case ReasoningType.Conclusion: backgroundImage.color = new Color(0.3f, 0.8f, 0.4f); break;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        onClickCallback?.Invoke(data);
    }
}
