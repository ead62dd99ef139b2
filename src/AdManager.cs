/*
 * Keeps one persistent ad controller that creates an Admob component as its child in Start,
 * requests every ad type and then shows the banner. Update runs two timers. The first is an
 * interstitial cooldown, read from saved preferences, that gates ShowInterstitialAd and restarts
 * whenever a video or rewarded video is shown. The second is a 30-second loop that requests again
 * whichever rewarded video is not ready. The controller exposes itself through the static
 * Instance.
 */
using UnityEngine;
using Hellmade.Sound;
public class AdManager : MonoBehaviour {
    public static AdManager Instance;
    private void Awake () {
        if (Instance == null) {
            Instance = this;
        } else if (Instance != this) {
            Destroy (gameObject);
        }
        DontDestroyOnLoad (gameObject);
    }

    const bool HasAds = true;

    /// <summary>
    /// Read by Admob, whose reload hooks request nothing while this reports no network.
    /// </summary>
    public static bool isOnline => Application.internetReachability != NetworkReachability.NotReachable;

    private IAd AdSource;

    float InterstitialAdWaitTime = 200f;
    float TempInterstitialAdWaitTime = 200f;
    bool CanShowInterstitial;
    public bool isReadyRwVideoBombBox => AdSource != null && AdSource.isReadyRwVideoBombBox;
    public bool isReadyRwVideoAnotherBox => AdSource != null && AdSource.isReadyRwVideoAnotherBox;

    void Start () {
        SetData ();
        // AddComponent runs Admob's Awake at once, so the SDK is initialised before RequestAll
        // below.
        var admob = new GameObject ("Admob").AddComponent<Admob> ();
        admob.transform.SetParent (transform);
        AdSource = admob;
        RequestAll ();
        // ShowBanner relies on the banner view that RequestAll has just created, so this order
        // must stay.
        ShowBannerAd ();
    }

    void SetData () {
        // The wait is in seconds, since Update subtracts Time.deltaTime from it, and is 200 when
        // no preference is stored.
        InterstitialAdWaitTime = GameHelper.GetFloat (GameHelper.PlayerPrefTags.InterstitialAdTime, 200f);
        TempInterstitialAdWaitTime = InterstitialAdWaitTime;
        CanShowInterstitial = false;
    }

    float tempBoxTime = boxTime;
    const float boxTime = 30f;
    void Update () {
        // With a 200-second wait the counter reaches zero after about 200 seconds of frames, and
        // then the flag is raised. While the flag stays raised, the counter is held at the full
        // wait so the next countdown starts fresh after a show clears it.
        if (!CanShowInterstitial) {
            if (TempInterstitialAdWaitTime > 0f) {
                TempInterstitialAdWaitTime -= Time.deltaTime;
            } else {
                CanShowInterstitial = true;
            }
        } else {
            TempInterstitialAdWaitTime = InterstitialAdWaitTime;
        }

        // Every 30 seconds, each rewarded video that does not report loaded is requested again.
        // This includes one cleared by Admob after a failure or a granted reward.
        if (tempBoxTime > 0f) {
            tempBoxTime -= Time.deltaTime;
        } else {
            tempBoxTime = boxTime;
            if (!isReadyRwVideoAnotherBox) AdSource.RequestRwVideoForNewBox ();
            if (!isReadyRwVideoBombBox) AdSource.RequestRwVideoForBombBox ();
        }
    }
    public void RequestAll () {
        AdSource.RequestRwVideoForBombBox ();
        AdSource.RequestRwVideoForNewBox ();
        AdSource.RequestInterstitial ();
        AdSource.RequestBanner ();
    }
    public void ShowBannerAd () {
        AdSource.ShowBanner ();
    }

    public void ShowInterstitialAd () {
        if (CanShowInterstitial) {
            AdSource.ShowInterstitial ();
            CanShowInterstitial = false;
        }
    }

    public void ShowVideoAd () {
        AdSource.ShowVideo ();
        CanShowInterstitial = false;
        TempInterstitialAdWaitTime = InterstitialAdWaitTime;
    }

    public void ShowRewardedVideoAdForNewBox () {
        AdSource.ShowRwVideoForNewBox ();
        CanShowInterstitial = false;
        TempInterstitialAdWaitTime = InterstitialAdWaitTime;

    }
    public void ShowRewardedVideoAdForBombBox () {
        AdSource.ShowRwVideoForBombBox ();
        CanShowInterstitial = false;
        TempInterstitialAdWaitTime = InterstitialAdWaitTime;
    }
    #region Enums

    public enum RwVideoTags {
        BombBox,
        NewBox
    }

    #endregion
}
