/*
 * On every enable, reports this GameObject's name to Firebase Analytics as the current screen.
 */
using Firebase.Analytics;
using UnityEngine;

public class OpenScreen : MonoBehaviour
{
  private void OnEnable()
  {
    FirebaseAnalytics.SetCurrentScreen(this.gameObject.name, this.gameObject.GetType().Name);
  }
}
