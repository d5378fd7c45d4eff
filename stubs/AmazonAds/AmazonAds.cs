// Stand-in for the Amazon ads plug-in: an interstitial loads once initialized; one shown prints
// and closes at once.
using System;
using UnityEngine;

public static class AmazonAds
{
    private static bool initialized;

    public static void init(string appKey, bool testMode, bool logging, bool geoLocation)
    {
        initialized = true;
    }

    public static void loadInterstitialAd(int timeout)
    {
        AmazonAdListener.Raise(initialized);
    }

    public static void showInterstitialAd()
    {
        Debug.Log("[ad] Amazon interstitial");
    }

    public static bool isShowing()
    {
        return false;
    }
}

public static class AmazonAdListener
{
    public static event Action<string> InterstitialAdLoaded;
    public static event Action<string> InterstitialFailedToLoadAd;

    internal static void Raise(bool loaded)
    {
        Action<string> handler = loaded ? InterstitialAdLoaded : InterstitialFailedToLoadAd;
        if (handler != null)
        {
            handler("interstitial");
        }
    }
}
