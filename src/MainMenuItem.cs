using UnityEngine;
using UnityEngine.SceneManagement;

// Basic MainMenu behaviour (buttons)
public class MainMenuItem : MonoBehaviour
{
    // Load scene based on string name
    public void LoadLevel(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    // Load new poem scene
    public void NewPoem()
    {
        // The mode is set before loading the scene, so the Brains instance has to outlive the
        // scene change.
        Brains.brain.setMode(Brains.Mode.New);
        SceneManager.LoadScene("PoemView");
    }

    // Load edit screen
    public void EditPoem()
    {
        Brains.brain.setMode(Brains.Mode.Edit);
        SceneManager.LoadScene("PoemView");
    }

    // Load Load screen
    public void ViewPoem()
    {
        Brains.brain.setMode(Brains.Mode.Show);
        SceneManager.LoadScene("PoemView");
    }

    // Quit application (or stop play mode)
    public void Quit()
    {
        // Quit application
        Application.Quit();
    }
}
