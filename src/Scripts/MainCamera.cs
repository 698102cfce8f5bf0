/*
 * Shakes the camera and decides whether a distortion image effect stays on by measuring frame rate
 * on this device. Init applies the saved config flag and, if the effect is on, calls
 * CalcualateFPS, which resets the benchmark and enables this component so Update runs. Update
 * first waits out a 2-second delay. It then samples frames for 10 seconds, keeping the lowest and
 * highest per-second fps. At the end it keeps the effect only if the midpoint of those two is at
 * least 45, and writes that result back to config. A config-changed event re-applies the saved
 * flag at any time.
 */
using UnityEngine;
using Utilities.Common;
using Utilities.Components;
using Utilities.Pattern;
using Jbooth;

namespace DALVILIO
{
    public class MainCamera : NB_Singleton<MainCamera>
    {
        public DistortionImageEffect disortionFX;
        public float sakeIntensity = 0.03f;
        /// <summary>
        /// Time and frame count for the current one-second sampling window; both reset each time a
        /// window closes.
        /// </summary>
        float mTimeEslap;
        int mCountFrame;
        /// <summary>
        /// Seconds of sampling left. Starting values of 10, 0 and 60 match what CalcualateFPS sets.
        /// </summary>
        float mBenchmarkTime = 10f;
        float mMaxFPS = 0f;
        float mMinFPS = 60f;
        /// <summary>
        /// Startup wait before sampling. CalcualateFPS does not reset it, so the delay happens only
        /// once per component lifetime.
        /// </summary>
        float mBenchmarkDelay = 2f;

        void OnEnable()
        {
            EventDispatcher.JustAdd<GameConfigChangedEvent>(OnGameConfigChanged);
        }

        void OnDisable()
        {
            EventDispatcher.JustRemove<GameConfigChangedEvent>(OnGameConfigChanged);
        }

        public void Shake()
        {
            // Resets rotation first so each shake starts from an unrotated camera rather than from
            // a leftover tilt.
            this.transform.rotation = Quaternion.identity;
            SimpleLeanFX.Shake(this.transform, 0.2f, sakeIntensity, null);
        }

        public void Init()
        {
            disortionFX.enabled = DataManager.Instance.configGroup.enableDisortionFX;
            if (disortionFX.enabled)
            {
                CalcualateFPS();
            }
        }

        void Update()
        {
            if (mBenchmarkDelay > 0)
            {
                mBenchmarkDelay -= Time.deltaTime;
                return;
            }

            if (mBenchmarkTime > 0)
            {
                mBenchmarkTime -= Time.deltaTime;
                mTimeEslap += Time.deltaTime;
                mCountFrame++;

                // Closes a window after at least one second. For example, 55 frames counted over
                // 1.02 s gives about 53.9 fps.
                if (mTimeEslap >= 1)
                {
                    float fps = mCountFrame / mTimeEslap;
                    if (fps > mMaxFPS)
                    {
                        mMaxFPS = fps;
                    }

                    if (fps < mMinFPS)
                    {
                        mMinFPS = fps;
                    }
                    mTimeEslap = 0f;
                    mCountFrame = 0;
                }

                if (mBenchmarkTime <= 0)
                {
                    // Midpoint of the extremes, not the true average. For example, min 40 and max
                    // 56 give 48, which keeps the effect on; min 30 and max 50 give 40, which
                    // turns it off and saves that choice.
                    float fps = (mMinFPS + mMaxFPS) / 2f;
                    disortionFX.enabled = fps >= 45f;
                    DataManager.Instance.configGroup.EnableDistortionFX(disortionFX.enabled);
                    Debug.Log(string.Format("Min:{0} Max:{1} Result:{2}", mMinFPS, mMaxFPS, fps));
                }
            }
        }

        public void CalcualateFPS()
        {
            mBenchmarkTime = 10f;
            mMinFPS = 60f;
            mMaxFPS = 0f;
            this.enabled = true;
        }

        void OnGameConfigChanged(GameConfigChangedEvent e)
        {
            disortionFX.enabled = DataManager.Instance.configGroup.enableDisortionFX;
        }
    }
}
