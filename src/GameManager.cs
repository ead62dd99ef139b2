/*
 * Runs one game scene as a scene singleton. On Awake it sets the target level, builds the board
 * and box factory, resets the UI and best-box displays, and then asks the factory for the first
 * box. Points arrive through AddPoints, which updates both score counters, the high score and the
 * slider, and opens the level-completed panel once the level threshold is passed; NextLevel then
 * follows the level's N link. The game ends when CheckGameEnd finds the board full. Level data is
 * read from JSON that RemoteLoadManager stores in PlayerPrefs, with a generated fallback.
 */
using static Assets.BoxHelper;
using Assets.RenlaroStudios.Scripts.Helpers;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
  private const string SCENE_START = "Start";
  private const string SCENE_GAME = "Game";

  public static GameManager Instance;

  [Header("General")]
  public Board Board;
  public BoxFactory BoxFactory;
  public GameObject TempBoxPrefab;

  [HideInInspector]
  public Box CurrentBox;
  [HideInInspector]
  public Box LastBox;
  [HideInInspector]
  public GameObject TempBox;
  private float LevelScore = 0;
  /// <summary>
  /// LevelScore counts toward the current threshold and is reset by NextLevel. TotalLevelScore
  /// grows for the whole run and is the value the score text and the leaderboard show.
  /// </summary>
  private float TotalLevelScore = 0;

  public Level TargetLevel = new Level();
  private readonly int LevelNumber = 1;
  public GetBestBox[] BestBoxes;

  [Header("UI Elements")]
  public GameObject TempBoard;
  public Slider LevelSlider;
  public Text LevelSliderText;
  public Text GameScoreText;

  [Header("UI Screens")]
  public GameObject UILevelCompleted;
  public GameObject UIFailed;
  public GameObject UIRateScreen;
  public GameObject UIPauseScreen;

  /// <summary>
  /// The getter rebuilds the list on every read by parsing the stored JSON as a Game. An absent or
  /// empty key, a null Levels list or a parse exception all fall back to 100 generated levels.
  /// </summary>
  public List<Level> Levels
  {
    get
    {
      try
      {
        if (PlayerPrefs.HasKey(GameHelper.PlayerPrefTags.Levels.ToDescription()) && !string.IsNullOrEmpty(GameHelper.GetString(GameHelper.PlayerPrefTags.Levels)))
        {
          var levels = JsonUtility.FromJson<Game>(GameHelper.GetString(GameHelper.PlayerPrefTags.Levels)).Levels;          
          
          if (levels != null)
          {
              return levels;
          }
        }

        var defaultLevels = new List<Level>();
        
        for (var i = 1; i <= 100; i++)
        {
          // Generated levels get S = 500 + 10 × L, and N points to the next level, with level 100
          // looping back to 1. For example, level 3 gets S = 530 and N = 4.
          defaultLevels.Add(new Level { L = i, S = 500 + (i * 10), N = i < 100 ? i + 1 : 1 });
        }

        return defaultLevels;
      }
      catch (System.Exception)
      {
        var defaultLevels = new List<Level>();
        
        for (var i = 1; i <= 100; i++)
        {
          defaultLevels.Add(new Level { L = i, S = 500 + (i * 10), N = i < 100 ? i + 1 : 1 });
        }

        return defaultLevels;
      }
    }
  }

  public Level GetCurrentLevel(int level)
  {
    // Returns null when no level has that L, and TargetLevel then becomes null.
    return Levels.FirstOrDefault(t => t.L == level);
  }

  public static int RowCount = 4;
  public static int ColumnCount = 4;
  public AdManager InstanceAdManager {
        get {
            if (AdManager.Instance != null) {
                return AdManager.Instance;
            }
            return null;
        }
    }

  public int NoMatchActionCounter
  {
    get;set;
  }

  private void Awake()
  {
    // The first instance becomes Instance, and any later duplicate destroys its own GameObject.
    if (Instance == null)
    {
      Instance = this;
    }
    else if (Instance != this)
    {
      Destroy(this.gameObject);
    }

    Init();
  }

  public void Init()
  {
    Create();
    Play();
  }

  private void Create()
  {
    // ResetUI stores SlashWhiteSpace as LevelBestBox before UpdateBestBoxes redraws the images, so
    // the level-best display starts from that reset value. CheckBestBoxes then raises the displays
    // to the highest box present.
    CreateLevel(LevelNumber);
    CreateBoard();
    CreateBoxFactory();
    ResetUI();
    UpdateBestBoxes();
    CheckBestBoxes();
  }

  private void ResetUI()
  {
    UILevelCompleted.SetActive(false);
    UIFailed.SetActive(false);
    UIPauseScreen.SetActive(false);
    UIRateScreen.SetActive(false);

    GameScoreText.text = "0";
    LevelSlider.value = 0;
    LevelSliderText.text = "0";

    GameHelper.Set(GameHelper.PlayerPrefTags.LevelBestBox, (int)BoxType.SlashWhiteSpace);
  }

  private void CreateBoard()
  {
    if (Board == null)
    {
      return;
    }

    Board.Create(RowCount, ColumnCount);
  }

  private void CreateBoxFactory()
  {
    if (BoxFactory == null)
    {
      return;
    }

    BoxFactory.Create();
  }

  public void CreateLevel(int levelNumber)
  {
    TargetLevel = GetCurrentLevel(levelNumber);
  }

  public void UpdateBestBoxes()
  {
    foreach(var box in this.BestBoxes)
    {
      box.UpdateBoxes();
    }
  }

  private void Play()
  {
    BoxFactory.CreateBox(BoxType.Empty);
  }


  public void AddPoints(float score)
  {
    LevelScore += score;
    TotalLevelScore += score;

    // The high score is compared against LevelScore, not TotalLevelScore, and it is stored as a
    // float.
    if (LevelScore > GameHelper.GetFloat(GameHelper.PlayerPrefTags.GameHighScore))
    {
      GameHelper.Set(GameHelper.PlayerPrefTags.GameHighScore, LevelScore);
    }

    ReloadScoreUI(LevelScore);
    CheckScore(LevelScore);
  }

  private void CheckScore(float levelScore)
  {
    // The comparison is strict, so a score equal to S does not complete the level. The check
    // repeats on every AddPoints call after the threshold is passed.
    if (levelScore > TargetLevel.S)
    {
      NextLevelEffects();
    }
  }

  public void CheckBestBoxes()
  {
    // If either the board or the factory has no Box children, the method returns and the displays
    // stay unchanged.
    if (Board.transform.GetComponentsInChildren<Box>().Length == 0 || BoxFactory.transform.GetComponentsInChildren<Box>().Length == 0)
    {
      return;
    }

    // Takes the highest BoxType integer across both sets, and Union drops any Box found twice.
    // Each GetBestBox setter keeps only values above its saved one, so the displays never go down.
    var bestBox = Board.transform.GetComponentsInChildren<Box>().Where(t => t != null).Union(BoxFactory.transform.GetComponentsInChildren<Box>().Where(t => t != null)).Max(t => (int)t.CurrentBoxType);

    foreach (var box in BestBoxes)
    {
      box.CurrentBoxType = (BoxType)bestBox;
    }
 
    if(FirebaseManager.Instance != null)
    {
      // Sends the stored GameBestBox value (default 1), not the maximum just computed.
      FirebaseManager.Instance.SendBestBoxInformations(GameHelper.GetInt(GameHelper.PlayerPrefTags.GameBestBox, 1));
    }
  }

  private void NextLevelEffects()
  {
    // The guard lets this run only while the panel is hidden, so repeated AddPoints calls do not
    // resend analytics.
    if (!UILevelCompleted.activeInHierarchy)
    {
      this.UILevelCompleted.GetComponent<UILevelCompleted>().SetUI(TargetLevel.L, this.LevelScore);

      if(FirebaseManager.Instance != null)
      {
        FirebaseManager.Instance.SendLevelInformations(TargetLevel.L, (int)LevelScore);
      }
    }
  }

  public void NextLevel()
  {
    // The new level starts at 1 rather than 0, which matches the clamp in ReloadScoreUI.
    // TotalLevelScore is left unchanged.
    this.LevelScore = 1;

    // Follows the current level's N link, so with generated levels level 100 leads to level 1. If
    // no level has that L, TargetLevel becomes null.
    TargetLevel = this.Levels.FirstOrDefault(t => t.L == TargetLevel.N);

    UILevelCompleted.GetComponent<UILevelCompleted>().CloseUI();
    ReloadScoreUI(this.LevelScore);

    // InstanceAdManager returns null when no AdManager instance exists.
    Instance.InstanceAdManager.ShowInterstitialAd();
  }

  private void ReloadScoreUI(float levelScore)
  {
    // Scores below 1 are raised to 1 before the percentage is computed.
    if (levelScore < 1)
    {
      levelScore = 1;
    }

    // The value is a percentage of the threshold, truncated to an int. With S = 510 and a score of
    // 255, the slider and its text show 50, and once the score passes S the value can exceed 100.
    var percent = (levelScore / TargetLevel.S) * 100;

    LevelSlider.value = (int)percent;
    LevelSliderText.text = $"{(int)percent}";
    GameScoreText.text = $"{TotalLevelScore}";
  }

  public bool CheckGameEnd()
  {
    if (IsGameFinished())
    {
      GameFailedEffects();
      return true;
    }

    return false;
  }

  private bool IsGameFinished()
  {
    if (Instance != null)
    {
      int currentBoxCountInScene = Board.GetComponentsInChildren<Box>().Length;

      // The game is finished when the board holds RowCount × ColumnCount boxes, which is 16 with
      // the default 4 × 4 grid.
      return RowCount * ColumnCount == currentBoxCountInScene;
    }

    return false;
  }

  #region UI Effects Methods
  public void GameFailedEffects()
  {
    // The guard lets the score report and panel setup run only while the failed panel is hidden.
    // LeaderboardManager itself skips the report when no user is signed in.
    if (!UIFailed.activeInHierarchy)
    {
      LeaderboardManager.Instance.OnAddScoreToLeaderBorad("YOUR_LEADERBOARD_ID", (long)TotalLevelScore);
      UIFailed.GetComponent<UIFailed>().SetUI(this.LevelScore);
    }
  }

  public void GamePausedEffect()
  {
    AudioHelper.PlayUISound(AudioHelper.SoundEffects.Button);

    UIPauseScreen.SetActive(true);
  }

  public void GoToStartScene()
  {
    AudioHelper.PlayUISound(AudioHelper.SoundEffects.Button);

    SceneManager.LoadScene(SCENE_START);
  }

  public void RestartGame()
  {
    AudioHelper.PlayUISound(AudioHelper.SoundEffects.Button);

    // Loading the Game scene again rebuilds this manager, so its scores and UI start over through
    // Awake.
    SceneManager.LoadScene(SCENE_GAME);
  }

  public void PlayUISoundEffectForButton()
  {
    AudioHelper.PlayUISound(AudioHelper.SoundEffects.Button);
  }
  #endregion

}
