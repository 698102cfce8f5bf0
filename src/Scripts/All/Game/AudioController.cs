/*
 * Plays background music through a Koreographer-based music player, fires background bump effects
 * in time with the track, and plays short sound effects on a second source. Game state changes
 * arriving through EventDispatcher decide which track loads, whether it pauses or resumes, and set
 * the public ready flag. Each loaded Koreography is checked first for a "Bump" track, handled by
 * callback, and otherwise for a "Curve" track, whose precomputed event times LateUpdate walks by
 * index against playback time. Volume changes are LeanTween tweens on the source's GameObject, so
 * starting a fade cancels any tween still running on that object.
 */
using DALVILIO;
using SonicBloom.Koreo;
using Utilities.Common;

using Utilities.Inspector;
using Utilities.Pattern;
using System.Collections.Generic;
using UnityEngine;
using SonicBloom.Koreo.Players;

namespace DALVILIO {
    [RequireComponent (typeof (AudioSource))]
    public class AudioController : SimpleMusicPlayer {

        #region Constant
        /// <summary>
        /// Track event IDs that LoadKoreo looks for; when a Koreography has both, only the Bump
        /// track is used.
        /// </summary>
        const string BUMP = "Bump";
        const string CURVE = "Curve";
        #endregion

        #region Singleton
        private static AudioController mInstance;
        public static AudioController instance {
            get {
                // Lazy lookup: while no AudioController exists in the scene, every access searches
                // again and returns null.
                if (mInstance == null) {
                    mInstance = FindObjectOfType<AudioController> ();
                }
                return mInstance;
            }
        }
        #endregion

        #region SFX
        private GameManager mGameManager { get { return GameManager.Instance; } }
        private LevelController mLevelController { get { return LevelController.Instance; } }
        [Separator ("SFX")]
        public AudioSource fxSource;
        public AudioClip burstSound;
        public AudioClip rotationSound;
        public AudioClip completeSound;
        #endregion

        #region Music - Koreo
        /// <summary>
        /// Set true on entering PLAY; cleared for HOME, PAUSE, any other state, and when
        /// StopTracker's fade completes.
        /// </summary>
        public bool ready;
        public Koreography testKoreo;

        [SerializeField, ReadOnly]
        OneOffKoreoTracker mBumpTracker;
        [SerializeField, ReadOnly]
        CurveKoreoTracker mCurveTracker;
        AudioSource mAudioSource;
        Koreography mKoreo;

        /// <summary>
        /// Index into mCurveTracker.eventsTime of the next event not yet passed; reset by LoadKoreo
        /// and restored by PlayAtTime.
        /// </summary>
        int mAudioEventIndex;
        /// <summary>
        /// True only after a Koreography without a Bump track but with a Curve track was loaded.
        /// </summary>
        bool mIsCurveTrack;
        /// <summary>
        /// Time.time of the last curve-driven bump effect, used to allow at most one every 0.2 s.
        /// </summary>
        float mLastimeFX;
        #endregion

        #region Unity methods
        /// <summary>
        /// mAudioSource must be fetched before LoadHomeTracker, which sets its loop flag and fades
        /// it.
        /// </summary>
        void Start () {
            mAudioSource = GetComponent<AudioSource> ();
            EventDispatcher.JustAdd<GameStateChangedEvent> (OnGameStateChanged);
            EventDispatcher.JustAdd<LaserDestroyedEvent> (OnLaserDestroyed);
            EventDispatcher.JustAdd<PlayerDestroyedEvent> (OnPlayerDestroyed);
            EventDispatcher.JustAdd<GameConfigChangedEvent> (OnConfigChanged);
            LoadHomeTracker ();
        }

        /// <summary>
        /// Removes the same four handlers Start added, so the dispatcher stops calling into this
        /// destroyed object.
        /// </summary>
        void OnDestroy () {
            EventDispatcher.JustRemove<GameStateChangedEvent> (OnGameStateChanged);
            EventDispatcher.JustRemove<LaserDestroyedEvent> (OnLaserDestroyed);
            EventDispatcher.JustRemove<PlayerDestroyedEvent> (OnPlayerDestroyed);
            EventDispatcher.JustRemove<GameConfigChangedEvent> (OnConfigChanged);
        }

        void LateUpdate () {
            if (mKoreo == null || !mIsCurveTrack)
                return;

            float frequency = (float) mKoreo.GetLatestSampleTimeDelta () / mKoreo.SourceClip.frequency;
            // Advances at most one event per frame and only in PLAY. Example: events at 1.0 and
            // 1.05 s with source time 1.1 move the index 0→1 this frame and 1→2 the next.
            if (mGameManager.state == GameState.PLAY && mAudioEventIndex < mCurveTracker.eventsTime.Count && mAudioSource.time > mCurveTracker.eventsTime[mAudioEventIndex]) {
                mAudioEventIndex++;
                // The index still advances when the effect is skipped, so closely spaced events do
                // not queue up extra bumps.
                if (Time.time - mLastimeFX > .2f) {
                    BackgroundController.Instance.PlayBumpFX ();
                    mLastimeFX = Time.time;
                }
            }
        }
        #endregion

        #region Music Fuctions
        /// <summary>
        /// Home music loops and fades in from silence over 2 s.
        /// </summary>
        public void LoadHomeTracker () {

            mAudioSource.loop = true;
            FadeSound (mAudioSource, 0, 1, null, 2);
            LoadKoreo (LevelsCollection.instance.homeKoreo);
        }

        /// <summary>
        /// Level music plays once, fades in over 1 s, and is found through the level's musicId and
        /// that music's koreo entry.
        /// </summary>
        public void LoadPlayTracker (LevelDefinition pLevel) {
            mAudioSource.loop = false;
            FadeSound (mAudioSource, 0, 1, null, 1);

            MusicDefinition music = LevelsCollection.instance.GetMusic (pLevel.musicId);
            LoadKoreo (LevelsCollection.instance.GetKoreo (music.koreo));
        }

        private void LoadKoreo (Koreography pKoreo) {

            // Both resets happen before the early return, so reloading the same Koreography also
            // restarts event tracking from the beginning.
            mLastimeFX = 0;
            mAudioEventIndex = 0;

            // Same Koreography: only restart the song from sample 0 and keep the existing trackers
            // and their event lists.
            if (mKoreo != null && mKoreo == pKoreo) {
                LoadSong (mKoreo, 0, true);
                return;
            }

            mKoreo = pKoreo;
            LoadSong (mKoreo, 0, true);

            if (mKoreo.DoesTrackWithEventIDExist (BUMP)) {
                if (mBumpTracker != null) {
                    mBumpTracker.Clear ();
                }
                mBumpTracker = new OneOffKoreoTracker (mKoreo, BUMP);
                // Registers OnBumpResponsed under this GameObject's instance ID.
                mBumpTracker.RegisterEvent (gameObject.GetInstanceID (), OnBumpResponsed);
                mIsCurveTrack = false;

            } else if (mKoreo.DoesTrackWithEventIDExist (CURVE)) {
                if (mCurveTracker != null) {
                    mCurveTracker.Clear ();
                }
                mCurveTracker = new CurveKoreoTracker (mKoreo, CURVE);
                mIsCurveTrack = true;
            }
        }

        #endregion

        #region Koreo Events 

        /// <summary>
        /// Called for each Bump track event; the effect only shows during PLAY.
        /// </summary>
        private void OnBumpResponsed (KoreographyEvent koreoEvent) {
            if (mGameManager.state == GameState.PLAY)
                BackgroundController.Instance.PlayBumpFX ();
        }
        #endregion

        #region SFX Function

        /// <summary>
        /// Fades the music to 0, then clears ready and pauses; if the volume is already 0 this
        /// happens at once.
        /// </summary>
        public void StopTracker (float pFadeTime = 2) {
            FadeSound (mAudioSource, 0, () => {
                ready = false;
                Pause ();
            }, pFadeTime);
        }

        /// <summary>
        /// Curve mode reads the position straight from the AudioSource; bump mode asks Koreographer
        /// for the music sample time.
        /// </summary>
        public int GetCurrentSamepleTime () {
            if (mIsCurveTrack)
                return mAudioSource.timeSamples;
            return Koreographer.Instance.GetMusicSampleTime ();
        }

        public int GetAudioEventIndex () {
            return mAudioEventIndex;
        }

        /// <summary>
        /// Restoring a sample time and event index saved from GetCurrentSamepleTime and
        /// GetAudioEventIndex puts playback and curve tracking back in step.
        /// </summary>
        public void PlayAtTime (int pSampleTime, int pAudioEventIndex) {
            LoadSong (mKoreo, pSampleTime, true);
            mAudioEventIndex = pAudioEventIndex;
        }

        public void PlayCompleteSFX_Phase1 () {
            fxSource.volume = 1;
            // The effects source ramps from 0 to full volume over 2 s while the rotation clip
            // plays.
            FadeSound (fxSource, 0, 1, null, 2);
            fxSource.PlayOneShot (rotationSound);
        }

        public void PlayCompleteSFX_Phase2 () {
            fxSource.PlayOneShot (completeSound);
        }

        public void PlayBurstSFX () {
            fxSource.PlayOneShot (burstSound);
        }

        /// <summary>
        /// Returns the tracker's own list, so changes by the caller affect this controller's
        /// tracking.
        /// </summary>
        public List<float> GetEventsTime () {
            if (mIsCurveTrack)
                return mCurveTracker.eventsTime;
            return mBumpTracker.eventsTime;
        }

        #endregion

        #region Event Response
        private void OnPlayerDestroyed (PlayerDestroyedEvent e) {
            fxSource.PlayOneShot (burstSound);
        }
        private void OnLaserDestroyed (LaserDestroyedEvent e) {
            fxSource.PlayOneShot (burstSound);
        }

        #endregion

        #region Fade Functions
        /// <summary>
        /// Fades from the current volume. If already at the target, it completes at once without
        /// cancelling running tweens.
        /// </summary>
        private void FadeSound (AudioSource pSource, float pTo, System.Action pComlete = null, float pTime = 2) {
            if (pSource.volume == pTo) {
                pComlete.Raise ();
                return;
            }

            LeanTween.cancel (pSource.gameObject);
            LeanTween.value (pSource.gameObject,
                pSource.volume,
                pTo,
                pTime)
                .setOnUpdate ((float val) => {
                    pSource.volume = val;
                })
                .setOnComplete (() => {
                    pComlete.Raise ();
                });
        }

        private void FadeSound (AudioSource pSource, float pFrom, float pTo, System.Action pComlete = null, float pTime = 2) {

            // Snapping to pFrom first makes the tween always start there, whatever the volume was.
            pSource.volume = pFrom;
            LeanTween.cancel (pSource.gameObject);
            LeanTween.value (pSource.gameObject,
                pSource.volume,
                pTo,
                pTime)
                .setOnUpdate ((float val) => {
                    pSource.volume = val;
                })
                .setOnComplete (() => {
                    pComlete.Raise ();
                });
        }
        #endregion

        #region Events
        private void OnGameStateChanged (GameStateChangedEvent e) {

            if (e.curState == GameState.HOME) {
                LoadHomeTracker ();
                ready = false;
            } else if (e.curState == GameState.PLAY) {
                // Coming back from PAUSE resumes at the current position; from any other state the
                // level track reloads from the start.
                if (e.preState != GameState.PAUSE)
                    LoadPlayTracker (mLevelController.levelDefinition);
                else
                    Play ();
                ready = true;
            } else if (e.curState == GameState.PAUSE) {
                Pause ();
                ready = false;
            } else {
                // Every state other than HOME, PLAY and PAUSE fades the music out over 2 s.
                StopTracker (2);
                ready = false;
            }
        }

        void OnConfigChanged (GameConfigChangedEvent e) {
            // Muting leaves volume and playback position untouched, so re-enabling resumes audibly
            // where the music is.
            mAudioSource.mute = !DataManager.Instance.configGroup.enableMusic;
            fxSource.mute = !DataManager.Instance.configGroup.enableSfx;
        }
        #endregion
    }
}
