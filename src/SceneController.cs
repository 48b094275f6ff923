/*
 * Per-room keyboard navigation for a menu of room scenes. Each frame, only the room whose object
 * is first among its siblings reacts, and only while the menu's background animation is idle.
 * Escape, arrows or A/D, and Enter then close the menu, step through rooms, or load this room's
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

//Scriptnya bisa dipasang di masing" scene

public class SceneController : MonoBehaviour
{
    private MenuController mainMenu;

    /// <summary>
    /// Build index passed to SceneManager.LoadScene, except for the GameManager-routed value 2.
    /// </summary>
    [SerializeField] [Tooltip("Input the index of your room")] 
    public int roomIndex;

    // Start is called before the first frame update
    void Start()
    {
        mainMenu = FindObjectOfType<MenuController>();
    }

    // Update is called once per frame
    void Update() 
    {
        // Sibling index 0 marks the room currently in front, so only one of the controllers
        // handles input. Waiting for the animation to finish stops key presses from stacking
        // transitions.
        if(MenuController.instance != null && 
            gameObject.transform.GetSiblingIndex() == 0 &&
            MenuController.instance.backgroundsController != null &&
            !MenuController.instance.backgroundsController.GetComponent<Animation>().isPlaying)
        {
            // The checks are separate ifs, so several keys pressed in one frame each fire their
            // action.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                MenuController.instance.closeScenes();
            }

            if(Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
            {
                MenuController.instance.advanceScene();
            }

            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
            {
                MenuController.instance.goBackScene();
            }

            // Both the main Return key and the keypad Enter load the room.
            if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
            {
                // Use GameManager for navigation when present
                if (GameManager.Instance != null)
                {
                     // Room index 2 is the HologramView scene, loaded through GameManager.
                     if (roomIndex == 2) 
                     {
                         GameManager.Instance.LoadScene(GlobalEnums.SceneName.HologramView);
                     }
                     else
                     {
                         SceneManager.LoadScene(roomIndex);
                     }
                 }
                else
                {
                    SceneManager.LoadScene(roomIndex);
                }
            }
        }
    }
}
