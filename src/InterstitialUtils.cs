using System;
using GoogleMobileAds.Api;

namespace LorsaTor.WordSearch {
    /// <summary>
    /// Keeps one interstitial loaded and shows it before a new game.
    /// </summary>
    public class InterstitialUtils {
        public static InterstitialUtils Instance { get; } = new InterstitialUtils();
        public delegate void InterstitialDone();
        private InterstitialAd interstitial;
        private InterstitialDone done;

        private InterstitialUtils() {
            load();
        }

        private void load() {
            interstitial = new InterstitialAd(gameScript.isBible ? "YOUR_BIBLE_INTERSTITIAL_AD_UNIT_ID" : "YOUR_INTERSTITIAL_AD_UNIT_ID");
            interstitial.OnAdClosed += closed;
            interstitial.LoadAd(new AdRequest.Builder().Build());
        }

        private void closed(object sender, EventArgs e) {
            InterstitialDone callback = done;
            done = null;
            load();
            callback?.Invoke();
        }

        /// <summary>
        /// False when no interstitial was ready; done is then never called.
        /// </summary>
        public bool showInterstitial(InterstitialDone done) {
            if (!interstitial.IsLoaded()) {
                return false;
            }
            this.done = done;
            interstitial.Show();
            return true;
        }
    }
}
