// Stand-in for the ad service: a banner, an interstitial and a rewarded video are blank objects
// shown and hidden; loads and closes happen later in game time and raise the service's events.
using System;
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    public const int NATIVE_ADS_PAUSE_MENU_INDEX = 0;
    const float AD_SECONDS = 3;

    public Action<string> onActionBannerLoadedEvent;
    public Action<string> onActionInterstitialDismissedEvent;
    public Action<string> onActionRewardedVideoReceivedRewardEvent;

    public GameObject banner;
    public GameObject interstitial;
    public GameObject rewardedVideo;
    public bool IsInterstitialLoaded;

    public void LoadBanner(int index)
    {
        Debug.Log("Ads: banner " + index + " loading");
        Invoke("BannerLoaded", 0);
    }

    void BannerLoaded() => onActionBannerLoadedEvent?.Invoke(NATIVE_ADS_PAUSE_MENU_INDEX.ToString());

    public void ShowLoadedBanner(int index) => banner.SetActive(true);

    public void HideLoadedBanner(int index) => banner.SetActive(false);

    public void LoadInterstitial(bool show, bool foreground)
    {
        IsInterstitialLoaded = true;
        if (show) ShowInterstitial(null);
    }

    public void ShowInterstitial(string data)
    {
        IsInterstitialLoaded = false;
        interstitial.SetActive(true);
        Invoke("InterstitialClosed", AD_SECONDS);
    }

    void InterstitialClosed()
    {
        interstitial.SetActive(false);
        onActionInterstitialDismissedEvent?.Invoke(string.Empty);
    }

    public void ShowRewardedVideoButtonClicked()
    {
        rewardedVideo.SetActive(true);
        Invoke("RewardedVideoWatched", AD_SECONDS);
    }

    void RewardedVideoWatched()
    {
        rewardedVideo.SetActive(false);
        onActionRewardedVideoReceivedRewardEvent?.Invoke(string.Empty);
    }
}
