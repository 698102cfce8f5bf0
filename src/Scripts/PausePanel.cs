/*
 * Pause overlay with a single continue button that resumes play through GameManager. Its
 * GlowingSprite children are tinted with the midpoint of two level colors. A bottom banner ad with
 * the Pause placement shows after the panel appears and is hidden before it hides, unless ads were
 * removed. Showing and hiding fade the canvas group alpha over 0.2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utilities.Common;
using Utilities.Components;
using Utilities.Pattern;
using Utilities.Pattern.UI;
using EasyMobile;

namespace DALVILIO
{
    public class PausePanel : PanelController
    {
        [SerializeField] SimpleTMPButton mBtnContinue;
        int mPreState;
        List<GlowingSprite> mGlowingSprites;

        DataManager mDataManager
        {
            get
            {
                return DataManager.Instance;
            }
        }

        internal override void Init()
        {
            // Runs when MainPanel instantiates the panel, before Init(colors) is called on each
            // show.
            mGlowingSprites = this.gameObject.FindComponentsInChildren<GlowingSprite>();
        }

        void Start()
        {
            mBtnContinue.onClick.AddListener(BtnContinue_Pressed);
        }

        protected override void AfterShowing()
        {
            base.AfterShowing();
            if (!mDataManager.playerGroup.removedAds)
            {
                // Only shown when the player has not removed ads; the matching hide in
                // BeforeHiding checks the same flag.
                Advertising.ShowBannerAd(BannerAdNetwork.IronSource, AdPlacement.Pause, BannerAdPosition.Bottom, BannerAdSize.SmartBanner);
            }
        }

        protected override void BeforeHiding()
        {
            base.BeforeHiding();
            if (!mDataManager.playerGroup.removedAds)
            {
                Advertising.HideBannerAd(BannerAdNetwork.IronSource, AdPlacement.Pause);
            }
        }

        public void Init(Color[] pColors)
        {
            // Null until Init has run, in which case tinting is skipped. pColors needs at least
            // two entries.
            if (mGlowingSprites != null)
            {
                foreach (var glowingSprite in mGlowingSprites)
                {
                    glowingSprite.GetImage().color = Color.Lerp(pColors[0], pColors[1], 0.5f);
                }
            }
        }

        void BtnContinue_Pressed()
        {
            // The panel does not hide itself; it only asks GameManager to resume.
            NB_Singleton<GameManager>.Instance.Resume();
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
            // Cancels with completion callbacks, so a fade still running is finished off before
            // this one begins.
            LeanTween.cancel(gameObject, true);
            LeanTween.value(gameObject, pFrom, pTo, 0.2f).
                    setOnUpdate((float val) =>
                    {
                        canvasGroup.alpha = val;
                    }).setOnComplete(delegate ()
                    {
                        // Sets the exact target alpha and releases the wait below.
                        canvasGroup.alpha = pTo;
                        wait = false;
                    });
            yield return new WaitUntil(delegate() { return !wait; });
        }
    }
}
