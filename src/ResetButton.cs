using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The reset button: each click uses one reset item to replace the pieces; the count is shown.
/// </summary>
public class ResetButton : MonoBehaviour
{
    public static ResetButton instance;
    public Text countTxt;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        ShowCount();
    }

    public void Click()
    {
        if (ItemManager.GetItem(EItem.RESET) <= 0)
        {
            return;
        }

        AddResetItem(-1);
        BoardManager.instance.ResetBtnClick();
    }

    /// <summary>
    /// The video button: a watched video grants one reset item.
    /// </summary>
    public void VideoClick()
    {
        AdsManager.instance.myEvt = EReward.RESET_ITEM;
        AdsManager.instance.ShowRewardVideo();
    }

    public void AddResetItem(int count)
    {
        ItemManager.AddItem(EItem.RESET, count);
        ShowCount();
    }

    public void OnReward(EReward reward)
    {
        if (reward != EReward.RESET_ITEM)
        {
            return;
        }

        AddResetItem(1);
        this.postEvent(EventID.ON_REWARD, reward);
    }

    void ShowCount()
    {
        countTxt.text = ItemManager.GetItem(EItem.RESET).ToString();
    }
}
