/*
 * A level-select panel: Init sizes an optimized scroll view to the number of levels, and items
 * fetch their level by row index through GetLevel. Showing fades the canvas group in and shows a
 * banner unless ads were removed. Hiding fades the canvas group out and hides the banner under the
 * same condition. Init(Color[]) tints the panel's glowing sprites halfway between the first two
 * colors.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Components;
using Utilities.Pattern.UI;
using Utilities.Pattern.Data;
using Utilities;
using Utilities.Common;
using EasyMobile;

namespace DALVILIO
{
    public class LevelListPanel : PanelController
    {
        private DataManager mDataManager => DataManager.Instance;

        [SerializeField] private OptimizedVerticalScrollView mScrollView;
        [SerializeField] private Button mBtnUnlockAll;

        private List<GlowingSprite> mGlowingSprites;

        private void Start()
        {
            this.mBtnUnlockAll.SetActive(false);
        }

        internal override void Init()
        {
            var levels = DataManager.Instance.levelGroup.GetLevels();
            // Row index maps directly to the position in the sorted level list returned by
            // GetLevels.
            this.mScrollView.Initialize(levels.Count);

            mGlowingSprites = gameObject.FindComponentsInChildren<GlowingSprite>();
        }

        protected override void AfterShowing()
        {
            base.AfterShowing();

            if (!mDataManager.playerGroup.removedAds) Advertising.ShowBannerAd(BannerAdNetwork.IronSource, AdPlacement.Levels, BannerAdPosition.Top, BannerAdSize.SmartBanner);
        }

        protected override void BeforeHiding()
        {
            base.BeforeHiding();
            if (!mDataManager.playerGroup.removedAds) Advertising.HideBannerAd(BannerAdNetwork.IronSource, AdPlacement.Levels);
        }

        public void Init(Color[] pColors)
        {
            // The glowing sprites are found in the parameterless Init, so tinting before that call
            // does nothing.
            if (mGlowingSprites != null)
            {
                foreach (var glow in mGlowingSprites)
                {
                    glow.GetImage().color = Color.Lerp(pColors[0], pColors[1], 0.5f);
                }
            }
        }

        public LevelData GetLevel(int pIndex)
        {
            return DataManager.Instance.levelGroup.GetLevels()[pIndex];
        }

        protected override IEnumerator IE_ShowFX()
        {
            yield return CoroutineUtil.StartCoroutine(IEFade(0, 1));
        }

        protected override IEnumerator IE_HideFX()
        {
            yield return CoroutineUtil.StartCoroutine(IEFade(1, 0));
        }

        /// <summary>
        /// Cancels running tweens on this object, tweens alpha over 0.2 seconds, and yields until
        /// the completion callback clears the flag.
        /// </summary>
        IEnumerator IEFade(float pFrom, float pTo)
        {
            bool wait = true;
            LeanTween.cancel(gameObject, true);

            LeanTween.value(gameObject, pFrom, pTo, 0.2f).setOnUpdate(delegate (float val)
            {
                this.canvasGroup.alpha = val;
            }).setOnComplete(delegate
            {
                // Alpha is set to the exact end value in case the last update stopped short of it.
                this.canvasGroup.alpha = pTo;
                wait = false;
            });

            yield return new WaitUntil(delegate { return wait == false; });
        }

        private void BtnUnlockALL_Pressed()
        {
        }
    }
}
