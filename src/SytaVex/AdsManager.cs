using GoogleMobileAds.Api;
using UnityEngine;

namespace SytaVex
{
    /// <summary>
    /// The banner shown during the round and the interstitial shown between rounds.
    /// </summary>
    public class AdsManager : MonoBehaviour
    {
        // The ad network's published test ad units.
        public string bannerAdUnitId = "ca-app-pub-3940256099942544/6300978111";
        public string interstitialAdUnitId = "ca-app-pub-3940256099942544/1033173712";

        private BannerView _banner;
        private InterstitialAd _interstitial;

        void Awake()
        {
            _banner = new BannerView(bannerAdUnitId, AdSize.Banner, AdPosition.Bottom);
            _banner.LoadAd(new AdRequest.Builder().Build());

            RequestInterstitial();
        }

        private void RequestInterstitial()
        {
            _interstitial = new InterstitialAd(interstitialAdUnitId);
            _interstitial.LoadAd(new AdRequest.Builder().Build());
        }

        public void HideBanner(bool hide)
        {
            if (hide)
            {
                _banner.Hide();
            }
            else
            {
                _banner.Show();
            }
        }

        public void ShowInterstitial()
        {
            if (_interstitial.IsLoaded())
            {
                _interstitial.Show();
            }
            // An interstitial shows once, so the next one is loaded right away.
            RequestInterstitial();
        }
    }
}
