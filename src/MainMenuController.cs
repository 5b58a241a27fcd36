/*
 * Main menu handling: Start wires Play to load SampleScene and Quit to close the application, and
 * OpenOptions swaps the pause panel for the options panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenuController : MonoBehaviour
{
    public Button playButton;
    public Button optionsButton;
    public Button quitButton;

    public GameObject optionsPanel;
    public GameObject pausePanel;

    void Start()
    {
        playButton.onClick.AddListener(PlayGame);
        quitButton.onClick.AddListener(QuitGame);

        Time.timeScale = 1; // reset time when main menu loads because sometimes pause breaks
    }

    public void PlayGame()
    {
        SceneManager.LoadScene("SampleScene");
    }

    public void OpenOptions()
    {
        optionsPanel.SetActive(true);
        pausePanel.SetActive(false);
    }

    public void QuitGame()
    {
        // Application.Quit has no effect in the editor, only in a built player.
        Application.Quit();
    }
}
