/*
 * Yes/no confirmation popup. A caller sets it up with Init(colors) and Init(message, yes, no)
 * before pushing it. Either button raises its stored action and then backs the popup out. While
 * the popup is shown, a bottom banner ad appears unless ads were removed, and it is hidden before
 * the popup hides. Showing and hiding fade the canvas group alpha over 0.2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Utilities.Common;
using Utilities.Components;
using Utilities.Pattern.UI;
using System;
using UnityEngine.UI;
using EasyMobile;

namespace DALVILIO
{
    public class MessagePopup : PanelController
    {
        private Action mOnYes;
        private Action mOnNo;
        [SerializeField] SimpleTMPButton mBtnYes;
        [SerializeField] SimpleTMPButton mBtnNo;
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
            mBtnYes.onClick.AddListener(BtnYes_Pressed);
            mBtnNo.onClick.AddListener(BtnNo_Pressed);
        }

        internal override void Init()
        {
            // Caches the GlowingSprite children once. Init(colors) does nothing until this has
            // run.
            mGlowingSprites = this.gameObject.FindComponentsInChildren<GlowingSprite>();
        }

        protected override void AfterShowing()
        {
            base.AfterShowing();
            if (!mDataManager.playerGroup.removedAds)
            {
                Advertising.ShowBannerAd(BannerAdNetwork.IronSource, AdPlacement.Quit, BannerAdPosition.Bottom, BannerAdSize.SmartBanner);
            }
        }

        protected override void BeforeHiding()
        {
            base.BeforeHiding();
            if (!mDataManager.playerGroup.removedAds)
            {
                Advertising.HideBannerAd(BannerAdNetwork.IronSource, AdPlacement.Quit);
            }
        }

        public void Init(Color[] pColors)
        {
            if (mGlowingSprites != null)
            {
                foreach (var glowingSprite in mGlowingSprites)
                {
                    // Uses the midpoint of the first two colors; red and blue give (0.5, 0, 0.5).
                    // The array needs at least two entries.
                    glowingSprite.GetImage().color = Color.Lerp(pColors[0], pColors[1], 0.5f);
                }
            }
        }

        void BtnNo_Pressed()
        {
            mOnNo.Raise();
            Back();
        }

        void BtnYes_Pressed()
        {
            // The action runs before Back, so it executes while the popup is still the top panel.
            mOnYes.Raise();
            Back();
        }

        public void Init(string pMessage, Action pYesAction, Action pNoAction)
        {
            mTxtMessage.text = pMessage;
            mOnYes = pYesAction;
            mOnNo = pNoAction;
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
            // Stops any fade already running on this object. Passing true asks LeanTween to run
            // that tween's completion callback, which releases the earlier fade's waiting
            // coroutine.
            LeanTween.cancel(gameObject, true);
            LeanTween.value(gameObject, pFrom, pTo, 0.2f).
                    setOnUpdate((float val) =>
                    {
                        canvasGroup.alpha = val;
                    }).setOnComplete(delegate ()
                    {
                        // Forces the exact end value in case the last update stopped short of it.
                        canvasGroup.alpha = pTo;
                        wait = false;
                    });
            // Polls every frame until the completion callback clears the flag, so the show or hide
            // sequence waits for the whole fade.
            yield return new WaitUntil(delegate() { return !wait; });
        }
    }
}
