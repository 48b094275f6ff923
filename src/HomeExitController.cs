/*
 * Enables the leave button only while a GameManager flag is set, polling the flag every frame, and
 * on click asks GameManager to load the target scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeExitController : MonoBehaviour
{
    [Header("Settings")]
    public Button leaveButton;
    public string requiredFlag = "Home_Investigation_Done";
    public GlobalEnums.SceneName targetScene = GlobalEnums.SceneName.ActionScene;

    void Start()
    {
        if (leaveButton != null)
        {
            leaveButton.onClick.AddListener(OnLeaveButtonClicked);
        }
    }

    void Update()
    {
        if (leaveButton != null)
        {
            // Defaults to locked, so without a GameManager the button stays disabled.
            bool interactable = false;
            if (GameManager.Instance != null)
            {
                interactable = GameManager.Instance.GetGameFlag(requiredFlag);
            }
            leaveButton.interactable = interactable;
        }
    }

    void OnLeaveButtonClicked()
    {
        if (GameManager.Instance != null)
        {
            // Clicks with no GameManager do nothing.
            GameManager.Instance.LoadScene(targetScene);
        }
    }
}
