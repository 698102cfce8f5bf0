/*
 * Runs one music-synced level. Run turns the audio controller's event times into trigger times,
 * and Update advances an elapsed-time clock against them. Each trigger lets SpawnLaser emit the
 * next ray of the current wave from one of three laser pools. Waves come from a weighted pick over
 * the level definition. Every spawn stores a snapshot of indices, clock and audio position, and
 * Revive resumes from the newest snapshot. Laser destroyed/hide events raise the highest reached
 * trigger index, which is the level progress. After the last trigger plus half the move time, the
 * level completes, saves, and advances or shows the complete state. Init must run before Run,
 * because it creates the pools and the player instance.
 */
using System;
using System.Collections.Generic;
using Utilities.Common;
using Utilities.Pattern;
using Utilities.Inspector;
using Utilities;
using EasyMobile;
using TMPro;
using UnityEngine;
using SonicBloom.Koreo;

namespace DALVILIO
{
    public class LevelController : NB_Singleton<LevelController>
    {
        private GameManager GameManager => GameManager.Instance;
        private DataManager DataManager => DataManager.Instance;

        /// <summary>
        /// InitLevel overwrites this with the chosen level's baseData, so the serialized value only
        /// matters until the first level is initialized.
        /// </summary>
        [SerializeField] private LevelDefinition mDefinition;
        [SerializeField] private LaserRoutine mTinyLaserPrefab;
        [SerializeField] private LaserRoutine mWallLaserPrefab;
        [SerializeField] private LaserRoutine mHoleLaserPrefab;
        [SerializeField] private PlayerController mPlayerController;

        [SerializeField] private BackgroundController mBackgroundController;
        /// <summary>
        /// InitLevel replaces all three colors from a random color group: the first, last and
        /// middle entries. The middle color is the one given to "dead" rays.
        /// </summary>
        [SerializeField, Separator("Data")] private Color mColorBall1;
        [SerializeField] private Color mColorBall2;
        [SerializeField] private Color mMiddleColor;

        public Action onLevelInitialized;
        public Action onLevelCompleted;

        /// <summary>
        /// Both callbacks receive a fraction between 0 and 1, computed by levelProgress and
        /// musicProgress.
        /// </summary>
        public Action<float> onLevelProgressChanged;
        public Action<float> onMusicProgressChanged;

        /// <summary>
        /// Used with Random.Range(int, int), whose upper bound is exclusive, so magnitudes run from
        /// 40 to 129 degrees before a random sign is applied.
        /// </summary>
        private static readonly int[] LASER_TINY_ANGLE_RANGE = new int[] { 40, 130 };
        private static readonly int[] LASER_WALL_ANGLE_RANGE = new int[] { 40, 130 };
        private static readonly int[] LASER_HOLE_ANGLE_RANGE = new int[] { 40, 130 };
        private const float MAX_INCREASED_SPEED_RATE = 15;

        private CustomPool<LaserRoutine> mTinyLasersPool;
        private CustomPool<LaserRoutine> mWallLasersPool;
        private CustomPool<LaserRoutine> mHoleLasersPool;

        public LevelData level { get { return mLevel; } }
        public LevelDefinition levelDefinition { get { return mLevel.baseData; } }
        /// <summary>
        /// Counts lasers currently taken out of the three pools and not yet released.
        /// </summary>
        public int totalActiveLazers { get { return mTinyLasersPool.activeList.Count + mWallLasersPool.activeList.Count + mHoleLasersPool.activeList.Count; } }
        /// <summary>
        /// Uses the highest trigger index reached by a destroyed or hidden laser. For example, 12
        /// of 40 triggers gives 0.3. With no triggers it returns 0 instead of dividing by zero.
        /// </summary>
        public float levelProgress { get { if (mTriggersTime.Count == 0) return 0; else return mHighestIndex * 1.0f / mTriggersTime.Count; } }
        /// <summary>
        /// Counts triggers already fired. It therefore runs ahead of levelProgress, which only
        /// moves when lasers are destroyed or hidden.
        /// </summary>
        public float musicProgress { get { if (mTriggersTime.Count == 0) return 0; else return mSpawnTriggerIndex * 1.0f / mTriggersTime.Count; } }

        private LevelData mLevel;
        private List<float> mTriggersTime = new List<float>();
        private bool mRun = false;
        private float mElapsedTime = 0;
        /// <summary>
        /// Only ever raised by the laser events. Completion sets it to the trigger count, which
        /// makes levelProgress exactly 1.
        /// </summary>
        private int mHighestIndex;
        /// <summary>
        /// Index of the next trigger to fire. It also equals the number of triggers fired so far.
        /// </summary>
        private int mSpawnTriggerIndex;
        private int mCurrentRayType;
        private int mTotalRayOfWave;
        private int mDirection;
        private float mLastSpawnTime;
        private int mSpawnedRayOfWave;
        /// <summary>
        /// While true, SpawnLaser spawns nothing. StartNewWave sets it and clears it either at once
        /// or after a timed pause.
        /// </summary>
        private bool mResting;
        /// <summary>
        /// Set by Run, so the first wave after starting or reviving skips the normal waveInterval
        /// pause.
        /// </summary>
        private bool mFirstWave;
        private int mPreTriggerIndex;
        private bool mRevived;
        private bool mJustRevived;
        private bool mActiveRotation;
        /// <summary>
        /// Keeps at most the last five spawn snapshots. Revive uses only the newest one.
        /// </summary>
        private List<SpawnHistory> mSpawnHistory;
        private int mLastTotalRay;
        /// <summary>
        /// After a dead ray, the next eligible ray clears this flag instead of rolling, so two dead
        /// rays never follow each other.
        /// </summary>
        private bool mJustSpawnedDeadRay;

        #region Mono Behaviour

        private void Start()
        {
        }

        private void OnDestroy()
        {

        }

        /// <summary>
        /// Subscriptions are paired with removals in OnDisable, so a disabled controller receives
        /// none of these events.
        /// </summary>
        private void OnEnable()
        {
            EventDispatcher.JustAdd<GameStateChangedEvent>(OnGameStateChanged);
            EventDispatcher.JustAdd<PlayerDestroyedEvent>(OnPlayerDestroyed);
            EventDispatcher.JustAdd<LaserDestroyedEvent>(OnLaserDestroyed);
            EventDispatcher.JustAdd<LaserHideEvent>(OnLaserHide);
        }

        float ddTimer = 0;
        private void OnDisable()
        {
            EventDispatcher.JustRemove<GameStateChangedEvent>(OnGameStateChanged);
            EventDispatcher.JustRemove<PlayerDestroyedEvent>(OnPlayerDestroyed);
            EventDispatcher.JustRemove<LaserDestroyedEvent>(OnLaserDestroyed);
            EventDispatcher.JustRemove<LaserHideEvent>(OnLaserHide);
        }

        /// <summary>
        /// At most one trigger fires per frame. If several trigger times pass within one frame, the
        /// rest fire on the following frames.
        /// </summary>
        void Update()
        {
            if (NB_Singleton<GameManager>.Instance.state != GameState.PAUSE && mRun)
            {
                mElapsedTime += Time.deltaTime;


                if (mSpawnTriggerIndex < mTriggersTime.Count && mElapsedTime >= mTriggersTime[mSpawnTriggerIndex])
                {
                    mSpawnTriggerIndex++;

                    this.onMusicProgressChanged.Raise(musicProgress);

                    // The trigger is consumed even when SpawnLaser declines to spawn (resting, too
                    // soon, or wave full). In that case the trigger may only start a new wave.
                    SpawnLaser(mCurrentRayType);
                }
                else if (mSpawnTriggerIndex >= mTriggersTime.Count && mElapsedTime > mTriggersTime[mTriggersTime.Count - 1] + (mDefinition.moveTime / 2f))
                {
                    // Completion waits until half the move time after the last trigger time.
                    // Setting the highest index to the fired count makes the reported progress 1.
                    mHighestIndex = mSpawnTriggerIndex;
                    mRun = false;

                    mLevel.progress.Value = levelProgress;
                    this.onLevelProgressChanged.Raise(levelProgress);
                    this.onMusicProgressChanged.Raise(musicProgress);

                    ReleaseLasers();
                    mBackgroundController.StopBgFX();
                    this.onLevelCompleted.Raise();
                    AudioController.instance.StopTracker();
                    AudioController.instance.PlayCompleteSFX_Phase1();
                    // Emptying the history makes Revive return early for a finished level.
                    mSpawnHistory.Clear();

                    mPlayerController.Active(false);

                    // The rest of completion runs in the callback passed to the player's Complete
                    // call.
                    mPlayerController.Complete(delegate
                    {
                        // Reported score is the 1-based level number.
                        NB_Singleton<GameManager>.Instance.ReportScore(mLevel.id + 1);
                        mBackgroundController.PlayIlluminateFX();
                        GameManager.SetState(GameState.LOADING);

                        // Must be read before completed is set below. GetHighestLevel returns the
                        // first uncompleted level, so once this level is marked completed it would
                        // no longer match.
                        bool isHighestLevel = mLevel.IsHighestLevel();

                        // Incremented before ShowCompleteAds, which tests this counter modulo 3.
                        DataManager.playerGroup.playCounter++;



                        mLevel.completed.Value = true;

                        DataManager.Save(immediately: true);

                        ShowCompleteAds();

                        mBackgroundController.PlayCompleteFX(mColorBall1, mColorBall2);

                        // Finishing the frontier level moves straight on to the next one.
                        // Replaying an earlier level ends in the COMPLETE state instead.
                        if (isHighestLevel)
                        {
                            StartNextLevel();
                        }
                        else
                        {
                            GameManager.SetState(GameState.COMPLETE);
                        }

                        AudioController.instance.PlayCompleteSFX_Phase2();
                    });

                }


            }
        }

        /// <summary>
        /// Level ids 0 to 3 never show an ad. Later levels show an interstitial when playCounter is
        /// a multiple of 3 (e.g. 6 yes, 7 no), unless ads were removed.
        /// </summary>
        private void ShowCompleteAds()
        {
            if (mLevel.id <= 3)
                return;


            var playerGroup = DataManager.playerGroup;

            if (!playerGroup.removedAds && playerGroup.playCounter % 3 == 0)
            {
                AdManager.Instance.ShowInter();
            }
        }

        /// <summary>
        /// Each pool is created once, with one initial instance parented to this transform. The
        /// player is instantiated from the prefab on the first call and reused afterwards. Finally
        /// the highest uncompleted level is loaded.
        /// </summary>
        public void Init()
        {
            if (mTinyLasersPool == null)
            {
                mTinyLasersPool = new CustomPool<LaserRoutine>(mTinyLaserPrefab, 1, transform);
                mTinyLasersPool.pushToLastSibling = true;
            }

            if (mWallLasersPool == null)
            {
                mWallLasersPool = new CustomPool<LaserRoutine>(mWallLaserPrefab, 1, transform);
                mWallLasersPool.pushToLastSibling = true;
            }

            if (mHoleLasersPool == null)
            {
                mHoleLasersPool = new CustomPool<LaserRoutine>(mHoleLaserPrefab, 1, transform);
                mHoleLasersPool.pushToLastSibling = true;
            }

            if (mPlayerController.gameObject.IsPrefab())
            {
                mPlayerController = Instantiate(mPlayerController, transform);
            }

            mPlayerController.SetActive(true);

            InitHighestLevel();
        }

        /// <summary>
        /// A fresh run rebuilds the trigger list and resets progress. A revived run restores
        /// indices, clock and audio position from the newest spawn snapshot.
        /// </summary>
        public void Run(bool pRevived = false)
        {
            mRevived = pRevived;
            GameManager.SetState(GameState.PLAY);

            if (!pRevived)
            {
                mTriggersTime = new List<float>();
                float minTime = 0;
                List<float> eventsTime = AudioController.instance.GetEventsTime();
                for (int i = 0; i < eventsTime.Count; i++)
                {
                    // An event is kept when its time minus half the move time is positive and
                    // below length plus the first event's shifted time. For example, with moveTime
                    // 2, length 60 and a first event at 3 (minTime 2): an event at 0.5 is dropped,
                    // 61 is kept, and 63 is dropped. The stored value is the unshifted event time.
                    float time = eventsTime[i] - (mDefinition.moveTime / 2f);

                    if (i == 0) minTime = time;

                    if (time > 0 && time < mLevel.baseData.length + minTime)
                    {
                        Debug.Log(eventsTime[i]);
                        mTriggersTime.Add(eventsTime[i]);
                    }
                }

                mHighestIndex = 0;
                mSpawnTriggerIndex = 0;
                mElapsedTime = 0;

                mSpawnHistory = new List<SpawnHistory>();
            }
            else
            {
                // The snapshot was taken just before a spawn, so play resumes at that spawn's
                // trigger, clock and audio sample.
                mHighestIndex = mSpawnHistory[mSpawnHistory.Count - 1].highestIndex;
                mSpawnTriggerIndex = mSpawnHistory[mSpawnHistory.Count - 1].spawnTriggerIndex;
                mElapsedTime = mSpawnHistory[mSpawnHistory.Count - 1].elapsedTime;

                AudioController.instance.PlayAtTime(mSpawnHistory[mSpawnHistory.Count - 1].sampleRate, mSpawnHistory[mSpawnHistory.Count - 1].audioEventIndex);
                // Snapshots from before the revive are discarded.
                mSpawnHistory = new List<SpawnHistory>();

                // With both counters at zero, the first trigger after resuming spawns nothing and
                // calls StartNewWave. Because mFirstWave and mJustRevived are set, that wave waits
                // 2.25 seconds before spawning.
                mSpawnedRayOfWave = 0;
                mTotalRayOfWave = 0;
                mJustRevived = true;
            }

            this.onLevelProgressChanged.Raise(levelProgress);
            this.onMusicProgressChanged.Raise(musicProgress);
            mResting = false;

            mPlayerController.Stay();
            mRun = true;
            mFirstWave = true;
        }

        public void StartCurrentLevel()
        {
            StartAtLevel(mLevel);
        }

        /// <summary>
        /// When no level has a larger id, the current level is reinitialized and the game returns
        /// home instead of running.
        /// </summary>
        public void StartNextLevel()
        {
            LevelData nextLevel = mLevel.GetNextLevel();
            if (nextLevel != null)
            {
                StartAtLevel(nextLevel);
            }
            else
            {
                InitLevel(mLevel);
                GameManager.SetState(GameState.LOADING);

                mPlayerController.Respawn(delegate
                {
                    mPlayerController.Ready();
                    GameManager.SetState(GameState.HOME);
                });
            }
        }

        /// <summary>
        /// Run starts only from the callback passed to the player's Respawn call.
        /// </summary>
        public void StartAtLevel(LevelData pLevel)
        {
            InitLevel(pLevel);
            GameManager.SetState(GameState.LOADING);

            mPlayerController.Respawn(delegate
            {
                mPlayerController.Ready();
                Run();
            });
        }

        /// <summary>
        /// Lasers are released and the highest uncompleted level is reloaded before returning to
        /// the HOME state.
        /// </summary>
        public void BackHome(bool pCompletedLevel = false)
        {
            ReleaseLasers();
            InitHighestLevel();

            GameManager.SetState(GameState.LOADING);
            mPlayerController.Respawn(delegate
            {
                mPlayerController.Ready();
                GameManager.SetState(GameState.HOME);
            });
        }

        public Color[] GetColors()
        {
            return new Color[] { mColorBall1, mColorBall2, mMiddleColor };
        }

        /// <summary>
        /// Does nothing without a spawn snapshot. This is the case before any spawn and after
        /// completion.
        /// </summary>
        public void Revive()
        {
            if (mSpawnHistory == null || mSpawnHistory.Count == 0)
                return;

            mPlayerController.Init(this.mColorBall1, this.mColorBall2);
            GameManager.SetState(GameState.LOADING);
            mPlayerController.Respawn(delegate
            {
                mPlayerController.Ready();
                Run(pRevived: true);
                this.onLevelProgressChanged.Raise(levelProgress);
            });
        }

        #endregion

        #region Laser

        /// <summary>
        /// A ray spawns only when all three hold: not resting, more than rayInterval seconds of
        /// Time.time since the last spawn, and the wave not yet full. Whether or not a ray spawned,
        /// a full wave starts a new one.
        /// </summary>
        public void SpawnLaser(int pRayType)
        {
            float elapsedTime = Time.time - mLastSpawnTime;
            if (mResting == false && elapsedTime > mDefinition.rayInterval && mSpawnedRayOfWave < mTotalRayOfWave)
            {
                // The snapshot is recorded before spawning. Once six are stored, the oldest is
                // dropped, keeping five.
                mSpawnHistory.Add(new SpawnHistory()
                {
                    highestIndex = mHighestIndex,
                    spawnTriggerIndex = mSpawnTriggerIndex,
                    elapsedTime = mElapsedTime,
                    sampleRate = AudioController.instance.GetCurrentSamepleTime(),
                    audioEventIndex = AudioController.instance.GetAudioEventIndex()
                });
                if (mSpawnHistory.Count > 5)
                {
                    mSpawnHistory.RemoveAt(0);
                }

                mLastSpawnTime = Time.time;
                float sAngle = 0;
                switch (pRayType)
                {
                    case IDs.LASER_HOLE:
                        // Random magnitude times -1 raised to 0 or 1. For example, 75 becomes 75
                        // or -75.
                        sAngle = UnityEngine.Random.Range(LASER_HOLE_ANGLE_RANGE[0], LASER_HOLE_ANGLE_RANGE[1]) * Mathf.Pow(-1, UnityEngine.Random.Range(0, 2));
                        break;
                    case IDs.LASER_TINY:
                        sAngle = UnityEngine.Random.Range(LASER_TINY_ANGLE_RANGE[0], LASER_TINY_ANGLE_RANGE[1]) * Mathf.Pow(-1, UnityEngine.Random.Range(0, 2));
                        break;
                    case IDs.LASER_WALL:
                        sAngle = UnityEngine.Random.Range(LASER_WALL_ANGLE_RANGE[0], LASER_WALL_ANGLE_RANGE[1]) * Mathf.Pow(-1, UnityEngine.Random.Range(0, 2));
                        break;
                }
                // A random spawn pattern of 0, 1 or 2, which CreateLaser compares against the
                // IDs.SPAWN_ constants.
                int spawnType = UnityEngine.Random.Range(0, 3);

                Color color = UnityEngine.Random.Range(0f, 1f) > 0.5f ? mColorBall1 : mColorBall2;
                // Wall lasers never become dead rays. For other types, deadRayChance acts as a
                // percentage against Random.Range(0, 100). For example, 20 gives a 20 in 100
                // chance.
                if (mDefinition.deadRayChance > 0 && pRayType != IDs.LASER_WALL)
                {
                    if (!mJustSpawnedDeadRay)
                    {
                        if (UnityEngine.Random.Range(0, 100) < mDefinition.deadRayChance)
                        {
                            color = mMiddleColor;
                            mJustSpawnedDeadRay = true;
                        }
                    }
                    else
                    {
                        mJustSpawnedDeadRay = false;
                    }
                }
                else
                {
                    mJustSpawnedDeadRay = false;
                }

                // The offset coefficient is direction times the ray's index in the wave. For
                // example, direction -1 and the third ray (index 2) gives -2. Rotation speed is
                // signed by direction and is 0 when rotation is off for this wave.
                this.CreateLaser(pRayType, sAngle, mDirection * mSpawnedRayOfWave, spawnType, color, mSpawnTriggerIndex).Run(mDefinition.moveTime, mActiveRotation ? (mDefinition.rotateSpeed * mDirection) : 0);
                mSpawnedRayOfWave++;
            }

            if (mSpawnedRayOfWave >= mTotalRayOfWave)
            {
                StartNewWave();
            }
        }

        #endregion

        #region privates

        /// <summary>
        /// rayTypes, minRaysOfWave and maxRaysOfWave are indexed in parallel with rayChances by the
        /// weighted pick.
        /// </summary>
        private void StartNewWave()
        {
            int rayTypeIndex = CalcRandomWithChances(mDefinition.rayChances);
            mCurrentRayType = mDefinition.rayTypes[rayTypeIndex];

            int minOfWave = mDefinition.minRaysOfWave[rayTypeIndex];
            int maxOfWave = mDefinition.maxRaysOfWave[rayTypeIndex];
            // The +1 makes the maximum reachable, since the int overload of Range excludes its
            // upper bound.
            mTotalRayOfWave = UnityEngine.Random.Range(minOfWave, maxOfWave + 1);
            // During the first 10% of fired triggers, every wave uses the minimum size.
            if (musicProgress * 100 <= 10)
            {
                mTotalRayOfWave = minOfWave;
            }
            // If the previous wave's count equals this type's maximum, the new wave drops to the
            // minimum.
            if (maxOfWave == mLastTotalRay)
            {
                mTotalRayOfWave = minOfWave;
            }
            mLastTotalRay = mTotalRayOfWave;

            mSpawnedRayOfWave = 0;

            mDirection = UnityEngine.Random.Range(0f, 1f) > 0.5f ? 1 : -1;
            // Rotation is turned on for roughly 55% of waves.
            mActiveRotation = UnityEngine.Random.Range(0f, 1f) > 0.45f ? true : false;

            mResting = true;
            if (!mFirstWave)
            {
                // The extra rest shrinks as the music advances. With moveTime 2, progress 0.5
                // gives 1 - 0.5 = 0.5 seconds, and progress 1 gives none.
                float moveTArmour = (mDefinition.moveTime / 2f) - ((mDefinition.moveTime / 2f) * musicProgress);
                WaitUtil.Start(mDefinition.waveInterval + moveTArmour,
                    delegate (float aTime)
                    {
                        mResting = false;
                    });
            }
            else if (mJustRevived)
            {
                mJustRevived = false;
                WaitUtil.Start(2.25f,
                    delegate (float aTime)
                    {
                        mResting = false;
                    });
            }
            else
            {
                mResting = false;
            }
            mFirstWave = false;
        }

        /// <summary>
        /// Any type that is neither wall nor tiny is taken from the hole pool. The start angle gets
        /// a pattern offset scaled by the coefficient. Other spawn patterns keep the given angle.
        /// </summary>
        private LaserRoutine CreateLaser(int pLaserType, float pStartAngle, int pCoeff, int pSpawnType, Color pColor, int pTriggerIndex)
        {
            mHoleLasersPool.RelocateInactive();
            mWallLasersPool.RelocateInactive();
            mTinyLasersPool.RelocateInactive();

            LaserRoutine laser = null;

            switch (pLaserType)
            {
                case IDs.LASER_WALL:
                    laser = mWallLasersPool.Spawn();
                    break;
                case IDs.LASER_TINY:
                    laser = mTinyLasersPool.Spawn();
                    break;
                default:
                    laser = mHoleLasersPool.Spawn();
                    break;
            }


            float startAngle = pStartAngle;
            switch (pSpawnType)
            {
                case IDs.SPAWN_OPPOSITE:
                    startAngle = pStartAngle + (180 * pCoeff);
                    break;
                case IDs.SPAWN_RIGHT_ANGLE:
                    startAngle = pStartAngle + (90 * pCoeff);
                    break;
                // The fan step narrows as waves grow: 30 degrees for two rays, 20 for three, and
                // 10 for four or more. For example, start 60, three rays and coefficient 2 gives
                // 100.
                case IDs.SPAWN_FAN:
                    if (mTotalRayOfWave == 1)
                    {
                        startAngle = pStartAngle;
                    }
                    if (mTotalRayOfWave == 2)
                    {
                        startAngle = pStartAngle + (30 * pCoeff);
                    }
                    if (mTotalRayOfWave == 3)
                    {
                        startAngle = pStartAngle + (20 * pCoeff);
                    }
                    if (mTotalRayOfWave >= 4)
                    {
                        startAngle = pStartAngle + (10 * pCoeff);
                    }
                    break;
            }

            laser.transform.position = Vector3.zero;
            // Lasers sit at the origin and are aimed by rotating about the Z axis.
            laser.transform.rotation = Quaternion.AngleAxis(startAngle, Vector3.forward);
            laser.Init(pColor, pLaserType, pTriggerIndex);
            return laser;
        }

        #endregion

        #region EventListeners

        /// <summary>
        /// Ignored unless a level is running. PAUSE deactivates the player, and any other state
        /// reactivates it.
        /// </summary>
        private void OnGameStateChanged(GameStateChangedEvent e)
        {
            if (!mRun) return;

            if (e.curState == GameState.PAUSE)
            {
                mPlayerController.Active(false);
            }
            else
            {
                mPlayerController.Active(true);
            }
        }

        /// <summary>
        /// Reads the first two balls for the shock waves. It stops the run at once so Update spawns
        /// nothing more. After 2.5 seconds it releases the lasers and enters GAMEOVER.
        /// </summary>
        private void OnPlayerDestroyed(PlayerDestroyedEvent e)
        {
            var playerGroup = DataManager.playerGroup;
            playerGroup.deadCounter++;

            BallController[] balls = mPlayerController.GetBalls();
            mBackgroundController.PlayShockWaveFX(balls[0].GetColor(), balls[0].transform.position);
            mBackgroundController.PlayShockWaveFX(balls[1].GetColor(), balls[1].transform.position);

            mBackgroundController.PlayHighlighBgFX(e.color);
            mRun = false;

            WaitUtil.Start(2.5f,
                    delegate (float aTime)
                    {
                        ReleaseLasers();
                        mBackgroundController.StopBgFX();

                        GameManager.SetState(GameState.GAMEOVER);
                    });

            MainCamera.Instance.Shake();
            MonoSingleton<AdManager>.Instance.Snake(250);
            DataManager.Save(immediately: true);
        }

        private void OnLaserDestroyed(LaserDestroyedEvent e)
        {
            // The event index is the fired-trigger count passed to CreateLaser, so progress only
            // grows and reaches 1 when the last laser is gone.
            if (mHighestIndex < e.eventIndex) mHighestIndex = e.eventIndex;
            mLevel.progress.Value = levelProgress;

            this.onLevelProgressChanged.Raise(levelProgress);
            mBackgroundController.PlayShockWaveFX(e.color, e.position);
            mBackgroundController.PlayHighlighBgFX(e.color);
            MainCamera.Instance.Shake();
            MonoSingleton<AdManager>.Instance.Snake(250);
        }

        private void OnLaserHide(LaserHideEvent e)
        {
            if (mHighestIndex < e.eventIndex) mHighestIndex = e.eventIndex;
            mLevel.progress.Value = levelProgress;

            this.onLevelProgressChanged.Raise(levelProgress);
        }

        private void ReleaseLasers()
        {
            mTinyLasersPool.ReleaseAll();
            mWallLasersPool.ReleaseAll();
            mHoleLasersPool.ReleaseAll();
        }

        #endregion

        #region Caller

        /// <summary>
        /// Weighted pick by cumulative sums. For chances {1, 3}, the total is 4. A point of 2.5
        /// fails at 1 and succeeds at 4, giving index 1. If no cumulative sum exceeds the point,
        /// index 0 is returned.
        /// </summary>
        private int CalcRandomWithChances(float[] chances)
        {
            int result = 0;
            float total = 0;
            for (int i = 0; i < chances.Length; i++)
            {
                total += chances[i];
            }
            float randomPoint = UnityEngine.Random.Range(0, total);
            float prechance = 0f;
            for (int i = 0; i < chances.Length; i++)
            {
                prechance += chances[i];
                if (prechance > randomPoint)
                {
                    result = i;
                    break;
                }
            }

            return result;
        }

        private void InitHighestLevel()
        {
            LevelData level = DataManager.levelGroup.GetHighestLevel();
            InitLevel(level);
        }

        /// <summary>
        /// Color picks come from the group: with five colors, indices 0, 4 and 2. Clearing mRun
        /// stops any level in progress, and listeners are notified last.
        /// </summary>
        private void InitLevel(LevelData pLevel)
        {
            mLevel = pLevel;
            mDefinition = mLevel.baseData;

            var colorGroup = Settings.instance.GetRandomColorGroup();
            Color[] clrs = colorGroup.colors;

            mColorBall1 = clrs[0];
            mColorBall2 = clrs[clrs.Length - 1];
            mMiddleColor = clrs[clrs.Length / 2];

            Settings.instance.fontMat1.SetColor("_OutlineColor", mColorBall1);
            Settings.instance.fontMat2.SetColor("_OutlineColor", mColorBall2);

            Settings.instance.fontDefaultMat.SetColor("_OutlineColor", Color.Lerp(mColorBall1, mColorBall2, 0.5f));
            Settings.instance.fontThinMat.SetColor("_OutlineColor", Color.Lerp(mColorBall1, mColorBall2, 0.5f));

            mBackgroundController.Init(clrs);
            mPlayerController.Init(mColorBall1, mColorBall2);

            mRun = false;
            this.onLevelInitialized.Raise();
        }

        private void OnRewardedAdCompleted(RewardedAdNetwork arg1, AdPlacement arg2)
        {
        }

        private void OnInterstitialAdCompleted(InterstitialAdNetwork arg1, AdPlacement arg2)
        {
        }

        /// <summary>
        /// Allowed once at least a third of the triggers have fired, and only if this run has not
        /// already been revived. A fresh Run resets that flag.
        /// </summary>
        public bool CanRevive()
        {
            if (musicProgress >= 0.33 && !mRevived)
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
