// Stand-in for the LeanTween tweening package: float value tweens and transform moves, advanced each frame
// on the engine's clock by a hidden runner object.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
    #region Fields
    private static LeanTweenRunner mRunner;
    private static int mLastId;
    #endregion

    #region Tweens
    public static LTDescr value(float pFrom, float pTo, float pTime)
    {
        return Add(new LTDescr(++mLastId, null, pFrom, pTo, pTime, null));
    }

    public static LTDescr value(GameObject pTarget, float pFrom, float pTo, float pTime)
    {
        return Add(new LTDescr(++mLastId, pTarget, pFrom, pTo, pTime, null));
    }

    public static LTDescr move(GameObject pTarget, Transform pTo, float pTime)
    {
        return Add(new LTDescr(++mLastId, pTarget, 0f, 1f, pTime, pTo));
    }

    // pCallOnComplete: the cancelled tweens' completion callbacks run, as if they had ended.
    public static void cancel(GameObject pTarget, bool pCallOnComplete = false)
    {
        if (mRunner != null)
        {
            List<LTDescr> cancelled = mRunner.tweens.FindAll(pTween => pTween.mHasTarget && ReferenceEquals(pTween.mTarget, pTarget));
            mRunner.tweens.RemoveAll(cancelled.Contains);
            if (pCallOnComplete)
            {
                cancelled.ForEach(pTween => pTween.Complete());
            }
        }
    }

    public static void cancel(int pId)
    {
        if (mRunner != null)
        {
            mRunner.tweens.RemoveAll(pTween => pTween.id == pId);
        }
    }
    #endregion

    #region Private
    private static LTDescr Add(LTDescr pTween)
    {
        if (mRunner == null)
        {
            // A new runner starts empty: the tweens of a destroyed one (e.g. by a scene load) have ended with it.
            mRunner = new GameObject("~LeanTween").AddComponent<LeanTweenRunner>();
        }
        mRunner.tweens.Add(pTween);
        return pTween;
    }
    #endregion
}

public class LTDescr
{
    #region Fields
    public int id;

    internal readonly GameObject mTarget;
    internal readonly bool mHasTarget;
    private readonly float mFrom;
    private readonly float mTo;
    private readonly float mTime;
    private readonly Transform mMoveTo;
    private readonly bool mIsMove;
    private float mDelay;
    private float mPassed;
    private bool mStarted;
    private Vector3 mMoveFrom;
    private Action<float> mOnUpdate;
    private Action mOnComplete;
    private Action mOnStart;
    #endregion

    #region Setup
    internal LTDescr(int pId, GameObject pTarget, float pFrom, float pTo, float pTime, Transform pMoveTo)
    {
        id = pId;
        mTarget = pTarget;
        mHasTarget = !ReferenceEquals(pTarget, null);
        mFrom = pFrom;
        mTo = pTo;
        mTime = pTime;
        mMoveTo = pMoveTo;
        mIsMove = !ReferenceEquals(pMoveTo, null);
    }

    public LTDescr setOnUpdate(Action<float> pOnUpdate)
    {
        mOnUpdate = pOnUpdate;
        return this;
    }

    public LTDescr setOnComplete(Action pOnComplete)
    {
        mOnComplete = pOnComplete;
        return this;
    }

    public LTDescr setOnStart(Action pOnStart)
    {
        mOnStart = pOnStart;
        return this;
    }

    public LTDescr setDelay(float pDelay)
    {
        mDelay = pDelay;
        return this;
    }
    #endregion

    #region Update
    // Advances the tween by pDeltaTime; returns true when it has ended (the runner then removes it and calls Complete).
    internal bool Advance(float pDeltaTime)
    {
        if (mHasTarget && mTarget == null)
        {
            mOnComplete = null;
            return true;
        }
        if (mDelay > 0f)
        {
            mDelay -= pDeltaTime;
            if (mDelay > 0f)
            {
                return false;
            }
            pDeltaTime = -mDelay;
            mDelay = 0f;
        }
        if (!mStarted)
        {
            mStarted = true;
            if (mIsMove)
            {
                mMoveFrom = mTarget.transform.position;
            }
            if (mOnStart != null)
            {
                mOnStart();
            }
        }

        mPassed += pDeltaTime;
        bool done = mTime <= 0f || mPassed >= mTime - 0.00001f;
        float ratio = done ? 1f : mPassed / mTime;
        if (mIsMove)
        {
            if (mMoveTo == null)
            {
                mOnComplete = null;
                return true;
            }
            mTarget.transform.position = mMoveFrom + (mMoveTo.position - mMoveFrom) * ratio;
        }
        else if (mOnUpdate != null)
        {
            mOnUpdate(mFrom + (mTo - mFrom) * ratio);
        }
        return done;
    }

    internal void Complete()
    {
        if (mOnComplete != null)
        {
            mOnComplete();
        }
    }
    #endregion
}

// The hidden object that runs the tweens each frame ("~LeanTween").
public class LeanTweenRunner : MonoBehaviour
{
    #region Fields
    internal readonly List<LTDescr> tweens = new List<LTDescr>();
    #endregion

    #region Unity methods
    void Update()
    {
        // Callbacks may start or cancel tweens: iterate over a copy, skip the ones cancelled meanwhile.
        LTDescr[] current = tweens.ToArray();
        for (int i = 0; i < current.Length; i++)
        {
            LTDescr tween = current[i];
            if (!tweens.Contains(tween))
            {
                continue;
            }
            try
            {
                if (tween.Advance(Time.deltaTime))
                {
                    tweens.Remove(tween);
                    tween.Complete();
                }
            }
            catch (Exception e)
            {
                tweens.Remove(tween);
                Debug.LogException(e);
            }
        }
    }
    #endregion
}
