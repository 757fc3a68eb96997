/*
 * Menu button handlers: Play loads the scene named "Scene", Exit closes the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuController : MonoBehaviour
{
    public void Play()
    {
        Debug.Log("I AM CLICKED");
        SceneManager.LoadScene("Scene");
    }

    public void Exit()
    {
        Application.Quit();
    }
}
