// Stand-in for Google Mobile Ads (namespace GoogleMobileAds.Api): no ad network. A banner shows
// once loaded until hidden; an interstitial loads at once and, shown, closes at once.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GoogleMobileAds.Api {
    public class AdSize {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Top, Bottom }

    public class AdRequest {
        public List<string> TestDevices = new List<string>();
        public class Builder {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView {
        private static readonly List<BannerView> banners = new List<BannerView>();
        private bool loaded, shown;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { banners.Add(this); }

        /// <summary>Whether a banner is on screen, for the host.</summary>
        public static bool AnyShown { get { return banners.Any(b => b.shown); } }

        public void LoadAd(AdRequest request) { loaded = true; shown = true; }
        public void Show() { shown = loaded; }
        public void Hide() { shown = false; }
    }

    public class InterstitialAd {
        private readonly string adUnitId;
        private bool loaded;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) { loaded = true; }
        public bool IsLoaded() { return loaded; }

        public void Show() {
            if (!loaded) return;
            loaded = false;
            Debug.Log("[ad] interstitial " + adUnitId + " shown and closed");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
