// Stand-in for the AdMob plug-in: an ad loads at once; a shown interstitial prints and closes;
// the banner prints when it appears or goes.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }

    public class InterstitialAd
    {
        private bool loaded;

        public event EventHandler<EventArgs> AdOpened;
        public event EventHandler<EventArgs> AdClosed;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            // Here loading finishes at once, so IsLoaded is true right away; the real plug-in
            // loads over the network and becomes ready later.
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            // AdOpened and AdClosed both fire inside this call here, whereas the real plug-in
            // raises AdClosed only when the user dismisses the ad.
            if (AdOpened != null)
            {
                AdOpened(this, EventArgs.Empty);
            }
            Debug.Log("[ad] AdMob interstitial");
            loaded = false;
            if (AdClosed != null)
            {
                AdClosed(this, EventArgs.Empty);
            }
        }

        public void Destroy()
        {
            loaded = false;
        }
    }

    public class BannerView
    {
        /// <summary>
        /// Whether a banner is on screen; the host reads it to tell what the screen shows.
        /// </summary>
        public static bool Showing { get; private set; }

        public event EventHandler<EventArgs> AdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
        public event EventHandler<EventArgs> AdOpened;
        public event EventHandler<EventArgs> AdClosed;
        public event EventHandler<EventArgs> AdLeftApplication;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request)
        {
            if (AdLoaded != null)
            {
                AdLoaded(this, EventArgs.Empty);
            }
        }

        public void Show()
        {
            if (!Showing)
            {
                Debug.Log("[ad] banner shown");
            }
            Showing = true;
        }

        public void Hide()
        {
            if (Showing)
            {
                Debug.Log("[ad] banner hidden");
            }
            Showing = false;
        }
    }
}
