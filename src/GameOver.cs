using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The game-over panel. The saved game is cleared, so the next start is a new game.
/// </summary>
public class GameOver : MonoBehaviour
{
    public static GameOver instance;
    public GameObject panel;
    public Text scoreTxt;
    public Text bestScoreTxt;

    private void Awake()
    {
        instance = this;
    }

    public void SetGameOverCount()
    {
        panel.SetActive(true);
        scoreTxt.text = ScoreManager.instance.currScore.ToString();
        bestScoreTxt.text = ScoreManager.instance.bestScore.ToString();
        PlayerPrefs.DeleteKey(Constant.mapKey);
        PlayerPrefs.DeleteKey(Constant.blockDemoKey);
        PlayerPrefs.DeleteKey(Constant.scoreKey);
        PlayerPrefs.Save();
    }

    public void Replay()
    {
        SceneManager.LoadScene("Main");
    }
}
