/// <summary>
/// Events posted through EventDispatcher: a suggestion reset and a granted reward.
/// </summary>
public enum EventID
{
    RESET_SUGGEST,
    ON_REWARD,
}
