/*
 * Holds shared string keys and one integer limit as compile-time constants that other code reads
 * by name.
 */
using UnityEngine;

/// <summary>
/// Every member is const, so it is read through the type name and no instance is ever needed.
/// </summary>
public class Constant
{
    public const string blockDemoKey = "blockDemoKey";
    public const string mapKey = "mapKey";
    public const string scoreKey = "scoreKey";
    public const string bestScoreKey = "bestScoreKey";
    public const string soundToggleKey = "soundToggleKey";
    public const string musicToggleKey = "musicToggleKey";

    public const string countDropInReset = "coundDropInReset";

    public const string countDropInSecondChance = "coundDropInSecondChance";

    public const string countOfUseReset = "countOfUseReset";

    public const int maxRandomOfEasyBlock = 13;

    public const string countResetKey = "countResetKey";
}
