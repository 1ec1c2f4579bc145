/*
 * Loads the scene named Main one second after this object starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChangeScene : MonoBehaviour
{
    void Start()
    {
        Invoke(nameof(LoadScene), 1);
    }

    void LoadScene()
    {
        SceneManager.LoadScene("Main");
    }
}
