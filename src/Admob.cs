/*
 * Wraps the Google Mobile Ads SDK behind IAd, holding one banner, one interstitial and two
 * rewarded ads, each rebuilt as a fresh object by its request method. A request method creates the
 * ad, attaches logging handlers plus a reload handler, and loads it with the request built by
 * CreateAdRequest. The banner and interstitial hooks can request again from their own events while
 * online. The rewarded ads instead set their field to null on a failure or after a reward, which
 * turns the readiness properties false so AdManager's timer requests them again. Granted rewards
 * are passed on to GameManager's BoxFactory.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class Admob : MonoBehaviour, IAd
{
    #region VariableNames

    /// <summary>
    /// Current banner, destroyed and replaced on each RequestBanner.
    /// </summary>
    BannerView bannerView;
    /// <summary>
    /// Current interstitial, destroyed and replaced on each RequestInterstitial.
    /// </summary>
    InterstitialAd interstitial;
    /// <summary>
    /// Rewarded ad for the bomb box. It is set to null after a load or show failure, or once its
    /// reward has been handed to the box factory.
    /// </summary>
    RewardedAd rewardedAdVideo1;
    /// <summary>
    /// Rewarded ad for the other box, cleared under the same conditions as the bomb-box ad.
    /// </summary>
    RewardedAd rewardedAdVideo2;
    #endregion

    #region Properties

    /// <summary>
    /// True only while the ad object exists and the SDK reports it loaded, so a field cleared by a
    /// handler below reads as not ready.
    /// </summary>
    public bool isReadyRwVideoBombBox => rewardedAdVideo1 != null && rewardedAdVideo1.IsLoaded ();
    public bool isReadyRwVideoAnotherBox => rewardedAdVideo2 != null && rewardedAdVideo2.IsLoaded ();

    #endregion

    #region Admob Default

    /// <summary>
    /// Runs as soon as AdManager adds this component, before any request, and starts the SDK with
    /// the Android app id on every platform.
    /// </summary>
    void Awake()
    {
        string appId = Android.APP_ID;

        MobileAds.SetiOSAppPauseOnBackground(true);
        MobileAds.Initialize(appId);
    }

    /// <summary>
    /// Every load in this class uses a request built here, with the same two test device strings
    /// added each time.
    /// </summary>
    AdRequest CreateAdRequest()
    {
        return new AdRequest.Builder().AddTestDevice("TEST_DEVICE_ID_1").AddTestDevice("TEST_DEVICE_ID_2")
            .Build();
    }
   
    #endregion
    #region Banner

    /// <summary>
    /// Removing each handler before adding it keeps it attached only once, even if this runs twice
    /// on the same view. Besides logging, every banner event also calls LoadBanner.
    /// </summary>
    private void SubsBanner()
    {
        bannerView.OnAdLoaded -= new System.EventHandler<System.EventArgs>(BannerHandleOnAdLoaded);
        bannerView.OnAdLoaded += new System.EventHandler<System.EventArgs>(BannerHandleOnAdLoaded);
        bannerView.OnAdLoaded -= new System.EventHandler<System.EventArgs>(LoadBanner);
        bannerView.OnAdLoaded += new System.EventHandler<System.EventArgs>(LoadBanner);

        bannerView.OnAdFailedToLoad -= new System.EventHandler<AdFailedToLoadEventArgs>(BannerHandleOnAdFailedToLoad);
        bannerView.OnAdFailedToLoad += new System.EventHandler<AdFailedToLoadEventArgs>(BannerHandleOnAdFailedToLoad);
        bannerView.OnAdFailedToLoad -= new System.EventHandler<AdFailedToLoadEventArgs>(LoadBanner);
        bannerView.OnAdFailedToLoad += new System.EventHandler<AdFailedToLoadEventArgs>(LoadBanner);

        bannerView.OnAdOpening -= new System.EventHandler<System.EventArgs>(BannerHandleOnAdOpened);
        bannerView.OnAdOpening += new System.EventHandler<System.EventArgs>(BannerHandleOnAdOpened);
        bannerView.OnAdOpening -= new System.EventHandler<System.EventArgs>(LoadBanner);
        bannerView.OnAdOpening += new System.EventHandler<System.EventArgs>(LoadBanner);

        bannerView.OnAdClosed -= new System.EventHandler<System.EventArgs>(BannerHandleOnAdClosed);
        bannerView.OnAdClosed += new System.EventHandler<System.EventArgs>(BannerHandleOnAdClosed);
        bannerView.OnAdClosed -= new System.EventHandler<System.EventArgs>(LoadBanner);
        bannerView.OnAdClosed += new System.EventHandler<System.EventArgs>(LoadBanner);

        bannerView.OnAdLeavingApplication -= new System.EventHandler<System.EventArgs>(BannerHandleOnAdLeavingApplication);
        bannerView.OnAdLeavingApplication += new System.EventHandler<System.EventArgs>(BannerHandleOnAdLeavingApplication);
        bannerView.OnAdLeavingApplication -= new System.EventHandler<System.EventArgs>(LoadBanner);
        bannerView.OnAdLeavingApplication += new System.EventHandler<System.EventArgs>(LoadBanner);

    }
    #region BannerEvent
    public void BannerHandleOnAdLoaded(object sender, System.EventArgs args)
    {
        print("HandleAdLoaded event received");
    }

    public void BannerHandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    public void BannerHandleOnAdOpened(object sender, System.EventArgs args)
    {
        print("HandleAdOpened event received");
    }

    public void BannerHandleOnAdClosed(object sender, System.EventArgs args)
    {
        print("HandleAdClosed event received");
    }

    public void BannerHandleOnAdLeavingApplication(object sender, System.EventArgs args)
    {
        print("HandleAdLeavingApplication event received");
    }
    #endregion
    /// <summary>
    /// Shared reload hook for all banner events. It requests a banner only when the device is
    /// online and bannerView is null, so while a view is held the events just log.
    /// </summary>
    public void LoadBanner(object sender, System.EventArgs args)
    {
        if (AdManager.isOnline)
            if (this.bannerView is null) RequestBanner();
    }
    /// <summary>
    /// The previous view is destroyed before its field is replaced. The new smart banner at the top
    /// of the screen then subscribes and starts loading at once.
    /// </summary>
    void RequestBanner()
    {
        string adUnitId = Android.BANNER_ID;
        if(bannerView!=null)
        {
            bannerView.Destroy();
        }
        bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Top);
        SubsBanner();
        bannerView.LoadAd(CreateAdRequest());
    }
    #endregion

    #region Interstitial

    /// <summary>
    /// Follows the same pattern as SubsBanner. Each event logs first and then calls
    /// LoadInterstitial, because handlers run in the order they were added.
    /// </summary>
    private void SubsInterstitial()
    {
        interstitial.OnAdLoaded -= new System.EventHandler<System.EventArgs>(InterstitialHandleOnAdLoaded);
        interstitial.OnAdLoaded += new System.EventHandler<System.EventArgs>(InterstitialHandleOnAdLoaded);
        interstitial.OnAdLoaded -= new System.EventHandler<System.EventArgs>(LoadInterstitial);
        interstitial.OnAdLoaded += new System.EventHandler<System.EventArgs>(LoadInterstitial);

        interstitial.OnAdFailedToLoad -= new System.EventHandler<AdFailedToLoadEventArgs>(InterstitialHandleOnAdFailedToLoad);
        interstitial.OnAdFailedToLoad += new System.EventHandler<AdFailedToLoadEventArgs>(InterstitialHandleOnAdFailedToLoad);
        interstitial.OnAdFailedToLoad -= new System.EventHandler<AdFailedToLoadEventArgs>(LoadInterstitial);
        // LoadInterstitial takes plain EventArgs. C# lets it bind here because the failure
        // argument type derives from EventArgs.
        interstitial.OnAdFailedToLoad += new System.EventHandler<AdFailedToLoadEventArgs>(LoadInterstitial);

        interstitial.OnAdOpening -= new System.EventHandler<System.EventArgs>(InterstitialHandleOnAdOpened);
        interstitial.OnAdOpening += new System.EventHandler<System.EventArgs>(InterstitialHandleOnAdOpened);
        interstitial.OnAdOpening -= new System.EventHandler<System.EventArgs>(LoadInterstitial);
        interstitial.OnAdOpening += new System.EventHandler<System.EventArgs>(LoadInterstitial);

        interstitial.OnAdClosed -= new System.EventHandler<System.EventArgs>(InterstitialHandleOnAdClosed);
        interstitial.OnAdClosed += new System.EventHandler<System.EventArgs>(InterstitialHandleOnAdClosed);
        interstitial.OnAdClosed -= new System.EventHandler<System.EventArgs>(LoadInterstitial);
        interstitial.OnAdClosed += new System.EventHandler<System.EventArgs>(LoadInterstitial);

        interstitial.OnAdLeavingApplication -= new System.EventHandler<System.EventArgs>(InterstitialHandleOnAdLeavingApplication);
        interstitial.OnAdLeavingApplication += new System.EventHandler<System.EventArgs>(InterstitialHandleOnAdLeavingApplication);
        interstitial.OnAdLeavingApplication -= new System.EventHandler<System.EventArgs>(LoadInterstitial);
        interstitial.OnAdLeavingApplication += new System.EventHandler<System.EventArgs>(LoadInterstitial);

    }

    #region InterstitialEvent
    public void InterstitialHandleOnAdLoaded(object sender, System.EventArgs args)
    {
        print("HandleAdLoaded event received");
    }

    public void InterstitialHandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleFailedToReceiveAd event received with message: "+ args.Message);
    }

    public void InterstitialHandleOnAdOpened(object sender, System.EventArgs args)
    {
        print("HandleAdOpened event received");
    }

    public void InterstitialHandleOnAdClosed(object sender, System.EventArgs args)
    {
        print("HandleAdClosed event received");
    }

    public void InterstitialHandleOnAdLeavingApplication(object sender, System.EventArgs args)
    {
        print("HandleAdLeavingApplication event received");
    }
    #endregion

    /// <summary>
    /// Shared reload hook for all interstitial events. When online and the current ad does not
    /// report loaded, a new interstitial is requested. After OnAdLoaded the ad reports loaded, so
    /// nothing happens. After a failed load it does not, so a fresh one replaces it.
    /// </summary>
    public void LoadInterstitial(object sender, System.EventArgs args)
    {
        if (AdManager.isOnline)
            if (!interstitial.IsLoaded()) RequestInterstitial();
    }

    /// <summary>
    /// Destroying the old interstitial first releases it before the field points at the new one.
    /// ShowInterstitial needs this to have run at least once.
    /// </summary>
    void RequestInterstitial()
    {
        string adUnitId = Android.INTERSTITIAL_ID;

        if (interstitial != null)
        {
            interstitial.Destroy();
        }
        interstitial = new InterstitialAd(adUnitId);
        SubsInterstitial();

        interstitial.LoadAd(CreateAdRequest());
    }
    #endregion

    #region RewardedVideo
    #region BombBox

    /// <summary>
    /// Builds a new bomb-box rewarded ad and starts loading it, replacing any previous object in
    /// the field. Both rewarded slots load from the same ad unit id.
    /// </summary>
    void RequestRewardAdVideo1()
    {
        string adUnitId = Android.RWVIDEO_ID;

        rewardedAdVideo1 = new RewardedAd(adUnitId);

        //subs
        rewardedAdVideo1.OnAdLoaded -= new System.EventHandler<System.EventArgs>(HandleRewardedAdLoaded1);
        rewardedAdVideo1.OnAdLoaded += new System.EventHandler<System.EventArgs>(HandleRewardedAdLoaded1);
        rewardedAdVideo1.OnAdFailedToLoad -= new System.EventHandler<AdErrorEventArgs>(HandleRewardedAdFailedToLoad1);
        rewardedAdVideo1.OnAdFailedToLoad += new System.EventHandler<AdErrorEventArgs>(HandleRewardedAdFailedToLoad1);
        rewardedAdVideo1.OnAdFailedToLoad -= new System.EventHandler<AdErrorEventArgs>(LoadAd1);
        rewardedAdVideo1.OnAdFailedToLoad += new System.EventHandler<AdErrorEventArgs>(LoadAd1);

        rewardedAdVideo1.OnAdOpening -= new System.EventHandler<System.EventArgs>(HandleRewardedAdOpening1);
        rewardedAdVideo1.OnAdOpening += new System.EventHandler<System.EventArgs>(HandleRewardedAdOpening1);
        rewardedAdVideo1.OnAdFailedToShow -= new System.EventHandler<AdErrorEventArgs>(HandleRewardedAdFailedToShow1);
        rewardedAdVideo1.OnAdFailedToShow += new System.EventHandler<AdErrorEventArgs>(HandleRewardedAdFailedToShow1);
        rewardedAdVideo1.OnAdFailedToShow -= new System.EventHandler<AdErrorEventArgs>(LoadAd1);
        rewardedAdVideo1.OnAdFailedToShow += new System.EventHandler<AdErrorEventArgs>(LoadAd1);
        // HandleUserEarnedReward1 is added before LoadAd1, so it runs first when a reward is
        // granted.
        rewardedAdVideo1.OnUserEarnedReward -= new System.EventHandler<Reward>(HandleUserEarnedReward1);
        rewardedAdVideo1.OnUserEarnedReward += new System.EventHandler<Reward>(HandleUserEarnedReward1);
        rewardedAdVideo1.OnUserEarnedReward -= new System.EventHandler<Reward>(LoadAd1);
        rewardedAdVideo1.OnUserEarnedReward += new System.EventHandler<Reward>(LoadAd1);

        rewardedAdVideo1.OnAdClosed -= new System.EventHandler<System.EventArgs>(HandleRewardedAdClosed1);
        rewardedAdVideo1.OnAdClosed += new System.EventHandler<System.EventArgs>(HandleRewardedAdClosed1);
        rewardedAdVideo1.OnAdClosed -= new System.EventHandler<System.EventArgs>(LoadAd1);
        rewardedAdVideo1.OnAdClosed += new System.EventHandler<System.EventArgs>(LoadAd1);

        AdRequest request = CreateAdRequest();
        rewardedAdVideo1.LoadAd (request);
    }

    #region BombBoxEvent
    public void HandleRewardedAdLoaded1(object sender, System.EventArgs args)
    {
        print("HandleRewardedAdLoaded1 event received");
    }

    /// <summary>
    /// Clearing the field makes isReadyRwVideoBombBox false, so AdManager's 30-second check
    /// requests this ad again.
    /// </summary>
    public void HandleRewardedAdFailedToLoad1(object sender, AdErrorEventArgs args)
    {
        rewardedAdVideo1 = null;
        print("HandleRewardedAdFailedToLoad1 event received with message: "+ args.Message);
    }

    public void HandleRewardedAdOpening1(object sender, System.EventArgs args)
    {
        print("HandleRewardedAdOpening1 event received");
    }

    /// <summary>
    /// After this, ShowRwVideoForBombBox ignores calls until a new ad has been requested and
    /// loaded.
    /// </summary>
    public void HandleRewardedAdFailedToShow1(object sender, AdErrorEventArgs args)
    {
        rewardedAdVideo1 = null;
        print("HandleRewardedAdFailedToShow1 event received with message: " + args.Message);
    }

    public void HandleRewardedAdClosed1(object sender, System.EventArgs args)
    {
        print("HandleRewardedAdClosed1 event received");
    }

    /// <summary>
    /// Hands the reward on through AfterWantToBombBox, which also clears the field.
    /// </summary>
    public void HandleUserEarnedReward1(object sender, Reward args)
    {
        print("HandleRewardedAdRewarded1 event received");
        AfterWantToBombBox();
    }

    public void LoadAd1(object sender, System.EventArgs args)
    {
    }
    #endregion
    #endregion
    #region NewBox

    /// <summary>
    /// Mirrors RequestRewardAdVideo1 for the other-box slot. Its own handlers keep the two rewards
    /// apart even though both slots use one unit id.
    /// </summary>
    void RequestRewardAdVideo2()
    {
        string adUnitId = Android.RWVIDEO_ID;

        rewardedAdVideo2 = new RewardedAd(adUnitId);

        //subs
        rewardedAdVideo2.OnAdLoaded -= new System.EventHandler<System.EventArgs>(HandleRewardedAdLoaded2);
        rewardedAdVideo2.OnAdLoaded += new System.EventHandler<System.EventArgs>(HandleRewardedAdLoaded2);
        rewardedAdVideo2.OnAdFailedToLoad -= new System.EventHandler<AdErrorEventArgs>(HandleRewardedAdFailedToLoad2);
        rewardedAdVideo2.OnAdFailedToLoad += new System.EventHandler<AdErrorEventArgs>(HandleRewardedAdFailedToLoad2);
        rewardedAdVideo2.OnAdFailedToLoad -= new System.EventHandler<AdErrorEventArgs>(LoadAd2);
        rewardedAdVideo2.OnAdFailedToLoad += new System.EventHandler<AdErrorEventArgs>(LoadAd2);

        rewardedAdVideo2.OnAdOpening -= new System.EventHandler<System.EventArgs>(HandleRewardedAdOpening2);
        rewardedAdVideo2.OnAdOpening += new System.EventHandler<System.EventArgs>(HandleRewardedAdOpening2);
        rewardedAdVideo2.OnAdFailedToShow -= new System.EventHandler<AdErrorEventArgs>(HandleRewardedAdFailedToShow2);
        rewardedAdVideo2.OnAdFailedToShow += new System.EventHandler<AdErrorEventArgs>(HandleRewardedAdFailedToShow2);
        rewardedAdVideo2.OnAdFailedToShow -= new System.EventHandler<AdErrorEventArgs>(LoadAd2);
        rewardedAdVideo2.OnAdFailedToShow += new System.EventHandler<AdErrorEventArgs>(LoadAd2);
        rewardedAdVideo2.OnUserEarnedReward -= new System.EventHandler<Reward>(HandleUserEarnedReward2);
        rewardedAdVideo2.OnUserEarnedReward += new System.EventHandler<Reward>(HandleUserEarnedReward2);
        rewardedAdVideo2.OnUserEarnedReward -= new System.EventHandler<Reward>(LoadAd2);
        rewardedAdVideo2.OnUserEarnedReward += new System.EventHandler<Reward>(LoadAd2);
        rewardedAdVideo2.OnAdClosed -= new System.EventHandler<System.EventArgs>(HandleRewardedAdClosed2);
        rewardedAdVideo2.OnAdClosed += new System.EventHandler<System.EventArgs>(HandleRewardedAdClosed2);
        rewardedAdVideo2.OnAdClosed -= new System.EventHandler<System.EventArgs>(LoadAd2);
        rewardedAdVideo2.OnAdClosed += new System.EventHandler<System.EventArgs>(LoadAd2);
        AdRequest request = CreateAdRequest();
        rewardedAdVideo2.LoadAd(request);
    }
    #region NewBoxEvent
    public void HandleRewardedAdLoaded2(object sender, System.EventArgs args)
    {
        print("HandleRewardedAdLoaded2 event received");
    }

    /// <summary>
    /// Clearing the field makes isReadyRwVideoAnotherBox false, so the next timed check in
    /// AdManager requests this ad again.
    /// </summary>
    public void HandleRewardedAdFailedToLoad2(object sender, AdErrorEventArgs args)
    {
        rewardedAdVideo2 = null;
        print("HandleRewardedAdFailedToLoad2 event received with message: " + args.Message);
    }

    public void HandleRewardedAdOpening2(object sender, System.EventArgs args)
    {
        print("HandleRewardedAdOpening2 event received");
    }

    /// <summary>
    /// After this, ShowRwVideoForNewBox ignores calls until a new ad has been requested and loaded.
    /// </summary>
    public void HandleRewardedAdFailedToShow2(object sender, AdErrorEventArgs args)
    {
        rewardedAdVideo2 = null;
        print("HandleRewardedAdFailedToShow2 event received with message: " + args.Message);
    }

    public void HandleRewardedAdClosed2(object sender, System.EventArgs args)
    {
        print("HandleRewardedAdClosed2 event received");
    }

    /// <summary>
    /// Hands the reward on through AfterWantToAnotherBox, which also clears the field.
    /// </summary>
    public void HandleUserEarnedReward2(object sender, Reward args)
    {
        print("HandleRewardedAdRewarded2 event received");
        AfterWantToAnotherBox();
    }

    public void LoadAd2(object sender, System.EventArgs args)
    {
    }
    #endregion
    #endregion
    #endregion

    #region Request and Show

    /// <summary>
    /// The explicit interface members forward to the private request methods that share their
    /// names.
    /// </summary>
    void IAd.RequestBanner()
    {
        RequestBanner();
    }
    /// <summary>
    /// Expects RequestBanner to have created bannerView already. AdManager keeps this order in
    /// Start.
    /// </summary>
    public void ShowBanner()
    {
        bannerView.Show();
    }
    void IAd.RequestInterstitial()
    {
        RequestInterstitial();
    }
    /// <summary>
    /// Expects RequestInterstitial to have created interstitial already.
    /// </summary>
    public void ShowInterstitial()
    {
        interstitial.Show();
    }

    public void RequestVideo()
    {
    }
    public void ShowVideo()
    {
    }

    /// <summary>
    /// Each call builds a new ad object, so calling this while an ad is still loading replaces it.
    /// </summary>
    public void RequestRwVideoForBombBox()
    {
        RequestRewardAdVideo1();
    }
    public void RequestRwVideoForNewBox()
    {
        RequestRewardAdVideo2();
    }
    /// <summary>
    /// Shows only a loaded ad. Otherwise the call is ignored and no reward event follows.
    /// </summary>
    public void ShowRwVideoForBombBox()
    {
        if (rewardedAdVideo1 != null && rewardedAdVideo1.IsLoaded())
        {
            rewardedAdVideo1.Show();
        }
    }
    /// <summary>
    /// Follows the same guard as the bomb-box show: an ad that is missing or not yet loaded is
    /// skipped.
    /// </summary>
    public void ShowRwVideoForNewBox()
    {
        if (rewardedAdVideo2 != null && rewardedAdVideo2.IsLoaded())
        {
            rewardedAdVideo2.Show();
        }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Passes the granted reward to the game's box factory. The field is cleared only when
    /// GameManager and its factory exist.
    /// </summary>
    void AfterWantToBombBox()
    {
        if (GameManager.Instance != null && GameManager.Instance.BoxFactory != null)
        {
            GameManager.Instance.BoxFactory.AfterWantToBombBox();
            rewardedAdVideo1 = null;
        }
    }
    /// <summary>
    /// Does the same for the other box, clearing rewardedAdVideo2 only when the factory exists.
    /// </summary>
    void AfterWantToAnotherBox()
    {
        if (GameManager.Instance != null && GameManager.Instance.BoxFactory != null)
        {
            GameManager.Instance.BoxFactory.AfterWantToAnotherBox();
            rewardedAdVideo2 = null;
        }
    }

    #endregion

    #region ids
    /// <summary>
    /// Holds the ids read by Awake and by the request methods above.
    /// </summary>
    public struct Android
    {
        public const string APP_ID = "YOUR_ADMOB_APP_ID";
        public const string BANNER_ID = "YOUR_BANNER_AD_UNIT_ID";
        public const string INTERSTITIAL_ID = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        public const string VIDEO_ID = "";
        public const string RWVIDEO_ID = "YOUR_REWARDED_AD_UNIT_ID";
    }

    public struct IOS
    {
        public const string APP_ID = "";
        public const string BANNER_ID = "";
        public const string INTERSTITIAL_ID = "";
        public const string VIDEO_ID = "";
        public const string RWVIDEO_ID = "";
    }

    public struct xAndroid
    {
        public const string APP_ID = "YOUR_ADMOB_APP_ID";
        public const string BANNER_ID = "ca-app-pub-3940256099942544/6300978111";
        public const string INTERSTITIAL_ID = "ca-app-pub-3940256099942544/1033173712";
        public const string VIDEO_ID = "ca-app-pub-3940256099942544/8691691433";
        public const string RWVIDEO_ID = "ca-app-pub-3940256099942544/5224354917";
    }
    #endregion
}
