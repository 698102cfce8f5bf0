/*
 * Connects the game to the ad library. While enabled it listens for rewarded-ad results. It shows
 * interstitials unless ads were removed. It gives one rewarded result to the callback that asked
 * for it: a request that can't show gets Failed at once; otherwise the callback is kept until the
 * completed or skipped event arrives.
 */
using System;
using EasyMobile;
using UnityEngine;
using Utilities.Common;
using Utilities.Pattern;
using Utilities.Unity;

namespace DALVILIO
{
    public class AdManager : MonoSingleton<AdManager>
    {
        private Action<ShowResult> mOnRewardedAdResult;

        void OnEnable()
        {
            Advertising.RewardedAdCompleted += OnRewardedAdCompleted;
            Advertising.RewardedAdSkipped += OnRewardedAdSkipped;
        }

        void OnDisable()
        {
            Advertising.RewardedAdCompleted -= OnRewardedAdCompleted;
            Advertising.RewardedAdSkipped -= OnRewardedAdSkipped;
        }

        public void ShowInter()
        {
            // No interstitial once the player has removed ads or when none is loaded.
            if (!DataManager.Instance.playerGroup.removedAds && Advertising.IsInterstitialAdReady())
            {
                Advertising.ShowInterstitialAd();
            }
        }

        public void ShowRewardedAds(Action<ShowResult> pOnResult)
        {
            if (!Advertising.IsRewardedAdReady())
            {
                pOnResult(ShowResult.Failed);
                return;
            }
            // A newer request replaces a callback that is still waiting.
            mOnRewardedAdResult = pOnResult;
            Advertising.ShowRewardedAd();
        }

        public void Snake(int pMilliseconds)
        {
            // Vibrates only when vibration is enabled in the settings.
            if (DataManager.Instance.configGroup.enableVibration)
            {
                Handheld.Vibrate();
            }
        }

        public void ApplicationQuit()
        {
            Application.Quit();
        }

        private void OnRewardedAdCompleted(RewardedAdNetwork pNetwork, AdPlacement pPlacement)
        {
            RaiseRewardedAdResult(ShowResult.Finished);
        }

        private void OnRewardedAdSkipped(RewardedAdNetwork pNetwork, AdPlacement pPlacement)
        {
            RaiseRewardedAdResult(ShowResult.Skipped);
        }

        private void RaiseRewardedAdResult(ShowResult pResult)
        {
            // The callback is cleared before it runs, so each request gets one result; an event
            // with no pending request does nothing, because Raise ignores null.
            var onResult = mOnRewardedAdResult;
            mOnRewardedAdResult = null;
            onResult.Raise(pResult);
        }
    }
}
