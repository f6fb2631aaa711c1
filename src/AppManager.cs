/*
 * Global keyboard shortcuts, checked every frame: Escape quits the application and Return reloads
 * the first scene in the build list.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AppManager : MonoBehaviour
{
    private void Start() {

    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            quitApp();
        }
        if (Input.GetKeyDown(KeyCode.Return)) {
            SceneManager.LoadScene(0);
        }
    }

    public void quitApp()
    {
        Application.Quit();
    }
}
