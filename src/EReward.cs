/// <summary>
/// Which reward a finished rewarded video grants (AdsManager.myEvt).
/// </summary>
public enum EReward
{
    RESET_ITEM,
    SECOND_CHANCE,
}
