/*
 * Fills one message card from a MessageDataSO: first the sender name and avatar, then the content,
 * time and date text. Any text or image reference left unassigned is skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Data;

namespace Game.UI.Phone
{
    public class MessageCardUI : MonoBehaviour
    {
        [Header("UI References")]
        public Image avatarImage;
        public Text senderNameText;
        public Text contentText;
        public Text timeText;
        public Text dateText; // Optional

        public void Setup(MessageDataSO data)
        {
            // A null message leaves the card unchanged.
            if (data == null) return;

            // Check Unknown
            if (data.sender != null)
            {
                // An unknown sender gets a fixed label and a hidden avatar. Otherwise a non-empty
                // nickname wins over characterName, and phonePortalIcon wins over defaultPortrait
                // when set. A null sender leaves the name and avatar as they were.
                if (data.sender.isUnknown)
                {
                    if (senderNameText) senderNameText.text = "Unknown Sender";
                    if (avatarImage) avatarImage.gameObject.SetActive(false);
                }
                else
                {
                    if (senderNameText) 
                        senderNameText.text = string.IsNullOrEmpty(data.sender.nickname) ? data.sender.characterName : data.sender.nickname;

                    if (avatarImage)
                    {
                        avatarImage.gameObject.SetActive(true);
                        avatarImage.sprite = data.sender.phonePortalIcon != null ? data.sender.phonePortalIcon : data.sender.defaultPortrait;
                    }
                }
            }

            if (contentText) contentText.text = data.content;
            if (timeText) timeText.text = data.timeString;
            if (dateText) dateText.text = data.dateString;
        }
    }
}
