/*
 * Runs the home screen. The header shows the highest level reached and its progress, the body has
 * a play button and a pointer that loops from a start marker to an end marker, and the footer
 * opens the level list and sells ad removal. Init caches glowing sprites, fills the header and
 * creates a canvas group that dims the no-ads button once ads are removed; purchase and restore
 * callbacks update that state and call Advertising.RemoveAds. Init(Color[]) tints the artwork to
 * the level palette, and show and hide fade the panel alpha over 0.2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using DALVILIO;
using Utilities.Common;
using Utilities.Components;
using Utilities.Inspector;
using Utilities.Pattern;
using Utilities.Pattern.UI;
using UnityEngine;
using UnityEngine.UI;
using EasyMobile;

namespace DALVILIO
{
    public class HomePanel : PanelController
    {
        #region Head

        [Separator("Header")]
        [SerializeField]
        private TMPro.TextMeshProUGUI mTxtCurrentLevel;
        [SerializeField]
        private Image mImgCurrentProgress;

        [SerializeField]
        private SimpleTMPButton mBtnRateUs;
        [SerializeField]
        private SimpleTMPButton mBtnSettingPanel;


        #endregion

        #region Body

        [Separator("Body")]
        [SerializeField]
        private SimpleTMPButton mBtnPlay;
        [SerializeField]
        private RectTransform mPointer;
        [SerializeField]
        private RectTransform mPointerStart;
        [SerializeField]
        private RectTransform mPointerEnd;
        [SerializeField]
        private CFX_Particle mTrail;
        [SerializeField]
        private GlowingSprite mGlowingTxtBalls;
        [SerializeField]
        private GlowingSprite mGlowingTxtVS;
        [SerializeField]
        private GlowingSprite mGlowingLasers;


        #endregion

        #region Foot

        [Separator("Footer")]
        [SerializeField]
        private SimpleTMPButton mBtnNoAds;
        [SerializeField]
        private SimpleTMPButton mBtnAllLevels;

        #endregion

        List<GlowingSprite> mGlowingSprites;
        bool mInitialized;


        /// <summary>
        /// Added in Init rather than serialized; it is set to 0.6 alpha and non-interactable when
        /// ads are removed, and to full alpha otherwise.
        /// </summary>
        CanvasGroup mCanvasGroupNoAdsBtn;
        #region Override MonoBehavior
        void Start()
        {
            mBtnSettingPanel.onClick.AddListener(OnBtnSettingPanel_Pressed);
            mBtnNoAds.onClick.AddListener(OnBtnNoAds_Pressed);
            mBtnAllLevels.onClick.AddListener(this.OnBtnAllLevels_Pressed);
            mBtnPlay.onClick.AddListener(this.OnBtnPlay_Pressed);
            mBtnRateUs.onClick.AddListener(this.OnBtnRate_Pressed);
            IAPManager.Instance.onPurchaseSuccess += OnIAPPurchaseSuccess;
            IAPManager.Instance.onRestoreSuccess += OnRestoreSuccess;

            EventDispatcher.JustAdd<GameStateChangedEvent>(this.OnGameStateChanged);
        }

        private void OnDestroy()
        {
            EventDispatcher.JustRemove<GameStateChangedEvent>(this.OnGameStateChanged);
            IAPManager.Instance.onPurchaseSuccess -= OnIAPPurchaseSuccess;
            IAPManager.Instance.onRestoreSuccess -= OnRestoreSuccess;
        }

        void OnEnable()
        {

            ShowPointer();

            // The play button is disabled on each enable and re-enabled only by the WaitUtil.Start
            // callback, so it ignores taps right as the panel appears.
            this.mBtnPlay.enabled = false;
            WaitUtil.Start(2, (_) =>
            {
                this.mBtnPlay.enabled = true;
            });
            // Before Init there is no no-ads canvas group and no cached data, so this refresh
            // waits for the first Init.
            if (mInitialized)
            {
                Refresh();
                if (DataManager.Instance.playerGroup.removedAds)
                {
                    mCanvasGroupNoAdsBtn.alpha = 0.6f;
                    mCanvasGroupNoAdsBtn.interactable = false;
                }
                else
                {
                    mCanvasGroupNoAdsBtn.alpha = 1f;
                    mCanvasGroupNoAdsBtn.interactable = true;
                }

            }

        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Stops the pointer loop: its fades and its move are all tweens on the pointer's
            // object, and each step starts the next only on completion.
            LeanTween.cancel(mPointer.gameObject);
        }

        void ShowPointer()
        {
            // One cycle jumps to the start marker, fades in over 0.3 s, moves to the end marker
            // over 1.5 s, fades out over 0.3 s, then recurses, repeating every 2.1 s while the
            // tweens run.
            mPointer.position = mPointerStart.position;
            FadeIn(mPointer.GetComponent<CanvasGroup>(), 0.3f, () =>
            {
                LeanTween.move(mPointer.gameObject, mPointerEnd, 1.5f).setOnComplete(() =>
                {
                    FadeOut(mPointer.GetComponent<CanvasGroup>(), 0.3f, () =>
                    {
                        ShowPointer();
                    });
                });
            });
        }


        /// <summary>
        /// Tweens the group's alpha from 0 to 1 over pTime seconds on the group's own object, so
        /// cancelling that object's tweens also drops pOnFinished.
        /// </summary>
        public static void FadeIn(CanvasGroup pCanvasGroup, float pTime, System.Action pOnFinished = null)
        {
            LeanTween.value(pCanvasGroup.gameObject, 0, 1, pTime)
                     .setOnUpdate((float val) =>
                     {
                         pCanvasGroup.alpha = val;
                     })
                     .setOnComplete(() =>
                     {
                         if (pOnFinished != null)
                         {
                             pOnFinished();
                         }
                     });
        }

        /// <summary>
        /// Same as FadeIn, but from 1 to 0.
        /// </summary>
        public static void FadeOut(CanvasGroup pCanvasGroup, float pTime, System.Action pOnFinished = null)
        {
            LeanTween.value(pCanvasGroup.gameObject, 1, 0, pTime)
                     .setOnUpdate((float val) =>
                     {
                         pCanvasGroup.alpha = val;
                     })
                     .setOnComplete(() =>
                     {
                         if (pOnFinished != null)
                         {
                             pOnFinished();
                         }
                     });
        }

        #endregion

        #region implemented abstract members of PanelController

        internal override void Init()
        {
            mInitialized = true;
            mGlowingSprites = this.gameObject.FindComponentsInChildren<GlowingSprite>();
            Refresh();
            
            // Adds a new CanvasGroup to the no-ads button so it can be dimmed and disabled as one
            // unit.
            mCanvasGroupNoAdsBtn = mBtnNoAds.gameObject.AddComponent<CanvasGroup>();
            if (DataManager.Instance.playerGroup.removedAds)
            {
                mCanvasGroupNoAdsBtn.alpha = 0.6f;
                mCanvasGroupNoAdsBtn.interactable = false;
            }
            else
            {
                mCanvasGroupNoAdsBtn.alpha = 1f;
                mCanvasGroupNoAdsBtn.interactable = true;
            }
        }

        public void Init(Color[] pColors)
        {
            if (mGlowingSprites != null)
            {
                foreach (var sprite in mGlowingSprites)
                {
                    // All glowing sprites take the midpoint of the first two palette colors, so
                    // pColors needs at least two entries.
                    sprite.GetImage().color = Color.Lerp(pColors[0], pColors[1], 0.5f);
                }
            }
            // The balls text uses the first color, the lasers the second and the VS text their
            // midpoint, and the trail receives both colors with a pair of 1 values.
            this.mGlowingTxtBalls.GetImage().color = pColors[0];
            this.mGlowingTxtVS.GetImage().color = Color.Lerp(pColors[0], pColors[1], 0.5f);
            this.mGlowingLasers.GetImage().color = pColors[1];
            this.mTrail.SetGradient(new Color[] { pColors[0], pColors[1] },
                                      new float[] { 1, 1 });

        }

        void AnimateColors(float pFrom, float pTo, Color[] pColors)
        {

        }
        #endregion

        #region Listeners
        private void OnRestoreSuccess()
        {
            
            // A restore counts only if the no-ads product is owned; then ads are marked removed in
            // player data, the button is dimmed and ads are turned off.
            if (IAPManager.Instance.CheckOwnedProduct("com.minerix.game.dodgethelazers.noads"))
            {
                DataManager.Instance.playerGroup.removedAds = true;
                mCanvasGroupNoAdsBtn.alpha = 0.6f;
                mCanvasGroupNoAdsBtn.interactable = false;
                Advertising.RemoveAds();
            }
        }

        private void OnIAPPurchaseSuccess(IAPProduct pProduct)
        {
            // Other purchased products leave the ad state untouched.
            if (pProduct.Id == "com.minerix.game.dodgethelazers.noads")
            {
                DataManager.Instance.playerGroup.removedAds = true;
                mCanvasGroupNoAdsBtn.alpha = 0.6f;
                mCanvasGroupNoAdsBtn.interactable = false;
                Advertising.RemoveAds();
            }
        }

        void Refresh()
        {
            LevelData level = DataManager.Instance.levelGroup.GetHighestLevel();
            // Level ids are zero-based, so id 4 displays as 5; the bar fill takes the stored
            // progress value.
            mTxtCurrentLevel.text = (level.id + 1).ToString();
            mImgCurrentProgress.fillAmount = level.progress.Value;
        }

        private void OnBtnAllLevels_Pressed()
        {
            MainPanel.instance.ShowLevelsPanel();
        }

        private void OnBtnNoAds_Pressed()
        {
            // Success or restore arrives through the IAPManager events subscribed in Start.
            IAPManager.Instance.Purchase("com.minerix.game.dodgethelazers.noads");
        }

        private void OnBtnSettingPanel_Pressed()
        {
            MainPanel.instance.ShowSettingPanel();
        }

        private void OnBtnPlay_Pressed()
        {
            LevelController.Instance.Run(false);
        }

        void OnGameStateChanged(GameStateChangedEvent e)
        {

        }
        #endregion

        #region Override FX Functions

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
            bool wait = true;
            // Cancels all tweens on this object with completion callbacks run, so an interrupted
            // fade ends at its target alpha and frees its waiting coroutine.
            LeanTween.cancel(this.gameObject, true);

            LeanTween.value(this.gameObject, pFrom, pTo, 0.2f)
                     .setOnUpdate((float val) => this.canvasGroup.alpha = val)
                     .setOnComplete(() =>
                     {
                         this.canvasGroup.alpha = pTo;
                         wait = false;
                     });

            yield return new WaitUntil(() => !wait);
        }
        #endregion

        private void OnBtnRate_Pressed()
        {
            StoreReview.RequestRating();
        }
    }
}
