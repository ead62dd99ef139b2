/// <summary>
/// An ad source as AdManager uses it: one banner, one interstitial and two rewarded slots.
/// </summary>
public interface IAd {
    bool isReadyRwVideoBombBox { get; }
    bool isReadyRwVideoAnotherBox { get; }
    void RequestBanner ();
    void ShowBanner ();
    void RequestInterstitial ();
    void ShowInterstitial ();
    void ShowVideo ();
    void RequestRwVideoForBombBox ();
    void RequestRwVideoForNewBox ();
    void ShowRwVideoForBombBox ();
    void ShowRwVideoForNewBox ();
}
