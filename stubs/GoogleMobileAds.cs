// Stand-in for the Google Mobile Ads service (GoogleMobileAds.Api): no network; each show and hide goes to the log.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class BannerView
    {
        readonly string adUnitId;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request) {
            Debug.Log("[Ads] Banner loaded " + adUnitId);
        }

        public void Show() {
            Debug.Log("[Ads] Banner shown " + adUnitId);
        }

        public void Hide() {
            Debug.Log("[Ads] Banner hidden " + adUnitId);
        }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;

        public InterstitialAd(string adUnitId) {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request) {
            // Loading succeeds at once here, with no network; the real SDK fetches the ad and
            // reports IsLoaded true only after it arrives.
            loaded = true;
            Debug.Log("[Ads] Interstitial loaded " + adUnitId);
        }

        public bool IsLoaded() { return loaded; }

        public void Show() {
            if (!loaded) return;
            loaded = false;
            Debug.Log("[Ads] Interstitial shown " + adUnitId);
        }
    }
}
