/*
 * A singleton kept across scenes that wraps Google Play Games. Start configures the platform and
 * makes it Social.Active, and LogIn authenticates and opens the leaderboard on success. Scores are
 * reported only for a signed-in user.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

public class LeaderboardManager : MonoBehaviour
{
  public static LeaderboardManager Instance;

  public bool IsLogin = false;

  private void Awake()
  {
    if (Instance == null)
    {
      Instance = this;
    }
    else if (Instance != this)
    {
      Destroy(this.gameObject);
    }

    // Runs so the object survives scene loads, and other scenes reach it through Instance.
    DontDestroyOnLoad(this.gameObject);
  }

  private void Start()
  {
    PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();

    PlayGamesPlatform.DebugLogEnabled = true;
    PlayGamesPlatform.InitializeInstance(config);
    PlayGamesPlatform.Activate();
  }

  public void LogIn()
  {
    Social.localUser.Authenticate((bool success) =>
    {
      IsLogin = success;

      if (success)
      {
        OnShowLeaderBoard();
      }
    });
  }

  public void OnShowLeaderBoard()
  {
    AudioHelper.PlayUISound(AudioHelper.SoundEffects.Button);

    ((PlayGamesPlatform)Social.Active).ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
  }

  public void OnAddScoreToLeaderBorad(string tag, long score)
  {
    if (Social.localUser.authenticated)
    {
      // The result callback is empty, so a failed report is neither retried nor shown.
      Social.ReportScore(score, tag, (bool success) => { });
    }
  }

  public void OnLogOut()
  {
    ((PlayGamesPlatform)Social.Active).SignOut();
  }
}
