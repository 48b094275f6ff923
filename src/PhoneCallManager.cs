/*
 * Single persistent manager that plays a looping ringtone on its own AudioSource. While ringing it
 * fades the Fungus music down, unless the home main panel is showing. It also passes
 * player-started calls to OnPhoneCallStarted subscribers. StartRinging and StopRinging are paired
 * through the isRinging flag, so a repeated call in the same state does nothing.
 */
using System;
using UnityEngine;
using Fungus;

public class PhoneCallManager : MonoBehaviour
{
    public static PhoneCallManager Instance { get; private set; }

    [Header("Settings")]
    public AudioClip ringTone;
    public float ringVolume = 1.0f;
    [Tooltip("Time to fade BGM in/out")]
    public float fadeDuration = 0.5f;
    
    private AudioSource ringSource;
    private bool isRinging = false;

    public event Action<string> OnPhoneCallStarted;

    // Called when player initiates a call from UI
    public void ReportPlayerCall(string characterID)
    {
        Debug.Log($"PhoneCallManager: Player initiated call to {characterID}");
        OnPhoneCallStarted?.Invoke(characterID);
    }

    void Awake()
    {
        // A second instance destroys its whole GameObject. DontDestroyOnLoad is applied only to
        // root objects, as Unity requires.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        
        if (transform.parent == null) DontDestroyOnLoad(gameObject);

        // Setup Audio Source
        ringSource = gameObject.AddComponent<AudioSource>();
        ringSource.loop = true;
        ringSource.playOnAwake = false;
    }

    void Update() 
    {
    }

    public void StartRinging(AudioClip customRingTone = null)
    {
        if (isRinging) return;
        isRinging = true;

        // A clip passed in takes the place of the inspector ringtone. When neither is set, only
        // the flag and the music change.
        AudioClip clipToPlay = customRingTone != null ? customRingTone : ringTone;

        // Music fades to zero over fadeDuration only when UIManager exists and the home panel is
        // not active. The ringtone plays in both branches.
        if (UIManager.Instance != null && !UIManager.Instance.IsPanelActive(GlobalEnums.UIPanelName.HomeMainPanel))
        {
            var bgm = FungusManager.Instance.MusicManager;
            if (bgm != null) bgm.SetAudioVolume(0, fadeDuration, null);

            if (clipToPlay != null && ringSource != null)
            {
                ringSource.clip = clipToPlay;
                ringSource.volume = ringVolume;
                ringSource.Play();
            }
            Debug.Log("PhoneCallManager: Ringing started. BGM muted.");
        }
        else
        {
            Debug.Log("PhoneCallManager: Ringing started but player is already in Home Panel. Ringtone might not play or plays mixed.");
             if (clipToPlay != null && ringSource != null)
            {
                ringSource.clip = clipToPlay;
                ringSource.volume = ringVolume;
                ringSource.Play();
            }
        }
    }

    public void StopRinging()
    {
        if (!isRinging) return;
        isRinging = false;

        if (ringSource != null) ringSource.Stop();

        // Music goes back to full volume here whether or not StartRinging lowered it.
        var bgm = FungusManager.Instance.MusicManager;
        if (bgm != null) bgm.SetAudioVolume(1.0f, fadeDuration, null);
        
        Debug.Log("PhoneCallManager: Ringing stopped. BGM restored.");
    }
}
