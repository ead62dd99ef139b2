/*
 * Button handlers for the start scene that load the game scene, open the store rating page or call
 * LeaderboardManager. Most of them play the click sound first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartNavigationManager : MonoBehaviour
{
  private const string SCENE_GAME = "Game";

  private const string URL_RATE_PRE = "https://play.google.com/store/apps/details?id=";

  private string BUNDLE_NAME
  {
    get
    {
      return GameHelper.GetString(GameHelper.PlayerPrefTags.BundleName,"com.example.puzzlegame");
    }
  }

  public void GoToGameScene()
  {
    AudioHelper.PlayUISound(AudioHelper.SoundEffects.Button);

    SceneManager.LoadScene(SCENE_GAME);
  }

  public void GoToRateLink()
  {
    AudioHelper.PlayUISound(AudioHelper.SoundEffects.Button);

    // The bundle name stored in PlayerPrefs, or the built-in fallback, is URL-escaped and appended
    // to the store page prefix.
    Application.OpenURL(URL_RATE_PRE + System.Uri.EscapeDataString(BUNDLE_NAME));
  }

  public void GoToHighScore()
  {
    // Only plays the click sound, with no navigation.
    AudioHelper.PlayUISound(AudioHelper.SoundEffects.Button);
  }

  public void LeaderboardLogin()
  {
    LeaderboardManager.Instance.LogIn();
  }

  public void LeaderboardShow()
  {
    LeaderboardManager.Instance.OnShowLeaderBoard();
  }
}
