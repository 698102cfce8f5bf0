/*
 * Lets static code run coroutines by starting them on one hidden runner object, created on first
 * use. WaitUtil builds on this to call back after a delay.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Utilities.Common
{
    public static class CoroutineUtil
    {
        private class Runner : MonoBehaviour
        {
        }

        private static Runner mRunner;

        public static Coroutine StartCoroutine(IEnumerator pRoutine)
        {
            if (mRunner == null)
            {
                // Also recreated after the runner is destroyed, because a destroyed Unity object
                // compares equal to null.
                mRunner = new GameObject("~CoroutineUtil").AddComponent<Runner>();
            }
            return mRunner.StartCoroutine(pRoutine);
        }
    }

    public static class WaitUtil
    {
        public static void Start(float pSeconds, Action<float> pOnFinished)
        {
            CoroutineUtil.StartCoroutine(IEWait(pSeconds, pOnFinished));
        }

        private static IEnumerator IEWait(float pSeconds, Action<float> pOnFinished)
        {
            yield return new WaitForSeconds(pSeconds);
            // The callback receives the delay it waited.
            pOnFinished(pSeconds);
        }
    }
}
