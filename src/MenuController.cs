using UnityEngine;

/// <summary>
/// Cycles the rooms under backgroundsController; the first sibling is the room in front.
/// </summary>
public class MenuController : MonoBehaviour
{
    public static MenuController instance;

    [Tooltip("Parent of the rooms; carries the Animation played on each change")]
    public GameObject backgroundsController;

    void Awake()
    {
        instance = this;
    }

    // The room in front goes to the back.
    public void advanceScene()
    {
        backgroundsController.transform.GetChild(0).SetAsLastSibling();
        backgroundsController.GetComponent<Animation>().Play();
    }

    // The last room comes to the front.
    public void goBackScene()
    {
        backgroundsController.transform.GetChild(backgroundsController.transform.childCount - 1).SetSiblingIndex(0);
        backgroundsController.GetComponent<Animation>().Play();
    }

    public void closeScenes()
    {
        backgroundsController.SetActive(false);
    }
}
