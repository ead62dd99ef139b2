/*
 * Puts a UI button on a cooldown after use, then ties its clickability each frame to whether the
 * matching rewarded ad is ready. ChangeStatus starts the cooldown coroutine, which disables the
 * button for a duration read through GameHelper using the selected tag. Once the cooldown ends,
 * Update follows AdManager's readiness flag for that tag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StatusCounter : MonoBehaviour
{
    public GameHelper.PlayerPrefTags CurrenPlayerPrefTags;
    float LeftTime
    {
        get
        {
            // Read on each access with 60 passed as the default, so each cooldown uses the value
            // stored at the moment it starts.
            return GameHelper.GetFloat(CurrenPlayerPrefTags, 60f);
        }
    }
    private void Update()
    {
        // While the cooldown runs, isCooledDown is false, so ad readiness cannot re-enable the
        // button early.
        if(AdManager.Instance!=null && isCooledDown)
        {
            // For any other tag, Update leaves the button's state unchanged.
            switch (CurrenPlayerPrefTags)
            {
                case GameHelper.PlayerPrefTags.NewBoxWaitTime:
                    GetComponent<Button>().interactable = AdManager.Instance.isReadyRwVideoAnotherBox;
                    break;
                case GameHelper.PlayerPrefTags.BombBoxWaitTime:
                    GetComponent<Button>().interactable = AdManager.Instance.isReadyRwVideoBombBox;
                    break;
            }
        }
    }
    bool isCooledDown = true;
    private void OnEnable()
    {
        // A cooldown stopped by deactivating the button starts again when it is shown.
        if (!isCooledDown)
        {
            StartCoroutine(Change());
        }
    }
    public void ChangeStatus()
    {
        // Presses during a running cooldown are ignored, so timers cannot stack.
        if (isCooledDown)
        {
            StartCoroutine(Change());
        }
    }
    IEnumerator Change()
    {
        isCooledDown = false;
        gameObject.GetComponent<Button>().interactable = false;
        // If the object is deactivated here, the coroutine stops with isCooledDown still false.
        yield return new WaitForSeconds(LeftTime);
        isCooledDown = true;
        gameObject.GetComponent<Button>().interactable = true;    
        
    }
}
