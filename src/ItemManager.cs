using UnityEngine;

/// <summary>
/// Item counts, kept in PlayerPrefs.
/// </summary>
public static class ItemManager
{
    static string Key(EItem item)
    {
        return item == EItem.RESET ? Constant.countOfUseReset : item.ToString();
    }

    public static int GetItem(EItem item)
    {
        return PlayerPrefs.GetInt(Key(item), 0);
    }

    /// <summary>
    /// A negative count uses items.
    /// </summary>
    public static void AddItem(EItem item, int count)
    {
        PlayerPrefs.SetInt(Key(item), GetItem(item) + count);
        PlayerPrefs.Save();
    }
}
