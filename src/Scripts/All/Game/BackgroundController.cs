/*
 * Drives the background visuals: a tile map, pooled shock-wave particles, a default effect and a
 * level-complete effect. AudioController reaches it through the singleton Instance to play bump
 * pulses. Init hands the level's colour palette to the default effect and tile map and resets
 * progress tracking. LevelController's music-progress notifications, subscribed in Start, trigger
 * a scale and rotation pulse of the tile map at the halfway and end points.
 */
using UnityEngine;
using Utilities.Pattern;

using Utilities.Components;
using Utilities.Common;

namespace DALVILIO {
    public class BackgroundController : NB_Singleton<BackgroundController> {

        #region Fields
        [SerializeField]
        private TileMapController mTileMapController;
        [SerializeField]
        private CFX_ParticleController mShockWaveFX;
        [SerializeField]
        private CFX_ParticleController mDefaultVFX;
        [SerializeField]
        private CFX_ParticleController mCompleteVFX;

        private Color[] mColors;
        private int mLeanIdChangeColor;
        private CustomPool<CFX_ParticleController> mShockWaveFXsPool;
        private int mProgress;
        #endregion

        #region Unit methods

        void Start () {
            // Pool of shock-wave effects built from the serialized prefab, starting with one
            // instance parented to this transform.
            mShockWaveFXsPool = new CustomPool<CFX_ParticleController> (mShockWaveFX, 1, transform, true);
            LevelController.Instance.onMusicProgressChanged += OnMusicProgressChanged;
        }

        void OnDestroy () {
            LevelController.Instance.onMusicProgressChanged -= OnMusicProgressChanged;
        }
        #endregion

        #region 

        /// <summary>
        /// The palette needs at least two colours, since indexes 0 and 1 tint the default effect.
        /// </summary>
        public void Init (Color[] pColors) {
            mColors = pColors;
            mDefaultVFX.fx.SetColors (mColors[0], mColors[1]);
            mTileMapController.Init (mColors);
            // Resetting progress lets the 50% and 100% pulses fire again in the next level.
            mProgress = 0;
        }

        #endregion

        public void PlayShockWaveFX (Color pColor, Vector3 pPosition) {
            mShockWaveFXsPool.RelocateInactive ();

            // Each call takes an effect from the pool at the given position and recolours it
            // before playing.
            var shockWaveFX = mShockWaveFXsPool.Spawn (pPosition);
            shockWaveFX.fx.SetColor (pColor);
            shockWaveFX.Play ();
        }

        public void PlayHighlighBgFX (Color pColor) {
            mTileMapController.PlayHighlightFX (pColor);
        }

        public void PlayCompleteFX (Color pColor1, Color pColor2) {
            mCompleteVFX.fx.SetColors (pColor1, pColor2);
            mCompleteVFX.Play ();
        }

        public void PlayBumpFX () {
            mTileMapController.PlayBumpFX ();
        }

        public void PlayIlluminateFX () {
            mTileMapController.PlayIlluminateFX ();
        }

        public void StopBgFX () {
            mTileMapController.StopBgFX ();
        }

        private void OnMusicProgressChanged (float pLerp) {
            // Progress is truncated to whole percent: 0.499 gives 49, 0.503 gives 50, so the pulse
            // fires once when 50 is reached and not again for 0.507.
            int progress = (int) (pLerp * 100);
            if (mProgress != progress) {
                mProgress = progress;
                if (mProgress == 50 || mProgress == 100) {
                    // Scale goes 1→1.75 over 0.4 s and back over another 0.4 s, while the z
                    // rotation runs 0→180° over the same 0.8 s.
                    LeanTween.value (1, 1.75f, .4f).setOnUpdate ((float val) => {
                        mTileMapController.transform.localScale = Vector3.one * val;
                    }).setOnComplete (() => {
                        LeanTween.value (1.75f, 1, .4f).setOnUpdate ((float val) => {
                            mTileMapController.transform.localScale = Vector3.one * val;
                        });
                    });
                    LeanTween.value (0, 180, .8f).setOnUpdate ((float val) => {
                        mTileMapController.transform.localRotation = Quaternion.Euler (1, 1, val);
                    });
                }
            }
        }
    }
}
