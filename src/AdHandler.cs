/*
 * Drives interstitial and banner ads from three ad networks and persists how often each network
 * was chosen. Start initializes the networks and wires load, open and close events into flags, and
 * Update polls timers each frame to request new AdMob, Amazon and banner ads until remove-ads is
 * bought. ShowDefaultAd ranks the networks by how far each lags its server-configured share of
 * past picks, then shows the first one with a ready ad. The per-network counts live in
 * PlayerPrefs, so the balancing carries across sessions, and IsShowing lets callers ask whether an
 * interstitial is on screen.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using GoogleMobileAds.Api;
using System.Linq;
using System;
using System.Collections.Generic;

public class AdHandler : MonoBehaviour
{
    /// <summary>
    /// Single live instance, assigned in Awake; duplicates destroy themselves before they can
    /// register any ad handlers.
    /// </summary>
    public static AdHandler instance;

    private InterstitialAd admobInterstitial;
    private BannerView admobBanner;
    private AdRequest admobRequest;
    private AdRequest admobRequestBanner;
    /// <summary>
    /// Set and cleared by the AdMob interstitial open and close events, and read by IsShowing.
    /// </summary>
    private bool showingAdMob;
    /// <summary>
    /// Tracks the banner state as last set in code, not as reported by the SDK; UpdateBanner
    /// compares it with showBanner to decide whether to call Show or Hide.
    /// </summary>
    private bool showingAdmobBanner;
    private bool admobBannerLoaded;
    

    private float checkElapsed;
    /// <summary>
    /// Requested visibility, set through ShowBanner and HideBanner and applied by UpdateBanner on
    /// the next frame.
    /// </summary>
    private bool showBanner;
    /// <summary>
    /// Counts down to zero and is then reset to 10, so every 10 seconds Show or Hide is applied
    /// again even if the tracked state already matches; it starts at 0, so the first frame also
    /// applies it.
    /// </summary>
    private float forceBannerElapsed;
    private float admobElapsed;
    private float amazonElapsed;
    private float admobBannerElapsed;
    /// <summary>
    /// Counts down only while a banner is loaded and starts at 0, so the first UpdateAdmobBanner
    /// call requests a banner right away.
    /// </summary>
    private float admobBannerElapsedReload;
    private bool amazonAdLoaded;

    /// <summary>
    /// Stored as realtimeSinceStartup plus 100; the same offset is added in the cooldown check, so
    /// the two cancel, and the starting value of 0 lets the first check pass.
    /// </summary>
    private float lastAdShowTime;

    private void Awake()
    {
        if (instance != null)
        {
            // Destroying immediately, before Start runs, keeps a second copy from initializing the
            // SDKs and subscribing to the static Amazon events again.
            DestroyImmediate(this.gameObject);
            return;
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
    }

    // Use this for initialization
    void Start()
    {
        
        Advertisement.Initialize("YOUR_UNITY_GAME_ID", false);
        AmazonAds.init("YOUR_AMAZON_APP_KEY", false, false, false);
       

        AmazonAdListener.InterstitialAdLoaded += AmazonAdListener_InterstitialAdLoaded;
        AmazonAdListener.InterstitialFailedToLoadAd += AmazonAdListener_InterstitialFailedToLoadAd;

        //Init Admob stuff

        //Interstitial ad init
        admobInterstitial = new InterstitialAd("YOUR_ADMOB_INTERSTITIAL_UNIT_ID");

        // Register the event handlers.
        admobInterstitial.AdOpened += admobInterstitial_AdOpened;
        admobInterstitial.AdClosed += admobInterstitial_AdClosed;

        //Banner ad init
        admobBanner = new BannerView("YOUR_ADMOB_BANNER_UNIT_ID", AdSize.SmartBanner, AdPosition.Bottom);
        admobBanner.AdLoaded += AdmobBanner_AdLoaded;
        admobBanner.AdFailedToLoad += AdmobBanner_AdFailedToLoad;
        admobBanner.AdClosed += AdmobBanner_AdClosed;
        admobBanner.AdOpened += AdmobBanner_AdOpened;
        admobBanner.AdLeftApplication += AdmobBanner_AdLeftApplication;
    }

    /// <summary>
    /// This handler and the next three all mark the banner as neither loaded nor showing, which
    /// lets UpdateAdmobBanner request a new banner once its 15 second retry timer has run out.
    /// </summary>
    private void AdmobBanner_AdLeftApplication(object sender, EventArgs e)
    {
        admobBannerLoaded = false;
        showingAdmobBanner = false;
    }

    private void AdmobBanner_AdOpened(object sender, EventArgs e)
    {
        admobBannerLoaded = false;
        showingAdmobBanner = false;
    }

    private void AdmobBanner_AdClosed(object sender, EventArgs e)
    {
        admobBannerLoaded = false;
        showingAdmobBanner = false;
    }

    private void AdmobBanner_AdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        admobBannerLoaded = false;
        showingAdmobBanner = false;
    }

    private void AdmobBanner_AdLoaded(object sender, EventArgs e)
    {

        admobBannerLoaded = true;
        // A banner can finish loading after HideBanner was called; hiding it here keeps it off
        // screen until UpdateBanner shows it again.
        if (!showingAdmobBanner)
        {
            admobBanner.Hide();
            showingAdmobBanner = false;
        }
        else {
            showingAdmobBanner = true;
        }
    }

    private void admobInterstitial_AdClosed(object sender, EventArgs e)
    {
        showingAdMob = false;
    }

    private void admobInterstitial_AdOpened(object sender, EventArgs e)
    {
        showingAdMob = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Once remove-ads is bought, all ad loading stops and only a banner that is still showing
        // gets hidden.
        if (!StoreLogic.instance.IsRemoveAdsBought())
        {
            UpdateAdmob();
            UpdateAmazon();
            // UpdateAdmobBanner runs before UpdateBanner, so after a reload clears
            // showingAdmobBanner, UpdateBanner calls Show again in the same frame if a banner is
            // wanted.
            UpdateAdmobBanner();
            UpdateBanner();
        }
        else if (showingAdmobBanner)
        {
            admobBanner.Hide();
            showingAdmobBanner = false;
        }
    }

    private void UpdateBanner()
    {
        forceBannerElapsed -= Time.deltaTime;
        bool forceBanner = false;

        if (forceBannerElapsed <= 0)
        {
            forceBanner = true;
            forceBannerElapsed = 10;
        }


        if (showBanner)
        {
            if (!showingAdmobBanner || forceBanner)
            {
                admobBanner.Show();
                showingAdmobBanner = true;
            }
        }
        else
        {
            if (showingAdmobBanner || forceBanner)
            {
                admobBanner.Hide();
                showingAdmobBanner = false;
            }
        }
    }

    public void ShowBanner()
    {
        // ShowBanner has no effect after remove-ads is bought, but HideBanner always works.
        if (!StoreLogic.instance.IsRemoveAdsBought())
        {
            showBanner = true;
        }
    }

    public void HideBanner()
    {
        showBanner = false;
    }

    private void UpdateAmazon()
    {
        // The timer keeps counting down while an ad is loaded, so after an Amazon ad is shown a
        // new one is requested on the next frame whenever more than 60 seconds have passed.
        amazonElapsed -= Time.deltaTime;
        if (!amazonAdLoaded)
        {
            if (amazonElapsed <= 0)
            {
                amazonElapsed = 60;
                AmazonAds.loadInterstitialAd(60000);
            }

        }
    }

    private void UpdateAdmob()
    {

        admobElapsed -= Time.deltaTime;
        // A load is requested at most once every 30 seconds, and only while no interstitial is
        // loaded.
        if (admobElapsed <= 0 && !admobInterstitial.IsLoaded())
        {
            admobElapsed = 30;
            admobRequest = new AdRequest.Builder()
               .Build();

            admobInterstitial.LoadAd(admobRequest);
        }
    }

    private void UpdateAdmobBanner()
    {

        if (admobBannerLoaded)
        {
            admobBannerElapsedReload -= Time.deltaTime;
        }

        admobBannerElapsed -= Time.deltaTime;
        // A new banner is requested when none is loaded and the 15 second retry has run out, or
        // when a loaded banner has been up for 180 seconds.
        if ((!admobBannerLoaded && admobBannerElapsed <= 0) || admobBannerElapsedReload <= 0)
        {
            // Clearing this lets UpdateBanner call Show again for the new request, and lets
            // AdmobBanner_AdLoaded hide the banner if it is no longer wanted.
            showingAdmobBanner = false;
            admobBannerElapsed = 15f;
            admobBannerElapsedReload = 180f;
            admobRequestBanner = new AdRequest.Builder()
                .Build();
            admobBanner.LoadAd(admobRequestBanner);
        }
    }

    private void OnDestroy()
    {
    }

    public bool IsShowing()
    {
        // AdMob visibility comes from the flag set by its open and close events, while Unity Ads
        // and Amazon are asked directly.
        if (Advertisement.isShowing || AmazonAds.isShowing() || showingAdMob)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// PlayerPrefs keys for the per-network pick counts that CalculatePriorityList balances against
    /// the server shares.
    /// </summary>
    public static readonly string AdCountNoAd = "adCountNoAd";
    public static readonly string AdCountUnity = "adCountUnity";
    public static readonly string AdCountAdmob = "adCountAdmob";
    public static readonly string AdCountAmazon = "adCountAmazon";
    public static readonly string AdCountExit = "adCountExit";
    public static readonly string AdCountNoExit = "adCountNoExit";
    public static readonly string AdCountBannerAdmob = "adCountBannerAdmob";
    public static readonly string AdCountBannerIAD = "adCountBannerIAD";
    

    public static void ResetAdCounts()
    {
        PlayerPrefs.SetInt(AdCountAmazon, 0);
        PlayerPrefs.SetInt(AdCountAdmob, 0);
        PlayerPrefs.SetInt(AdCountUnity, 0);
        PlayerPrefs.SetInt(AdCountNoAd, 0);
        PlayerPrefs.SetInt(AdCountExit, 0);
        PlayerPrefs.SetInt(AdCountNoExit, 0);
    }

    public void ShowDefaultAd()
    {
        // No ad is ever shown on the first call after install: the first_ad flag is cleared and
        // saved, then the method returns.
        if (StoreLogic.instance.IsRemoveAdsBought())
        {
            return;
        }

        if (PlayerPrefs.GetInt("first_ad", 1) == 1)
        {
            PlayerPrefs.SetInt("first_ad", 0);
            PlayerPrefs.Save();
            return;
        }

        // Enforces at least 45 seconds between picks. For example, if the last pick was at 200 s,
        // a call at 230 s gives 330 - 300 = 30, which is under 45, so nothing is shown.
        if (Time.realtimeSinceStartup + 100 - lastAdShowTime < 45)
        {
            return;
        }

        List<AdType> adsToShow = CalculatePriorityList();
        bool showingAd = false;

        // Tries each network in priority order and stops at the first one that accepts. A NoADS
        // pick counts as accepted, and it also restarts the 45 second cooldown.
        foreach (AdType adType in adsToShow)
        {
            if (showingAd = ShowAd(adType))
            {
                lastAdShowTime = Time.realtimeSinceStartup + 100;
                break;
            }
        }

        if (!showingAd)
        {
            IncreaseAdCount(AdCountNoAd);
        }

    }

    private enum AdType
    {
        AdMob, Amazon, UnityADS, NoADS
    }

    private void IncreaseAdCount(string property)
    {
        // Each increment is saved to disk at once, so the counts survive a crash.
        int count = PlayerPrefs.GetInt(property, 0);
        PlayerPrefs.SetInt(property, count + 1);
        PlayerPrefs.Save();
    }

    private bool ShowAd(AdType type)
    {
        Debug.LogFormat("Showing AD: {0}", type);

        switch (type)
        {
            // NoADS shows nothing but is counted, so planned ad-free slots take their share in the
            // balancing.
            case AdType.NoADS:
                IncreaseAdCount(AdCountNoAd);
                return true;

            case AdType.AdMob:
                if (admobInterstitial.IsLoaded())
                {
                    IncreaseAdCount(AdCountAdmob);
                    admobInterstitial.Show();

                    return true;
                }
                break;

            case AdType.UnityADS:
                if (Advertisement.IsReady())
                {
                    IncreaseAdCount(AdCountUnity);
                    Advertisement.Show();
                    return true;
                }
                break;
            case AdType.Amazon:
                if (amazonAdLoaded)
                {
                    IncreaseAdCount(AdCountAmazon);
                    AmazonAds.showInterstitialAd();
                    // Clearing the flag lets UpdateAmazon request the next Amazon ad once its
                    // timer has run out.
                    amazonAdLoaded = false;
                    return true;
                }
                break;

        }
        return false;

    }

    /// <summary>
    /// Builds a random order in which each remaining network's chance of coming next is its server
    /// share divided by the shares still left. If all shares are zero, the order is fully random.
    /// </summary>
    private List<AdType> CalculatePriorityListFixedRandomized()
    {

        float admob = GameMasterServer.instance.AdMob;
        float amazon = GameMasterServer.instance.Amazon;
        float unity = GameMasterServer.instance.Unity;
        float noAds = GameMasterServer.instance.NoAds;
        float sum = admob + amazon + unity + noAds;

        if (sum == 0)
        {

            return new List<AdType> { AdType.AdMob, AdType.UnityADS, AdType.Amazon, AdType.NoADS }
                .OrderBy(el => UnityEngine.Random.Range(0f, 100f)).ToList();
        }
        Dictionary<AdType, float> fixedList = new Dictionary<AdType, float>();
        fixedList.Add(AdType.AdMob, admob / sum);
        fixedList.Add(AdType.Amazon, amazon / sum);
        fixedList.Add(AdType.UnityADS, unity / sum);
        fixedList.Add(AdType.NoADS, noAds / sum);

        List<AdType> returnList = new List<AdType>();

        while (fixedList.Count > 0)
        {
            AdType ad = GetRandomBasedOnPercentage(fixedList);
            fixedList.Remove(ad);
            returnList.Add(ad);
        }

        return returnList;
    }

    /// <summary>
    /// Walks the entries while adding up their weights, drawing a fresh random number in [0,
    /// totalSum] at each step and returning the first key whose running sum reaches it. If no draw
    /// succeeds, or all weights are zero, a random key is returned instead.
    /// </summary>
    private AdType GetRandomBasedOnPercentage(Dictionary<AdType, float> list)
    {
        float totalSum = 0f;
        foreach (KeyValuePair<AdType, float> el in list)
        {
            totalSum += el.Value;
        }

        if (totalSum == 0)
        {
            return list.Select(el => el.Key).OrderBy(el => UnityEngine.Random.Range(0f, 100f)).First();
        }

        float running_sum = 0;
        foreach (KeyValuePair<AdType, float> el in list)
        {
            running_sum += el.Value;
            if (UnityEngine.Random.Range(0f, totalSum) <= running_sum)
            {
                return el.Key;
            }
        }

        return list.Select(el => el.Key).OrderBy(el => UnityEngine.Random.Range(0f, 100f)).First();
    }

    /// <summary>
    /// Orders the ad types by how far each one falls short of its configured share of the ads shown so far.
    /// </summary>
    private List<AdType> CalculatePriorityList()
    {

        float admob = GameMasterServer.instance.AdMob;
        float amazon = GameMasterServer.instance.Amazon;
        float unity = GameMasterServer.instance.Unity;
        float noAds = GameMasterServer.instance.NoAds;

        // Counts are read as floats so the shares divide without integer truncation.
        float countAdmob = PlayerPrefs.GetInt(AdCountAdmob, 0);
        float countAmazon = PlayerPrefs.GetInt(AdCountAmazon, 0);
        float countUnity = PlayerPrefs.GetInt(AdCountUnity, 0);
        float countNoAds = PlayerPrefs.GetInt(AdCountNoAd, 0);

        float totalShown = countAdmob + countAmazon + countUnity + countNoAds;
        if (totalShown == 0)
        {
            // With no history, every network's shown percentage is 0 instead of a division by
            // zero, so the order follows the server values alone.
            totalShown = 1;
        }

        Dictionary<AdType, float> adAllocations = new Dictionary<AdType, float>()
        {
            {AdType.AdMob, admob-((countAdmob/totalShown)*100) },
            {AdType.Amazon, amazon-((countAmazon/totalShown)*100) },
            {AdType.UnityADS, unity-((countUnity/totalShown)*100) },
            {AdType.NoADS, noAds-((countNoAds/totalShown)*100) }
        };

        // Example: with shares AdMob 50, Amazon 20, Unity 20, NoAds 10 and counts 3, 1, 0, 0, the
        // total is 4 and the gaps are -25, -5, 20 and 10, so the order is Unity, NoAds, Amazon,
        // AdMob.
        return adAllocations.OrderByDescending(el => el.Value).Select(el => el.Key).ToList();
    }

    private void OnApplicationQuit()
    {
        if (admobInterstitial != null)
            admobInterstitial.Destroy();

    }

    private void AmazonAdListener_InterstitialFailedToLoadAd(string obj)
    {
        Debug.Log("AmazonAd Failed To Load");
        amazonAdLoaded = false;
    }



    private void AmazonAdListener_InterstitialAdLoaded(string obj)
    {
        Debug.Log("AmazonAd Loaded!");
        amazonAdLoaded = true;
    }
}
