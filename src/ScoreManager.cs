using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The score and the best score, shown in their Texts and kept in PlayerPrefs, so a continued game
/// keeps its score.
/// </summary>
public class ScoreManager : MonoBehaviour
{
    public static ScoreManager instance;
    public int currScore;
    public int bestScore;
    public Text scoreTxt;
    public Text bestScoreTxt;

    private void Awake()
    {
        instance = this;
        currScore = PlayerPrefs.GetInt(Constant.scoreKey, 0);
        bestScore = PlayerPrefs.GetInt(Constant.bestScoreKey, 0);
    }

    void Start()
    {
        ShowScore();
    }

    public void IncreaseScore(int score)
    {
        currScore += score;
        if (currScore > bestScore)
        {
            bestScore = currScore;
            PlayerPrefs.SetInt(Constant.bestScoreKey, bestScore);
        }
        PlayerPrefs.SetInt(Constant.scoreKey, currScore);
        PlayerPrefs.Save();
        ShowScore();
    }

    void ShowScore()
    {
        scoreTxt.text = currScore.ToString();
        bestScoreTxt.text = bestScore.ToString();
    }
}
