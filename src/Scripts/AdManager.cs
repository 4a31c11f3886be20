using AdNetwork;
using UnityEngine;

// Banner place and interstitials, over the ad network.
public class AdManager : MonoBehaviour {

    // Race: top; other scenes: bottom.
    public void UpdPosForCurrScene() {
        Ads.SetBannerPosition(AppSession.Instance.CurrSceneType == SceneType.glevel ? BannerPosition.Top : BannerPosition.Bottom);
    }

    // A popup closed before its interstitial came: that one is not shown.
    public void CacheInterstitial() {
        CancelInvoke("showInterstitialNow");
        Ads.CacheInterstitial();
    }

    public void ShowInterstitial(float delay) {
        // Invoke and CancelInvoke find showInterstitialNow by name; renaming it silently stops
        // both.
        Invoke("showInterstitialNow", delay);
    }

    public bool IsInterstitialVisible() {
        return Ads.IsInterstitialVisible;
    }

    public bool IsOffline {
        // Only no reachability at all counts as offline.
        get { return Application.internetReachability == NetworkReachability.NotReachable; }
    }

    void showInterstitialNow() {
        Ads.ShowInterstitial();
    }
}
