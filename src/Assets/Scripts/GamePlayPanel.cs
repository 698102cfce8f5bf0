/*
 * Drives the in-game display: it listens to LevelController callbacks and game state events to
 * update a percentage label and a fill bar. When a level is initialized it fills in the level and
 * song labels, and when a level ends it fades in a completion message. Two flags tie this to the
 * panel's show cycle: BeforeShowing sets up the level only if no setup has run since the last
 * completion, and AfterShowing plays the level-name intro once per level. Show and hide fade the
 * canvas group alpha over 0.2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using DALVILIO;
using Utilities.Common;
using Utilities.Components;
using Utilities.Pattern;
using Utilities.Pattern.UI;
using UnityEngine;
using UnityEngine.UI;

namespace DALVILIO
{
    public class GamePlayPanel : PanelController
    {
        [SerializeField]
        private Text mTxtLevel;
        [SerializeField]
        private TMPro.TextMeshProUGUI mTxtLevelProgress;
        [SerializeField]
        private AnimationCurve mLevelNameAnim;

        [SerializeField]
        private Image mImgProcess;

        [SerializeField]
        private Text mTxtComplete;

        [SerializeField]
        private TMPro.TextMeshProUGUI mTxtSong;

        /// <summary>
        /// Cached in Init and tinted per level in InitLevel; the tint step is skipped while this is
        /// still null.
        /// </summary>
        private List<GlowingSprite> mGlowingSprites;

        [SerializeField]
        private Toggle mTogGod;
        [SerializeField]
        private Toggle mTogNoCollider;
        [SerializeField]
        private Toggle mTogUnlimitedRevive;

        /// <summary>
        /// LeanTween id of the current show or hide fade, so a new fade cancels only that tween.
        /// </summary>
        int mTransitionId;
        int mBubbleId;

        bool mInitialized;
        /// <summary>
        /// True once the intro has played for the current level; InitLevel and OnLevelCompleted
        /// reset it.
        /// </summary>
        bool mShowedInfo;

        /// <summary>
        /// True while the labels and colors match the current level; cleared on completion so the
        /// next show rebuilds them.
        /// </summary>
        bool mInitLevel;

        #region Override MonoBehavior
        void Start()
        {
            EventDispatcher.JustAdd<GameStateChangedEvent>(this.OnGameStateChanged);
            LevelController.Instance.onLevelProgressChanged += OnLevelProgressChanged;
            LevelController.Instance.onMusicProgressChanged += OnMusicProgressChanged;
            LevelController.Instance.onLevelCompleted += OnLevelCompleted;
            LevelController.Instance.onLevelInitialized += OnLevelInitialized;

            // The three toggles are destroyed when the panel starts.
            Destroy(mTogGod.gameObject);
            Destroy(mTogNoCollider.gameObject);
            Destroy(mTogUnlimitedRevive.gameObject);
        }

        private void OnDestroy()
        {
            EventDispatcher.JustRemove<GameStateChangedEvent>(this.OnGameStateChanged);
            LevelController.Instance.onLevelProgressChanged -= OnLevelProgressChanged;
            LevelController.Instance.onMusicProgressChanged -= OnMusicProgressChanged;
            LevelController.Instance.onLevelCompleted -= OnLevelCompleted;
            LevelController.Instance.onLevelInitialized -= OnLevelInitialized;
        }

        private void OnGameStateChanged(GameStateChangedEvent e)
        {
            if (e.curState == GameState.PLAY)
            {
                // Entering PLAY, including after a pause, resyncs the label and bar with the
                // current music progress; for example 0.42 shows 42%.
                mTxtLevelProgress.text = Mathf.RoundToInt(LevelController.Instance.musicProgress * 100) + "%";
                mImgProcess.fillAmount = LevelController.Instance.musicProgress;
            }


        }

        void OnEnable()
        {
            mTxtComplete.SetActive(false);

        }
        #endregion

        #region Override PanelController
        /// <summary>
        /// Resets the readouts to zero and hides the intro labels until ShowLevelInfo activates
        /// them.
        /// </summary>
        internal override void Init()
        {
            mTxtLevelProgress.text = "0%";
            mImgProcess.fillAmount = 0;

            mGlowingSprites = this.gameObject.FindComponentsInChildren<GlowingSprite>();
            mInitialized = true;

            this.mTxtLevel.SetActive(false);
            this.mTxtSong.SetActive(false);

        }
        #endregion

        #region event

        private void OnLevelInitialized()
        {
            InitLevel();
        }

        private void OnLevelCompleted()
        {
            // The completion text appears only if the panel is active, but the flags reset either
            // way so the next level is rebuilt and introduced again.
            if (this.gameObject.activeSelf)
            {
                ShowCompleteText();
            }
            mInitLevel = false;
            mShowedInfo = false;
        }
        #endregion

        #region Complete Stuff
        void ShowCompleteText()
        {
            mTxtComplete.SetActive(true);
            // Level ids are zero-based, so id 0 is shown as 1.
            mTxtComplete.text = "完成关卡 " + (LevelController.Instance.levelDefinition.id + 1);
            // Over 2.5 seconds the text alpha follows mLevelNameAnim evaluated from 0 to 1, and
            // the text is hidden when the tween finishes.
            LeanTween.value(0, 1, 2.5f).setOnUpdate(
                (float val) =>
                {
                    mTxtComplete.color = new Color(mTxtComplete.color.r,
                                                    mTxtComplete.color.g,
                                                    mTxtComplete.color.b,
                                                    mLevelNameAnim.Evaluate(val));
                }
            ).setOnComplete(() =>
            {
                mTxtComplete.SetActive(false);
            });
        }
        #endregion
        #region Init Stuff
        void InitLevel()
        {
            var colors = LevelController.Instance.GetColors();
            var level = LevelController.Instance.level;
            var music = LevelsCollection.instance.GetMusic(level.baseData.musicId);
            mTxtLevel.text = "关卡 " + (level.id + 1);
            // Rich-text size tags put the song name at 100, with the artist on a second line at 80
            // only when an artist is set.
            if (string.IsNullOrEmpty(music.artist))
            {
                mTxtSong.text = "<size=100>" + music.name + "</size>";
            }
            else
            {
                mTxtSong.text = "<size=100>" + music.name + "</size>\n<size=80>" + music.artist + "</size>";
            }

            // change colors
            if (mGlowingSprites != null)
            {
                foreach (var sprite in mGlowingSprites)
                {
                    // Each glowing sprite gets the midpoint of the first two level colors, so
                    // GetColors must return at least two.
                    sprite.GetImage().color = Color.Lerp(colors[0], colors[1], 0.5f);
                }
            }

            mInitLevel = true;
            mShowedInfo = false;
        }



        #endregion
        #region Display Stuff

        void OnLevelProgressChanged(float pProgress)
        {
            // The scale is reset and any running tween on the bar's parent is cancelled before
            // Bubble, so rapid progress calls start from normal scale instead of stacking.
            mImgProcess.transform.parent.localScale = Vector3.one;
            LeanTween.cancel(mImgProcess.transform.parent.gameObject);
            mImgProcess.transform.parent.transform.Bubble(0.25f);
        }

        void OnMusicProgressChanged(float pProgress)
        {
            mTxtLevelProgress.transform.localScale = Vector3.one;
            // Expects progress in 0..1: it is shown as a rounded percent and used directly as the
            // fill amount.
            mTxtLevelProgress.text = Mathf.RoundToInt(pProgress * 100) + "%";
            mImgProcess.fillAmount = pProgress;
        }


        #endregion Display Stuff

        #region FX
        protected override IEnumerator IE_ShowFX()
        {
            yield return CoroutineUtil.StartCoroutine(IEFade(0, 1));
        }

        protected override IEnumerator IE_HideFX()
        {
            yield return CoroutineUtil.StartCoroutine(IEFade(1, 0));
        }


        /// <summary>
        /// Cancels the previous fade by id, tweens the canvas alpha over 0.2 seconds, and yields
        /// until the completion callback sets the exact end value and clears the wait flag.
        /// </summary>
        IEnumerator IEFade(float pFrom, float pTo)
        {
            bool wait = true;
            LeanTween.cancel(mTransitionId);
            mTransitionId = LeanTween.value(this.gameObject, pFrom, pTo, 0.2f)
                          .setOnUpdate((float val) => this.canvasGroup.alpha = val)
                          .setOnComplete(() =>
                          {
                              this.canvasGroup.alpha = pTo;
                              wait = false;
                          }).id;

            yield return new WaitUntil(() => !wait);
        }

        void ShowLevelInfo()
        {


            // The level label and the song label each fade in and out over 3.5 seconds along
            // mLevelNameAnim. The song label starts 0.5 seconds later, and each label is activated
            // on start and hidden on completion.
            LeanTween.value(0, 1, 3.5f)
                     .setOnStart(() => this.mTxtLevel.SetActive(true))
                     .setOnUpdate((float val) =>
                     {
                         mTxtLevel.color = new Color(mTxtLevel.color.r,
                                                     mTxtLevel.color.g,
                                                     mTxtLevel.color.b,
                                                     mLevelNameAnim.Evaluate(val));
                     })
                     .setOnComplete(() => this.mTxtLevel.SetActive(false));

            LeanTween.value(0, 1, 3.5f)
                    .setDelay(0.5f)
                     .setOnStart(() => this.mTxtSong.SetActive(true))
                     .setOnUpdate((float val) =>
                     {
                         mTxtSong.alpha = mLevelNameAnim.Evaluate(val);
                     })
                     .setOnComplete(() => this.mTxtSong.SetActive(false));
        }
        #endregion

        #region override animations
        protected override void BeforeShowing()
        {
            base.BeforeShowing();
            // Builds the level display here if no InitLevel has run since the last completion.
            if (!mInitLevel)
            {
                InitLevel();
            }

        }
        protected override void AfterShowing()
        {
            base.AfterShowing();
            // The intro plays after the panel is fully shown, once per level.
            if (!mShowedInfo)
            {
                this.ShowLevelInfo();
                mShowedInfo = true;
            }

        }
        #endregion
    }
}
