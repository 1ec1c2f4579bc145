/// <summary>
/// Item kinds counted by ItemManager; only RESET gets a dedicated storage key.
/// </summary>
public enum EItem
{
    NONE,
    RESET,
}
