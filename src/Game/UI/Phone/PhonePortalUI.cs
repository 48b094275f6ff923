/*
 * Shows one caller in a phone call view and runs a call timer. Setup fills the name and avatar
 * from a CharacterDataSO and starts the call. Update then adds frame time to callDuration and
 * redraws the timer while the call is active, and EndCall stops counting and switches the status
 * text. SetHighlight and GetCurrentCharacter let other code mark this portal and read back whom it
 * shows.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Data;

namespace Game.UI.Phone
{
    public class PhonePortalUI : MonoBehaviour
    {
        [Header("UI References")]
        public Image avatarImage;
        public Text nameText;
        public Text statusText; // "Connected" or "Call Ended"
        public Text timerText; // Optional

        [Header("Marking Interaction")]
        public Image highlightEffect; // E.g. A glow behind avatar

        private CharacterDataSO currentCharacter;
        private bool isCallActive;
        private float callDuration;

        public void Setup(CharacterDataSO character)
        {
            currentCharacter = character;
            // The character is stored even when null, but the method then returns before the call
            // state is reset, so a previous call keeps counting.
            if (character == null) return;

             // Check Unknown
            if (character.isUnknown)
            {
                // An unknown character gets a fixed label and a hidden avatar. Otherwise a
                // non-empty nickname is preferred, and phonePortalIcon is used when set.
                if (nameText) nameText.text = "Unknown Caller";
                if (avatarImage) avatarImage.gameObject.SetActive(false);
            }
            else
            {
                if (nameText) nameText.text = string.IsNullOrEmpty(character.nickname) ? character.characterName : character.nickname;
                if (avatarImage)
                {
                    avatarImage.gameObject.SetActive(true);
                    avatarImage.sprite = character.phonePortalIcon != null ? character.phonePortalIcon : character.defaultPortrait;
                }
            }

            // Reset call state
            callDuration = 0;
            isCallActive = true;
            if (timerText) timerText.text = "00:00";
            if (statusText) statusText.text = "Connected";
        }

        void Update()
        {
            if (isCallActive)
            {
                callDuration += Time.deltaTime;
                UpdateTimerDisplay();
            }
        }

        private void UpdateTimerDisplay()
        {
             if (timerText == null) return;
             // callDuration is in seconds: 125.4 gives min 2 and sec 5, shown as 02:05. Minutes
             // are not capped, so an hour reads 60:00.
             int min = Mathf.FloorToInt(callDuration / 60);
             int sec = Mathf.FloorToInt(callDuration % 60);
             timerText.text = $"{min:00}:{sec:00}";
        }

        public void SetHighlight(bool active)
        {
            if (highlightEffect) highlightEffect.gameObject.SetActive(active);
        }
        
        public CharacterDataSO GetCurrentCharacter() { return currentCharacter; }

        public void EndCall()
        {
            // The timer text keeps its last value; a new Setup with a character restarts it from
            // zero.
            isCallActive = false;
            if (statusText) statusText.text = "Call Ended";
        }
    }
}
