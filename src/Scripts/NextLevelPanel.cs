/*
 * Level-complete panel whose two buttons hand control to LevelController, either starting the next
 * level or going home. Its GlowingSprite children are tinted with the midpoint of the level's
 * first two colors. While the panel is visible, a bottom banner ad with the LevelComplete
 * placement shows unless the player removed ads, and the ad is hidden as the panel starts to hide.
 * Showing and hiding fade the canvas group alpha between 0 and 1 over 0.2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utilities.Common;
using Utilities.Components;
using Utilities.Pattern;
using Utilities.Pattern.UI;
using TMPro;
using EasyMobile;

namespace DALVILIO
{
    public class NextLevelPanel : PanelController
    {
        [SerializeField] SimpleTMPButton mBtnNextLevel;
        [SerializeField] SimpleTMPButton mBtnBackHome;
        [SerializeField] TextMeshProUGUI mTxtMessage;
        List<GlowingSprite> mGlowingSprites;

        DataManager mDataManager
        {
            get
            {
                return DataManager.Instance;
            }
        }

        void Start()
        {
            mBtnNextLevel.onClick.AddListener(BtnNextLevel_Pressed);
            mBtnBackHome.onClick.AddListener(BtnBackHome_Pressed);
        }

        internal override void Init()
        {
            // Collects the sprites once, when MainPanel creates this panel.
            mGlowingSprites = this.gameObject.FindComponentsInChildren<GlowingSprite>();
        }

        protected override void AfterShowing()
        {
            base.AfterShowing();
            if (!mDataManager.playerGroup.removedAds)
            {
                Advertising.ShowBannerAd(BannerAdNetwork.IronSource, AdPlacement.LevelComplete, BannerAdPosition.Bottom, BannerAdSize.SmartBanner);
            }
        }

        protected override void BeforeHiding()
        {
            base.BeforeHiding();
            if (!mDataManager.playerGroup.removedAds)
            {
                Advertising.HideBannerAd(BannerAdNetwork.IronSource, AdPlacement.LevelComplete);
            }
        }

        public void Init(Color[] pColors)
        {
            // Skips tinting if Init has not collected the sprites yet. pColors must hold at least
            // two colors.
            if (mGlowingSprites != null)
            {
                foreach(var glowingSprite in mGlowingSprites)
                {
                    glowingSprite.GetImage().color = Color.Lerp(pColors[0], pColors[1], 0.5f);
                }
            }
        }

        void BtnBackHome_Pressed()
        {
            // The panel does not call Back itself here; leaving it is left to LevelController.
            NB_Singleton<LevelController>.Instance.BackHome(true);
        }

        void BtnNextLevel_Pressed()
        {
            // Also leaves hiding to the controller, unlike MessagePopup, which backs out after
            // each button.
            NB_Singleton<LevelController>.Instance.StartNextLevel();
        }

        protected override IEnumerator IE_ShowFX()
        {
            yield return CoroutineUtil.StartCoroutine(IEFade(0f, 1f));
        }

        protected override IEnumerator IE_HideFX()
        {
            yield return CoroutineUtil.StartCoroutine(IEFade(1f, 0f));
        }

        IEnumerator IEFade(float pFrom, float pTo)
        {
            bool wait = true;
            // Cancelling with true completes any running fade's callback, so its coroutine stops
            // waiting before the new fade starts.
            LeanTween.cancel(gameObject, true);
            LeanTween.value(gameObject, pFrom, pTo, 0.2f).
                    setOnUpdate((float val) =>
                    {
                        canvasGroup.alpha = val;
                    }).setOnComplete(delegate ()
                    {
                        canvasGroup.alpha = pTo;
                        wait = false;
                    });
            // The coroutine ends only after the completion callback runs, so the inherited show or
            // hide waits the full 0.2 seconds.
            yield return new WaitUntil(delegate() { return !wait; });
        }
    }
}
