/*
 * Drives one laser across a straight path. Init resets the laser's position, colour, type, event
 * index and rays. Run then starts the particles and lets Update move the laser and its particles
 * from the start point to the end point over a set time, optionally spinning the whole object. If
 * the laser reaches the end, it hides itself and raises LaserHideEvent. If Destroy is called
 * first, it raises LaserDestroyedEvent and hides after a delay instead. The other public methods
 * are layout helpers that place the start and end points 12 units around a centre.
 */
using UnityEngine;
using System;
using Utilities.Pattern;
using Utilities.Common;
using Utilities.Inspector;

namespace DALVILIO
{
    public class LaserRoutine : MonoBehaviour
    {
        #region params
        [SerializeField]        private Transform mLaser;
        [SerializeField]        private Transform mStartPoint;
        [SerializeField]        private Transform mEndPoint;
        /// <summary>
        /// Seconds for a full pass. With 0, the first running Update goes straight to the end
        /// branch, so no division happens.
        /// </summary>
        [SerializeField]        private float mMoveTime;
        /// <summary>
        /// Degrees per second about z. Only positive values rotate.
        /// </summary>
        [SerializeField]        private float mRotateSpeed;
        [SerializeField]        private SpriteRenderer[] mOuterRenderers;
        [SerializeField]        private SpriteRenderer[] mCoreRenderers;

        [SerializeField]        private Color mColor;

        [SerializeField]        private Transform mParticleContainer;
        [SerializeField]        private CFX_Particle[] mParticleSystems;

        [SerializeField]        private RayController[] mRayControllers;

        [SerializeField, ReadOnly]        private int mLaserType;

        private float mDistance;

        private bool mRun;
        private float mTimeCounter;
        #endregion

        #region public
        public Color color { get { return mColor; } }
        public int laserType { get { return mLaserType; } }
        /// <summary>
        /// Set by Init and copied into both event types.
        /// </summary>
        public int eventIndex { get; private set; }
        #endregion

        // Use this for initialization
        void Start()
        {

        }
        #region public        
        private void OnDrawGizmos()
        {
            if (mStartPoint == null || mEndPoint == null)
                return;

            Gizmos.color = Color.red;
            Gizmos.DrawLine(mStartPoint.position, mEndPoint.position);

            Gizmos.color = Color.green;
            Gizmos.DrawCube(mStartPoint.position, Vector2.one / 5f);

            Gizmos.color = Color.blue;
            Gizmos.DrawCube(mEndPoint.position, Vector2.one / 5f);
        }

        // Update is called once per frame
        void Update()
        {
            // While paused, deltaTime is not added, so the laser's progress freezes.
            if (GameManager.Instance.state == GameState.PAUSE)
                return;

            if (!mRun) return;

            mTimeCounter += Time.deltaTime;
            if (mTimeCounter < mMoveTime)
            {
                // For example, with mMoveTime 4 and a counter of 1, t is 0.25 and the laser sits a
                // quarter of the way along.
                var t = mTimeCounter / mMoveTime;
                var laPos = Vector3.Lerp(mStartPoint.position, mEndPoint.position, t);

                mLaser.position = laPos;
                mParticleContainer.position = laPos;

                if (mRotateSpeed > 0)
                {
                    transform.Rotate(Vector3.forward * mRotateSpeed * Time.deltaTime);
                }
            }
            else
            {
                // Clearing mRun and deactivating ends the updates, so the hide event is raised
                // once.
                mRun = false;
                gameObject.SetActive(false);

                var de = new LaserHideEvent(mLaserType, eventIndex);
                EventDispatcher.JustRaise(de);
            }
        }

        public void Init(Color pColor, int pType, int pEventIndex)
        {
            mLaser.position = mStartPoint.position;

            mColor = pColor;
            mLaserType = pType;

            mTimeCounter = 0f;
            // Init alone leaves the laser still; Run must follow.
            mRun = false;

            eventIndex = pEventIndex;

            for (int i = 0; i < mParticleSystems.Length; i++)
            {
                mParticleSystems[i].SetColors(Color.white, mColor);
            }

            foreach (var sr in mOuterRenderers)
            {
                // Outer sprites take the laser's hue but keep their own alpha. Core renderers are
                // left unchanged.
                Color c = mColor;
                c.a = sr.color.a;
                sr.color = c;
            }

            foreach (var ray in mRayControllers)
            {
                ray.SetActive(true);
            }
        }

        public void Run(float pMoveTime, float pRotateSpeed = 0f)
        {
            mMoveTime = pMoveTime;
            mRotateSpeed = pRotateSpeed;
            Run();
        }

        public void Run()
        {
            foreach (var p in mParticleSystems)
            {
                p.Play(false);
            }

            mRun = true;
        }

        /// <summary>
        /// Stops movement at once but hides only after 2.5 s. LaserHideEvent is not raised on this
        /// path.
        /// </summary>
        public void Destroy(BallController pBall, RayController pRay)
        {
            var de = new LaserDestroyedEvent(mLaserType, mColor, pBall.transform.position, eventIndex);
            EventDispatcher.JustRaise(de);

            foreach (var ray in mRayControllers)
                ray.SetActive(false);

            foreach (var p in mParticleSystems)
                p.Stop();

            WaitUtil.Start(2.5f, (f) =>
            {
                gameObject.SetActive(false);
            });

            mRun = false;
        }

        /// <summary>
        /// For an object at (3,1), the start becomes (-9,1) and the end becomes (15,1).
        /// </summary>
        public void AutoArangePoints()
        {
            if (mStartPoint == null || mEndPoint == null)
                return;

            var orgPos = transform.position;

            var newStartPos = orgPos;
            newStartPos.x -= 12f;

            var newEndPos = orgPos;
            newEndPos.x += 12f;

            mStartPoint.position = newStartPos;
            mEndPoint.position = newEndPos;
        }

        /// <summary>
        /// Mirrors the start through the object's position: end = 2p − start. For p=(1,0) and
        /// start=(-11,0), the end is (13,0). The end's z becomes 0 because the value passes through
        /// a Vector2.
        /// </summary>
        public void ArrangeEndPoint()
        {
            if (mStartPoint == null || mEndPoint == null)
                return;

            var origin = mStartPoint.position;
            var p = transform.position;
            var newPos = Vector2.zero;
            newPos.x = 2 * p.x - origin.x;
            newPos.y = 2 * p.y - origin.y;

            mEndPoint.position = newPos;
        }

        /// <summary>
        /// Sets the laser's world rotation to the signed z-angle from this object's right axis to
        /// the start→end direction. For example, an upward path gives 90°.
        /// </summary>
        public void RotateFollowPath()
        {
            var slope = mEndPoint.position - mStartPoint.position;
            var angles = Vector3.SignedAngle(transform.right, slope, Vector3.forward);
            mLaser.rotation = Quaternion.AngleAxis(angles, Vector3.forward);
        }

        /// <summary>
        /// Adds 90° so the laser lies across the path rather than along it.
        /// </summary>
        public void Rotate90Path()
        {
            var slope = mEndPoint.position - mStartPoint.position;
            var angles = Vector3.SignedAngle(transform.right, slope, Vector3.forward);
            mLaser.rotation = Quaternion.AngleAxis(angles + 90f, Vector3.forward);
        }

        /// <summary>
        /// Keeps x and puts the start on a radius-12 circle around the world origin, preserving the
        /// sign of y. For example, x=7.2 gives |y|=9.6. If |x|&gt;12, y becomes 0. The end is then
        /// mirrored through the object.
        /// </summary>
        public void CorrectLengthFollowX()
        {
            var r = 12f;
            var preCalPos = mStartPoint.position;
            preCalPos.y = Mathf.Sqrt(Mathf.Max(0f, Mathf.Pow(r, 2f) - Mathf.Pow(preCalPos.x, 2f)));

            if (mStartPoint.position.y < 0)
                preCalPos.y = -System.Math.Abs(preCalPos.y);
            else
                preCalPos.y = System.Math.Abs(preCalPos.y);

            mStartPoint.position = preCalPos;
            ArrangeEndPoint();
        }

        /// <summary>
        /// Same as the method above with the axes swapped. For example, y=-9.6 gives |x|=7.2, with
        /// the sign taken from the old x.
        /// </summary>
        public void CorrectLengthFollowY()
        {
            var r = 12f;
            var preCalPos = mStartPoint.position;
            preCalPos.x = Mathf.Sqrt(Mathf.Max(0f, Mathf.Pow(r, 2f) - Mathf.Pow(preCalPos.y, 2f)));

            if (mStartPoint.position.x < 0)
                preCalPos.x = -System.Math.Abs(preCalPos.x);
            else
                preCalPos.x = System.Math.Abs(preCalPos.x);

            mStartPoint.position = preCalPos;
            ArrangeEndPoint();
        }

        /// <summary>
        /// Swapping the points reverses the direction of travel.
        /// </summary>
        public void SwithStartEnd()
        {
            var oldPos = mStartPoint.position;
            mStartPoint.position = mEndPoint.position;
            mEndPoint.position = oldPos;
        }
        #endregion
    }

}
