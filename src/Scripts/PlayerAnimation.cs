/*
 * Wraps an Animator. Play stores three callbacks and sets the integer parameter "trigger". The
 * private OnStart, OnEvent and OnFinished have no callers here; they forward to whichever
 * callbacks the latest Play stored.
 */
using Utilities.Common;
using System;
using UnityEngine;

namespace DALVILIO
{
    public class PlayerAnimation : MonoBehaviour
    {
        Action mOnStart;
        Action<string> mOnEvent;
        Action mOnFinished;
        [SerializeField] Animator mAnimator;
        int mCurrentValue;

        public void Play(int pValue, Action pStart = null, Action<string> pEvent = null, Action pFinish = null)
        {
            this.mAnimator.enabled = true;
            // Each Play replaces all three callbacks, so a finish callback from an earlier Play is
            // dropped.
            mOnStart = pStart;
            mOnEvent = pEvent;
            mOnFinished = pFinish;

            mAnimator.SetInteger("trigger", pValue);
            mCurrentValue = pValue;
        }

        void OnStart()
        {
            mOnStart.Raise();
        }

        void OnFinished()
        {
            mOnFinished.Raise();
        }

        void OnEvent(string pKey)
        {
            mOnEvent.Raise(pKey);
        }

        public void ActiveAnim(bool pValue)
        {
            this.mAnimator.enabled = pValue;
        }

        /// <summary>
        /// Resets the Animator to its default pose and state.
        /// </summary>
        internal void Rebind()
        {
            this.mAnimator.Rebind();
        }
    }
}
