/*
 * Player-controlled ball with a coloured trail and two sets of sprites. Init colours and shows it,
 * Hide stops and conceals it, and mActive gates collision handling. Touching an "Enemy" with a
 * RayController compares the laser's colour with the ball's: a match destroys the laser, a
 * mismatch kills the ball through its PlayerController.
 */
using UnityEngine;
using Utilities.Common;
using Utilities.Components;

namespace DALVILIO {
    public class BallController : MonoBehaviour {

        #region Fields
        [SerializeField]
        private CFX_Particle mTrail;
        [SerializeField]
        SpriteRenderer[] mMainRenderers;
        [SerializeField]
        SpriteRenderer[] mHighlightRenderers;

        [SerializeField]
        private Color mColor;
        private PlayerController mPlayerController;
        private bool mActive;

        #endregion

        #region Methods
        public void Init (Color pColor, PlayerController pPlayerController) {

            mActive = true;

            mColor = pColor;
            mPlayerController = pPlayerController;
            // A two-stop gradient of the same colour gives the trail a single solid hue.
            mTrail.SetGradient (new Color[] { pColor, pColor }, new float[] { 1, 1 });
            mTrail.Play ();

            foreach (var sprite in mHighlightRenderers) {
                sprite.gameObject.SetActive (true);
                // Highlights take the ball's hue but keep their own alpha, e.g. a 0.4-alpha sprite
                // on a red ball becomes red at 0.4.
                Color c = mColor;
                c.a = sprite.color.a;
                sprite.color = c;
            }

            foreach (var sprite in mMainRenderers) {
                sprite.gameObject.SetActive (true);
            }
        }

        public Color GetColor () {
            return mColor;
        }
        public void Hide () {
            mActive = false;
            foreach (var sprite in mHighlightRenderers) {
                sprite.gameObject.SetActive (false);
            }
            foreach (var sprite in mMainRenderers) {
                sprite.gameObject.SetActive (false);
            }
            mTrail.Stop ();
        }

        /// <summary>
        /// Toggles collision handling without showing or hiding anything.
        /// </summary>
        public void Active (bool pValue) {
            mActive = pValue;
        }
        #endregion
        private void OnTriggerEnter2D (Collider2D collision) {
            if (!mActive)
                return;

            // Colliders tagged Enemy without a RayController are ignored.
            if (collision.gameObject.CompareTag ("Enemy")) {
                var ray = collision.GetComponent<RayController> ();
                if (ray != null && ray.laserRoutine.color == mColor) {
                    ray.laserRoutine.Destroy (this, ray);
                } else if (ray != null && ray.laserRoutine.color != mColor) {
                    // Clearing mActive first makes any later trigger on this ball return early.
                    mActive = false;
                    mPlayerController.Die (this);
                    foreach (var sprite in mHighlightRenderers) {
                        sprite.gameObject.SetActive (false);
                    }
                    foreach (var sprite in mMainRenderers) {
                        sprite.gameObject.SetActive (false);
                    }
                }
            }

        }
    }
}
