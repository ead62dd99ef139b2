/*
 * Toggles global sound between 0 and 100, saves the value to preferences and swaps this object's
 * sprite to match.
 */
using UnityEngine;
using UnityEngine.UI;
using Hellmade.Sound;
public class EnablaDisableSound : MonoBehaviour {
    public Sprite EnableSound;
    public Sprite DisableSound;
    private void OnEnable () {
        // Restores the saved volume each time the object is enabled, using 100 when nothing is
        // stored.
        EazySoundManager.GlobalVolume = GameHelper.GetFloat (GameHelper.PlayerPrefTags.GlobalVolume, 100f);
        SoundRule ();
    }
    public void ChangeSound () {

        // Any positive volume mutes to 0, and 0 restores 100, so a saved 50 becomes 0 and then
        // 100.
        if (EazySoundManager.GlobalVolume > 0f) {
            EazySoundManager.GlobalVolume = 0f;
        } else {
            EazySoundManager.GlobalVolume = 100f;
        }
        GameHelper.Set (GameHelper.PlayerPrefTags.GlobalVolume, EazySoundManager.GlobalVolume);
        SoundRule ();
    }
    void SoundRule () {
        if (EazySoundManager.GlobalVolume > 0f) {
            SetImage (true);
        } else {
            SetImage (false);
        }
    }
    void SetImage (bool val) {
        // Needs an Image on the same GameObject.
        GetComponent<Image> ().sprite = val ? EnableSound : DisableSound;
    }
}
