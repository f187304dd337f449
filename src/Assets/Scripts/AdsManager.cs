using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsManager : MonoBehaviour
{
    public static AdsManager Instance { get; set; }

    [SerializeField] private string unityAdIOS;
    [SerializeField] private string unityAdAndroid;

    [SerializeField] private string admobInterstitialAdID_ANDROID;
    [SerializeField] private string admobInterstitialAdID_IOS;

    [SerializeField] private string admobBannerID_ANDROID;
    [SerializeField] private string admobBannerID_IOS;

    public string bannerID = string.Empty;
    public string fullBannerID = string.Empty;

    private void Awake()
    {
        Instance = this;

        InitUnityAd();
    }

    public void InitUnityAd()
    {
        if(!Advertisement.isInitialized)
        {
#if UNITY_IOS
            Advertisement.Initialize(unityAdIOS, false);
#else
            Advertisement.Initialize(unityAdAndroid, false);
#endif
        }
    }

    public void InitAdmobAd()
    {
    }

    public void HideBanner()
    {
    }

    public void ShowBanner()
    {
    }

    public void RequestBanner()
    {
    }

    private void BannerView_OnFailToLoad(object sender, EventArgs e)
    {
        Debug.Log("FAILED TO LOAD");
    }

    private void BannerView_OnAdOpening(object sender, EventArgs e)
    {
        Debug.Log("OPEN BANNER AD");
    }

    private void BannerView_OnAdLoaded(object sender, EventArgs e)
    {
        Debug.Log("LOADED");
        ShowBanner();
    }

    private void RequestInterstitialAd()
    {
    }

    public void ShowInterstitialAd()
    {
    }

    public void LoadInterstitialAd()
    {
    }

    private void HandleAdResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                {
                    DoneShowAds();
                }
                break;
            case ShowResult.Skipped:
                {
                    Debug.Log("FAIL");
                }
                break;
            case ShowResult.Failed:
                {
                    Debug.Log("FAIL");
                }
                break;
        }
    }

    private void DoneShowAds()
    {
        HintManager.Instance.OnRewarded();
    }

    IEnumerator WaitForAd()
    {
        float currentTimeScale = Time.timeScale;
        Time.timeScale = 0f;

        yield return null;

        while (Advertisement.isShowing)
        {
            yield return null;
        }

        Time.timeScale = currentTimeScale;
    }

    public void ShowRewardedAd()
    {
        // Check if UnityAds ready before calling Show method:
        if (Advertisement.IsReady())
        {
            Advertisement.Show("rewardedVideo", new ShowOptions
            {
                resultCallback = HandleAdResult
            });
        }
    }

    public bool IsAdInit()
    {
        if(Advertisement.IsReady())
        {
            return true;
        }
        return false;
    }
}
