/*
 * Settings panel that toggles music, sound effects, vibration and a distortion effect in the
 * shared DataManager config. It keeps each button's label and icon in step and saves after every
 * toggle. Start wires the buttons, writes the initial labels and subscribes to the IAP manager's
 * restore event, which OnDestroy removes; OnEnable refreshes the icons each time the panel is
 * enabled. While the panel is visible, a bottom banner ad shows unless ads were removed. Show and
 * hide transitions fade the canvas group alpha over 0.2 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using Utilities.Components;
using Utilities.Pattern;
using Utilities.Common;
using Utilities.Pattern.UI;
using Utilities.EasyMobile.Ads;
using EasyMobile;
using TMPro;
using System.Collections.Generic;

namespace DALVILIO
{
	public class SettingPanel : PanelController
	{
        #region PROPERTIES
        [SerializeField]
        private Sprite mSptSFXOn;
        [SerializeField]
        private Sprite mSptSFXOff;
        [SerializeField]
        private Sprite mSptMusicOn;
        [SerializeField]
        private Sprite mSptMusicOff;
        [SerializeField]
        private Sprite mSptVibrationOn;
        [SerializeField]
        private Sprite mSptVibrationOff;
        [SerializeField]
        private SimpleTMPButton mBtnMusic;
        [SerializeField]
        private SimpleTMPButton mBtnSFX;
        [SerializeField]
        private SimpleTMPButton mBtnResotre;
        [SerializeField]
        private SimpleTMPButton mBtnVibration;
        [SerializeField]
        private Image mImgMusicIcon;
        [SerializeField]
        private Image mImgSFXIcon;
        [SerializeField]
        private Image mImgVibrationIcon;
        [SerializeField]
        private SimpleTMPButton mBtnLeaderboard;
        [SerializeField]
        private SimpleTMPButton mBtnCameraFX;

        /// <summary>
        /// Looked up through the singleton on each access rather than cached.
        /// </summary>
        private DataManager mDataManager => DataManager.Instance;

        /// <summary>
        /// Filled by Init from child objects. Init(Color[]) does nothing until Init has run.
        /// </summary>
        private List<GlowingSprite> mGlowingSprites;
        #endregion


        #region BUILTIN METHODS
        private void Start()
        {
            mBtnMusic.onClick.AddListener(BtnMusic_Pressed);
            mBtnSFX.onClick.AddListener(BtnSFX_Pressed);
            mBtnResotre.onClick.AddListener(BtnRestore_Pressed);
            mBtnVibration.onClick.AddListener(BtnVibration_Pressed);
            mBtnLeaderboard.onClick.AddListener(BtnLeaderboard_Pressed);
            mBtnCameraFX.onClick.AddListener(BtnFX_Pressed);
            mBtnSFX.label.text = mDataManager.configGroup.enableSfx ? "Sfx: ON" : "Sfx: OFF";
            mBtnMusic.label.text = mDataManager.configGroup.enableMusic ? "Music: ON" : "Music: OFF";
            mBtnVibration.label.text = mDataManager.configGroup.enableVibration ? "Vibration: ON" : "Vibration: OFF";
            mBtnCameraFX.label.text = mDataManager.configGroup.enableDisortionFX ? "Distortion FX ON" : "Distortion FX OFF";

            // The restore button is hidden at start.
            mBtnResotre.SetActive(false);

            NB_Singleton<IAPManager>.Instance.onRestoreSuccess += OnRestoreSuccess;
        }

        private void OnDestroy()
        {
            NB_Singleton<IAPManager>.Instance.onRestoreSuccess -= OnRestoreSuccess;
        }

        /// <summary>
        /// Icons are refreshed here, but labels only change in Start and when a button is toggled.
        /// </summary>
        private void OnEnable()
        {
            mImgMusicIcon.sprite = mDataManager.configGroup.enableMusic ? mSptMusicOn : mSptMusicOff;
            mImgSFXIcon.sprite = mDataManager.configGroup.enableSfx ? mSptSFXOn : mSptSFXOff;
            mImgVibrationIcon.sprite = mDataManager.configGroup.enableVibration ? mSptVibrationOn : mSptVibrationOff;
        }

        /// <summary>
        /// The banner appears after the show transition and is hidden before the hide transition.
        /// Each check reads removedAds at that moment.
        /// </summary>
        protected override void AfterShowing()
        {
            base.AfterShowing();
            if (!mDataManager.playerGroup.removedAds)
                Advertising.ShowBannerAd(BannerAdNetwork.IronSource, AdPlacement.Settings, BannerAdPosition.Bottom, BannerAdSize.SmartBanner);
        }

        protected override void BeforeHiding()
        {
            base.BeforeHiding();
            if (!mDataManager.playerGroup.removedAds)
                Advertising.HideBannerAd(BannerAdNetwork.IronSource, AdPlacement.Settings);
        }

        internal override void Init()
        {
            mGlowingSprites = ComponentExtension.FindComponentsInChildren<GlowingSprite>(gameObject);
        }

        /// <summary>
        /// Tints every glowing sprite with the midpoint of the first two colors, so pColors needs
        /// at least two entries.
        /// </summary>
        public void Init(Color[] pColors)
        {
            if (mGlowingSprites != null)
            {
                foreach (var item in mGlowingSprites)
                {
                    item.GetImage().color = Color.Lerp(pColors[0], pColors[1], .5f);
                }
            }

        }
        #endregion

        #region IAP_HANDLER
        private void BtnRestore_Pressed()
        {
            NB_Singleton<IAPManager>.Instance.RestorePurchase();
        }

        /// <summary>
        /// Runs on any successful restore. Only the no-ads product sets removedAds, which also
        /// stops later banner show and hide calls from this panel.
        /// </summary>
        private void OnRestoreSuccess()
        {
            if (NB_Singleton<IAPManager>.Instance.CheckOwnedProduct(Constants.IAP_NOADS))
            {
                mDataManager.playerGroup.removedAds = true;
                Advertising.RemoveAds(false);
            }
        }
        #endregion

        #region CONFIG HANDLER
        /// <summary>
        /// Each toggle flips its flag through the config group, updates the icon and label from the
        /// new value, and then calls Save(true).
        /// </summary>
        private void BtnSFX_Pressed()
        {
            mDataManager.configGroup.EnableSFX(!mDataManager.configGroup.enableSfx);
            mImgSFXIcon.sprite = mDataManager.configGroup.enableSfx ? mSptSFXOn : mSptSFXOff;
            mBtnSFX.label.text = mDataManager.configGroup.enableSfx ? "Sfx: ON" : "Sfx: OFF";
            mDataManager.Save(true);
        }

        private void BtnMusic_Pressed()
        {
            mDataManager.configGroup.EnableMusic(!mDataManager.configGroup.enableMusic);
            mImgMusicIcon.sprite = mDataManager.configGroup.enableMusic ? mSptMusicOn : mSptMusicOff;
            mBtnMusic.label.text = mDataManager.configGroup.enableMusic ? "Music: ON" : "Music: OFF";
            mDataManager.Save(true);
        }

        private void BtnVibration_Pressed()
        {
            mDataManager.configGroup.EnableVibration(!mDataManager.configGroup.enableVibration);
            mImgVibrationIcon.sprite = mDataManager.configGroup.enableVibration ? mSptVibrationOn : mSptVibrationOff;
            mBtnVibration.label.text = mDataManager.configGroup.enableVibration ? "Vibration: ON" : "Vibration: OFF";
            mDataManager.Save(true);
        }

        /// <summary>
        /// This toggle has no icon, so only the label shows the distortion setting.
        /// </summary>
        private void BtnFX_Pressed()
        {
            mDataManager.configGroup.EnableDistortionFX(!mDataManager.configGroup.enableDisortionFX);
            mBtnCameraFX.label.text = mDataManager.configGroup.enableDisortionFX ? "Distortion FX ON" : "Distortion FX OFF";
            mDataManager.Save(true);
        }
        #endregion

        #region COROUTINES
        protected override IEnumerator IE_ShowFX()
        {
            yield return CoroutineUtil.StartCoroutine(IEFade(0, 1));
        }

        protected override IEnumerator IE_HideFX()
        {
            yield return CoroutineUtil.StartCoroutine(IEFade(1, 0));
        }

        IEnumerator IEFade(float pFrom, float pTo)
        {
            var wait = true;

            // Cancelling with true also runs the cancelled tween's completion. A fade interrupted
            // by the opposite one therefore still sets its final alpha and releases its waiting
            // coroutine.
            LeanTween.cancel(gameObject, true);
            LeanTween.value(gameObject, pFrom, pTo, .2f)
                     .setOnUpdate(val => canvasGroup.alpha = val)
                     .setOnComplete(() =>
                     {
                         canvasGroup.alpha = pTo;
                         wait = false;
                     });
            
            
            // The transition coroutine finishes only once the completion callback has set the
            // final alpha.
            yield return new WaitUntil(() => !wait);
        }
        #endregion

        #region ACTIONS
        void BtnLeaderboard_Pressed()
        {
            NB_Singleton<GameManager>.Instance.ShowLeaderboard();
        }
        #endregion

    } 
}
