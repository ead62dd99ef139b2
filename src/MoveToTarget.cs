/*
 * Animates a merge. After InitMoveTo, every frame moves the other box toward the target's
 * position, and on arrival it destroys both boxes and this object.
 */
using DG.Tweening;
using UnityEngine;

public class MoveToTarget : MonoBehaviour
{
  private float lerpValue = 6000; //Speed
  private float tempLerpValue;

  public bool isReadyForMoving = false;

  public GameObject tempOtherBox;
  public GameObject tempThisBox;
  public GameObject tempMoveOtherBox;
  public GameObject tempMoveThisBox;

  public void InitMoveTo(GameObject target, GameObject other, GameObject moveTarget, GameObject moveOther)
  {
    tempOtherBox = other;
    tempThisBox = target;
    tempMoveOtherBox = moveOther;
    tempMoveThisBox = moveTarget;

    tempLerpValue = lerpValue;

    isReadyForMoving = true;
  }

  void Update()
  {
    if (isReadyForMoving)
    {
      // The speed is in units per second, scaled by the frame time. At 60 fps the starting speed
      // of 6000 moves up to 100 units per frame.
      var updatePosition = Vector3.MoveTowards(tempOtherBox.GetComponent<RectTransform>().position, tempMoveThisBox.GetComponent<RectTransform>().position, tempLerpValue * Time.deltaTime);
      var distance = Vector3.Distance(tempMoveThisBox.GetComponent<RectTransform>().position, updatePosition);

      if (distance <= 10f && tempLerpValue > 0)
      {
        // Within 10 units the speed drops by a fifth of its starting value each frame (6000, 4800,
        // … 0), which slows the final approach.
        tempLerpValue -= lerpValue / 5;
      }

      if (distance > 0)
      {
        tempOtherBox.GetComponent<RectTransform>().position = updatePosition;

        isReadyForMoving = true;
        return;
      }

      // This point is reached only when the updated position lies exactly on the target.
      tempLerpValue = lerpValue;

      Destroy(tempOtherBox);
      Destroy(tempThisBox);
      Destroy(this.gameObject);

      isReadyForMoving = false;
    }
  }
}
