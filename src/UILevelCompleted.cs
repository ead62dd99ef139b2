using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level-completed screen. SetUI opens it with the finished level and its score; its Next
/// button calls GameManager.NextLevel, which closes it again.
/// </summary>
public class UILevelCompleted : MonoBehaviour
{
  public Text LevelText;
  public Text ScoreText;

  public void SetUI(int level, float score)
  {
    gameObject.SetActive(true);
    LevelText.text = $"{level}";
    ScoreText.text = $"{score}";
    AudioHelper.PlayUISound(AudioHelper.SoundEffects.GameCompleted);
  }

  public void CloseUI()
  {
    gameObject.SetActive(false);
  }
}
