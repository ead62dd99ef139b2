/*
 * Plays one-shot interface sounds. Each SoundEffects member carries a Resources path in its
 * Description, and PlayUISound loads the clip at that path and passes it to EazySoundManager at a
 * fixed volume of 0.4.
 */
using Assets.RenlaroStudios.Scripts.Helpers;
using Hellmade.Sound;
using System.ComponentModel;
using UnityEngine;

public class AudioHelper : MonoBehaviour
{
  public enum SoundEffects
  {
    [Description("Sounds/boxMoving2_SFX")]
    BoxPlaced,
    [Description("Sounds/Rising Combo Hit Fail")]
    BombBox,
    [Description("Sounds/Rising Combo Hit Bonus_v2")]
    NewBox,
    [Description("Sounds/Rising Combo Hit 01")]
    MergeOneSoundEffect,
    [Description("Sounds/Rising Combo Hit 02")]
    MergeTwoSoundEffect,
    [Description("Sounds/Rising Combo Hit 03")]
    MergeThreeSoundEffect,
    [Description("Sounds/Rising Combo Hit 04")]
    MergeFourSoundEffect,
    [Description("Sounds/button_SFX")]
    Button,
    [Description("Sounds/gameFinal_SFX")]
    GameFailed,
    [Description("Sounds/levelCompleted")]
    GameCompleted
  }

  public static void PlayUISound(SoundEffects effect)
  {
    try
    {
      // The clip is loaded from Resources on every call and is not cached. Any exception from
      // loading or playing is caught and dropped, so a sound problem never stops the caller.
      EazySoundManager.PlaySound((AudioClip)Resources.Load(effect.ToDescription()), 0.4f);
    }
    catch (System.Exception)
    {

    }
  }
}
