/*
 * Typed wrappers over PlayerPrefs, keyed by each PlayerPrefTags member's ToDescription() text.
 * Every Set overload writes the value and saves at once, and every getter returns its default
 * argument when the key is absent. Scores, settings and fetched config pass between classes
 * through these keys.
 */
using Assets.RenlaroStudios.Scripts.Helpers;
using System.ComponentModel;
using UnityEngine;

public class GameHelper : MonoBehaviour
{
  /// <summary>
  /// The stored keys come from the Description strings, not from the member names. Renaming a
  /// member keeps saved data, but editing a Description leaves the old value under the former key.
  /// </summary>
  public enum PlayerPrefTags
  {
    [Description("GameHighScore")]
    GameHighScore,
    [Description("GameBestBox")]
    GameBestBox,
    [Description("LevelBestBox")]
    LevelBestBox,
    [Description("GlobalVolume")]
    GlobalVolume,
    [Description("interstitials_ad_time")]
    InterstitialAdTime,
    [Description("levels")]
    Levels,
    [Description("newBox_wait_time")]
    NewBoxWaitTime,
    [Description("bombBox_wait_time")]
    BombBoxWaitTime,
    [Description("bundle_name")]
    BundleName,
    [Description("game_play_counter")]
    GamePlayCounter,
    [Description("game_screen_name")]
    ScreenName,
    [Description("box_merge_1")]
    BoxMerge1,
    [Description("box_merge_2")]
    BoxMerge2,
    [Description("box_merge_3")]
    BoxMerge3,
    [Description("box_merge_4")]
    BoxMerge4
  }
  public static void Set(PlayerPrefTags tag, int value)
  {
    PlayerPrefs.SetInt(tag.ToDescription(), value);
    // PlayerPrefs.Save writes to disk right away rather than waiting for the application to quit.
    PlayerPrefs.Save();
  }

  public static int GetInt(PlayerPrefTags tag, int defVal = 0)
  {
    return PlayerPrefs.GetInt(tag.ToDescription(), defVal);
  }

  public static void Set(PlayerPrefTags tag, string value)
  {
    PlayerPrefs.SetString(tag.ToDescription(), value);
    PlayerPrefs.Save();
  }

  public static string GetString(PlayerPrefTags tag, string defVal = "")
  {
    return PlayerPrefs.GetString(tag.ToDescription(), defVal);
  }

  public static void Set(PlayerPrefTags tag, float value)
  {
    PlayerPrefs.SetFloat(tag.ToDescription(), value);
    PlayerPrefs.Save();
  }

  public static float GetFloat(PlayerPrefTags tag, float defVal = 0)
  {
    return PlayerPrefs.GetFloat(tag.ToDescription(), defVal);
  }
}
