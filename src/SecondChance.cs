using UnityEngine;

/// <summary>
/// The popup offered at game over: a watched video clears the centre of the board, closing it ends
/// the game.
/// </summary>
public class SecondChance : MonoBehaviour
{
    public static SecondChance instance;
    public GameObject popup;

    private void Awake()
    {
        instance = this;
    }

    public void ShowPopup()
    {
        popup.SetActive(true);
    }

    public void WatchClick()
    {
        AdsManager.instance.myEvt = EReward.SECOND_CHANCE;
        AdsManager.instance.ShowRewardVideo();
    }

    public void OnWatchVideo(EReward reward)
    {
        if (reward != EReward.SECOND_CHANCE)
        {
            return;
        }

        popup.SetActive(false);
        this.postEvent(EventID.ON_REWARD, reward);
        BoardManager.instance.MoreChanceCall();
    }

    public void CloseClick()
    {
        popup.SetActive(false);
        BoardManager.instance.StartCoroutine(nameof(BoardManager.GameOverIE));
    }
}
