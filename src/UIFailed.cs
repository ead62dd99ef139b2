using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game-over screen. SetUI opens it with the score; its buttons call GameManager.RestartGame
/// and GoToStartScene.
/// </summary>
public class UIFailed : MonoBehaviour
{
  public Text ScoreText;

  public void SetUI(float score)
  {
    gameObject.SetActive(true);
    ScoreText.text = $"{score}";
    AudioHelper.PlayUISound(AudioHelper.SoundEffects.GameFailed);
  }
}
