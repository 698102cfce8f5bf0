/*
 * Shows the game-over screen. On enable it displays the percentage reached and, when
 * LevelController allows a revive, offers a continue button with an 8-second countdown; after that
 * it falls back to restart and home buttons plus an interstitial ad. Pressing continue requests a
 * rewarded ad and revives only if the ad finishes while the game is still in GAMEOVER; a failed or
 * skipped ad returns home. Show and hide fade the canvas group alpha over 0.2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using EasyMobile;
using Utilities.Common;
using Utilities.Components;
using Utilities.Pattern;
using Utilities.Pattern.UI;
using Utilities.Unity;
using DALVILIO;
using UnityEngine;
using UnityEngine.UI;

namespace DALVILIO
{
    public class GameoverPanel : PanelController
    {
        [SerializeField]
        private TMPro.TextMeshProUGUI mTxtState;
        [SerializeField]
        private TMPro.TextMeshProUGUI mTxtProgress;

        [SerializeField]
        private SimpleTMPButton mBtnRestart;
        [SerializeField]
        private SimpleTMPButton mBtnBackHome;

        [SerializeField]
        private SimpleTMPButton mBtnContinue;
        [SerializeField]
        private Image mImgContinueCountdown;

        [SerializeField]
        private CanvasGroup mGroupContinueButton;

        private List<GlowingSprite> mGlowingSprites;

        private GameManager mGameManager
        {
            get
            {
                return GameManager.Instance;
            }
        }

        private DataManager mDataManager
        {
            get
            {
                return DataManager.Instance;
            }
        }

        private LevelController LevelController
        {
            get
            {
                return LevelController.Instance;
            }
        }

        #region Override MonoBehaviours

        private void Start()
        {
            mBtnRestart.onClick.AddListener(this.BtnRestart_Pressed);
            mBtnBackHome.onClick.AddListener(this.BtnBackHome_Pressed);
            mBtnContinue.onClick.AddListener(this.BtnRevive_Pressed);

            // A completed rewarded ad from any placement also revives, through
            // RewardedAdCompletedHandler, while the state is GAMEOVER.
            Advertising.RewardedAdCompleted += this.RewardedAdCompletedHandler;
            Advertising.RewardedAdSkipped += this.RewardedAdSkippedHandler;
        }

        private void OnDestroy()
        {
            Advertising.RewardedAdCompleted -= this.RewardedAdCompletedHandler;
            Advertising.RewardedAdSkipped -= this.RewardedAdSkippedHandler;
        }
        void OnEnable()
        {
            mTxtState.text = "GAMEOVER";
            // Once the music has fully played (progress exactly 1), the level progress is shown
            // instead; otherwise music progress 0.42 shows 42%.
            if (LevelController.musicProgress == 1)
            {
                mTxtProgress.text = Mathf.RoundToInt(LevelController.levelProgress * 100) + "%";
            }
            else
            {
                mTxtProgress.text = Mathf.RoundToInt(LevelController.musicProgress * 100) + "%";
            }


            // Scales are reset to one before Bubble so a panel shown again does not start from a
            // leftover scale.
            mTxtProgress.transform.localScale = Vector3.one;
            mTxtState.transform.localScale = Vector3.one;
            mTxtProgress.transform.Bubble(1);
            mTxtState.transform.Bubble(1);


            // With a revive available, only the continue button is visible at first.
            if (LevelController.CanRevive())
            {
                mBtnContinue.gameObject.SetActive(true);
                mBtnRestart.gameObject.SetActive(false);
                mBtnBackHome.gameObject.SetActive(false);
                mGroupContinueButton.interactable = true;
                mGroupContinueButton.alpha = 1;

                // The countdown fill drains from 1 to 0 over 8 seconds. When it ends, continue
                // becomes non-interactable and fades to 0.6 alpha in 0.3 seconds, restart and home
                // appear, and an interstitial is shown.
                LeanTween.value(mImgContinueCountdown.gameObject, 1, 0, 8f)
                    .setOnUpdate((float val) => mImgContinueCountdown.fillAmount = val)
                    .setOnComplete(() =>
                    {
                        mGroupContinueButton.interactable = false;
                        // Tweened on the countdown image's object, so cancelling that object also
                        // stops this fade.
                        LeanTween.value(mImgContinueCountdown.gameObject, 1, 0.6f, 0.3f)
                                 .setOnUpdate((float val) => mGroupContinueButton.alpha = val);
                        mBtnRestart.gameObject.SetActive(true);
                        mBtnBackHome.gameObject.SetActive(true);
                        AdManager.Instance.ShowInter();
                    }
                    );


                // Skips the no-revive setup below.
                return;

            }
            // With no revive, restart and home show at once along with the interstitial, and
            // continue stays dimmed and inert.
            mBtnContinue.gameObject.SetActive(false);
            mBtnRestart.gameObject.SetActive(true);
            mBtnBackHome.gameObject.SetActive(true);
            AdManager.Instance.ShowInter();

            mImgContinueCountdown.fillAmount = 0;
            mGroupContinueButton.interactable = false;
            mGroupContinueButton.alpha = 0.6f;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Stops the countdown so its completion callback cannot show buttons or an ad after
            // the panel is hidden.
            LeanTween.cancel(mImgContinueCountdown.gameObject);
        }

        #endregion


        #region implemented abstract members of PanelController

        protected override void AfterShowing()
        {
            base.AfterShowing();
        }

        protected override void BeforeHiding()
        {
            base.BeforeHiding();
        }


        internal override void Init()
        {
            // Caches the glowing children; Init(Color[]) tints them only after this has run.
            mGlowingSprites = this.gameObject.FindComponentsInChildren<GlowingSprite>();
        }
        internal void Init(Color[] pColors)
        {
            if (mGlowingSprites != null)
            {
                foreach (var sprite in mGlowingSprites)
                {
                    // Uses the midpoint of the first two colors, so pColors needs at least two
                    // entries.
                    sprite.GetImage().color = Color.Lerp(pColors[0], pColors[1], 0.5f);
                }
            }
        }
        #endregion

        #region listerners
        private void BtnRestart_Pressed()
        {
            LevelController.StartCurrentLevel();
        }

        private void BtnRevive_Pressed()
        {
            // Stopping the countdown first keeps its completion from showing the fallback buttons
            // and an interstitial while the rewarded ad plays.
            LeanTween.cancel(mImgContinueCountdown.gameObject);
            mImgContinueCountdown.fillAmount = 0;
            AdManager.Instance.ShowRewardedAds((result) =>
            {
                // Finished revives only if the state is still GAMEOVER; Failed, Skipped and any
                // other result go back home.
                switch (result)
                {
                    case ShowResult.Failed:
                        LevelController.BackHome();
                        break;
                    case ShowResult.Skipped:
                        LevelController.BackHome();
                        break;
                    case ShowResult.Finished:
                        if (GameManager.Instance.state == GameState.GAMEOVER)
                        {
                            LevelController.Revive();
                        }
                        break;
                    default:
                        {
                            LevelController.BackHome();

                        }
                        break;
                }
            });
        }

        private void RewardedAdSkippedHandler(RewardedAdNetwork arg1, AdPlacement arg2)
        {
            // nothing
        }

        private void RewardedAdCompletedHandler(RewardedAdNetwork arg1, AdPlacement arg2)
        {
            if (GameManager.Instance.state == GameState.GAMEOVER)
            {
                LevelController.Revive();
            }
        }

        private void BtnBackHome_Pressed()
        {
            LevelController.BackHome();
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
            // Cancels every tween on this object with completion callbacks run, so an interrupted
            // fade sets its end alpha and releases its waiting coroutine.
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
    }
}
