// Stand-in for Easy Mobile's advertising: no ad is shown; each is logged. A rewarded ad counts as watched to the
// end (RewardedAdCompleted is raised). After RemoveAds, banners and interstitials are skipped; rewarded ads still run.
using System;
using UnityEngine;

namespace EasyMobile
{
    public enum BannerAdNetwork { IronSource }
    public enum RewardedAdNetwork { IronSource }
    public enum InterstitialAdNetwork { IronSource }
    public enum BannerAdPosition { Top, Bottom }
    public enum BannerAdSize { SmartBanner }
    public enum AdPlacement { Default, Levels, Quit, LevelComplete, Pause, Settings }

    public static class Advertising
    {
        #region Fields
        private static bool mAdRemoved;
        #endregion

        #region Events
        public static event Action<RewardedAdNetwork, AdPlacement> RewardedAdCompleted;
#pragma warning disable CS0067 // the stand-in rewarded ad is always watched to the end: never skipped
        public static event Action<RewardedAdNetwork, AdPlacement> RewardedAdSkipped;
#pragma warning restore CS0067
        #endregion

        #region Banner
        public static void ShowBannerAd(BannerAdNetwork pNetwork, AdPlacement pPlacement, BannerAdPosition pPosition, BannerAdSize pSize)
        {
            if (mAdRemoved)
            {
                Debug.Log("EasyMobile: banner ad skipped (ads removed): " + pPlacement);
                return;
            }
            Debug.Log("EasyMobile: show banner ad " + pNetwork + " " + pPlacement + " " + pPosition + " " + pSize);
        }

        public static void HideBannerAd(BannerAdNetwork pNetwork, AdPlacement pPlacement)
        {
            Debug.Log("EasyMobile: hide banner ad " + pNetwork + " " + pPlacement);
        }
        #endregion

        #region Removal
        public static void RemoveAds(bool revokeConsents = false)
        {
            mAdRemoved = true;
            Debug.Log("EasyMobile: ads removed" + (revokeConsents ? " (consents revoked)" : ""));
        }

        // Only tests call it, to start again with ads on.
        public static void ResetRemoveAds()
        {
            mAdRemoved = false;
        }
        #endregion

        #region Interstitial
        // The stand-in network always has an ad loaded; only the removal of ads makes interstitials unavailable.
        public static bool IsInterstitialAdReady()
        {
            return !mAdRemoved;
        }

        public static void ShowInterstitialAd()
        {
            Debug.Log("EasyMobile: show interstitial ad " + InterstitialAdNetwork.IronSource);
        }
        #endregion

        #region Rewarded
        public static bool IsRewardedAdReady()
        {
            return true;
        }

        // The stand-in rewarded ad is watched to the end at once.
        public static void ShowRewardedAd()
        {
            Debug.Log("EasyMobile: show rewarded ad " + RewardedAdNetwork.IronSource + " (watched to the end)");
            if (RewardedAdCompleted != null)
            {
                RewardedAdCompleted(RewardedAdNetwork.IronSource, AdPlacement.Default);
            }
        }
        #endregion
    }
}
