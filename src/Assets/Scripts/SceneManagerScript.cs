/*
 * Persists across scene loads and switches scenes by build index, treating -1 as a request to quit
 * the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneManagerScript : MonoBehaviour
{
    void Start()
    {
        DontDestroyOnLoad(this);
    }

    public void changeScene(int scenenum)
    {
        if (scenenum == -1)
        {
            Application.Quit();
        }
        else
        {
            SceneManager.LoadScene(scenenum);
        }
    }
}
