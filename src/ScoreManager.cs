/*
 * Keeps a private running point total, and calling AddPoint with no argument adds zero.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
  float _totalPoint = 0f;

  public void AddPoint(float point = 0f)
  {
    _totalPoint += point;
  }
}
