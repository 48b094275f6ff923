/*
 * Drives animated effects on a UI Text. ApplyTextEffect stops whatever effect coroutine is
 * running, then starts a shake, wave or glitch coroutine, sets a red tint, or resets the text.
 * Each effect works from the position and color cached in Start, and the shake and ResetText put
 * those values back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DialogueSystem
{
    public class TextEffects : MonoBehaviour
    {
        [Header("文字组件")]
        public Text targetText;

        [Header("震动效果")]
        public float shakeIntensity = 5f;
        public float shakeDuration = 0.5f;
        /// <summary>
        /// Base position cached in Start. Shake and wave add their offsets to this value rather
        /// than to the current position, so offsets never build up from frame to frame.
        /// </summary>
        private Vector3 originalPosition;

        [Header("波浪效果")]
        public float waveAmplitude = 10f;
        public float waveFrequency = 5f;

        [Header("故障效果")]
        public float glitchInterval = 0.1f;
        public Color glitchColor = Color.red;
        /// <summary>
        /// Color cached in Start. The glitch alternates back to it and ResetText restores it.
        /// </summary>
        private Color originalColor;

        private void Start()
        {
            // If targetText is unassigned, the cached values keep their defaults: a zero vector
            // and transparent black.
            if (targetText != null)
            {
                originalPosition = targetText.rectTransform.localPosition;
                originalColor = targetText.color;
            }
        }

        public void ApplyTextEffect(TextEffect effect)
        {
            // Stopping every coroutine on this component first keeps at most one effect loop
            // running. Wave and glitch loop forever and end only here or in ResetText.
            StopAllCoroutines();

            switch (effect)
            {
                case TextEffect.Shake:
                    StartCoroutine(ShakeEffect());
                    break;
                case TextEffect.Wave:
                    StartCoroutine(WaveEffect());
                    break;
                case TextEffect.Glitch:
                    StartCoroutine(GlitchEffect());
                    break;
                case TextEffect.Blood:
                    ApplyBloodEffect();
                    break;
                // Any value other than the four handled cases restores the cached position and
                // color.
                default:
                    ResetText();
                    break;
            }
        }

        private System.Collections.IEnumerator ShakeEffect()
        {
            float elapsed = 0f;
            while (elapsed < shakeDuration)
            {
                // insideUnitSphere gives a point within radius 1, so the offset is at most
                // shakeIntensity units in any direction, including z.
                Vector3 randomOffset = Random.insideUnitSphere * shakeIntensity;
                targetText.rectTransform.localPosition = originalPosition + randomOffset;
                // Frame times are summed until shakeDuration is reached; for example, 0.5 s at 60
                // fps is about 30 frames.
                elapsed += Time.deltaTime;
                yield return null;
            }
            targetText.rectTransform.localPosition = originalPosition;
        }

        private System.Collections.IEnumerator WaveEffect()
        {
            while (true)
            {
                // With the defaults the offset swings between -10 and +10 units over a period of
                // about 1.26 s. Because it uses Time.time, the phase depends on global time, not
                // on when the wave started.
                float yOffset = Mathf.Sin(Time.time * waveFrequency) * waveAmplitude;
                targetText.rectTransform.localPosition = originalPosition + new Vector3(0, yOffset, 0);
                yield return null;
            }
        }

        private System.Collections.IEnumerator GlitchEffect()
        {
            while (true)
            {
                targetText.color = glitchColor;
                // Each half-cycle lasts glitchInterval, so at 0.1 s the text flashes glitchColor
                // five times per second.
                yield return new WaitForSeconds(glitchInterval);
                targetText.color = originalColor;
                yield return new WaitForSeconds(glitchInterval);
            }
        }

        private void ApplyBloodEffect()
        {
            // No coroutine runs here, so the red stays until another effect or a reset. It ignores
            // glitchColor.
            targetText.color = Color.red;
        }

        private void ResetText()
        {
            StopAllCoroutines();
            if (targetText != null)
            {
                targetText.rectTransform.localPosition = originalPosition;
                targetText.color = originalColor;
            }
        }
    }
}
