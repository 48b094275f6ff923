/*
 * Wires the game-over screen's buttons. Restart loads the scene named by mainMenuSceneName, which
 * is the home scene by default rather than the current one, and quit closes the application.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Game.UI
{
    public class GameOverUI : MonoBehaviour
    {
        public Button restartButton;
        public Button quitButton;
        public string mainMenuSceneName = "HomeScene";

        private void Start()
        {
            if (restartButton != null)
            {
                restartButton.onClick.AddListener(RestartGame);
            }

            if (quitButton != null)
            {
                quitButton.onClick.AddListener(QuitGame);
            }
        }

        public void RestartGame()
        {
            SceneManager.LoadScene(mainMenuSceneName);
        }

        public void QuitGame()
        {
            // Application.Quit is ignored when running inside the editor.
            Application.Quit();
        }
    }
}
