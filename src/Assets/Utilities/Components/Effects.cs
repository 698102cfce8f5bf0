/*
 * Starts and stops effects: a particle controller that can hide itself after a life time, an
 * animation controller that drives an Animator through its id and loop parameters, and a tween
 * that shakes a rotation.
 */
using System;
using System.Collections;
using UnityEngine;
using Utilities.Common;

namespace Utilities.Components
{
    public class CFX_ParticleController : MonoBehaviour
    {
        public CFX_Particle fx;
        [SerializeField]
        private float mLifeTime;

        // A controller with a life time hides itself when its effect is over, so its pool can take it back.
        public void Play()
        {
            fx.Play();
            if (mLifeTime > 0)
            {
                // Replaying restarts the timer, so the hide comes mLifeTime after the latest Play,
                // not the first.
                StopAllCoroutines();
                StartCoroutine(IEHide());
            }
        }

        private IEnumerator IEHide()
        {
            yield return new WaitForSeconds(mLifeTime);
            fx.Stop();
            gameObject.SetActive(false);
        }
    }

    public class CFX_Animation : MonoBehaviour
    {
        public Animator animator;
    }

    public class CFX_AnimationController : MonoBehaviour
    {
        public CFX_Animation fx;

        public void Play(int pId, bool pLoop)
        {
            fx.animator.enabled = true;
            fx.animator.SetInteger("loop", pLoop ? 1 : 0);
            fx.animator.SetInteger("id", pId);
        }

        public void Stop()
        {
            // Rebind resets the animator, so the next Play starts from the default state.
            fx.animator.Rebind();
            fx.animator.enabled = false;
        }
    }

    public static class SimpleLeanFX
    {
        // Shakes the transform's rotation by up to pIntensity radians, fading out over pTime.
        public static void Shake(Transform pTarget, float pTime, float pIntensity, Action pOnComplete)
        {
            // Cancels every tween on the object first, including a previous shake or a Bubble.
            LeanTween.cancel(pTarget.gameObject);
            // Each update picks a random angle within ±val radians and converts it to degrees. val
            // falls linearly from pIntensity to 0, so the shaking fades; intensity 0.1 starts at
            // up to about 5.7 degrees.
            LeanTween.value(pTarget.gameObject, pIntensity, 0, pTime)
                     .setOnUpdate(val => pTarget.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-val, val) * Mathf.Rad2Deg))
                     .setOnComplete(() =>
                     {
                         // The rotation is reset before the callback, which may be null.
                         pTarget.localRotation = Quaternion.identity;
                         pOnComplete.Raise();
                     });
        }
    }
}
