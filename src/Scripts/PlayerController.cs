/*
 * Lets the player turn a pair of balls about the Z axis by dragging, and runs the player's
 * animation sequence through PlayerAnimation using integer trigger values. Init colors the balls,
 * turns input on and plays APPEAR; when that finishes, Ready switches to IDLE. While active,
 * Update reads the pointer each frame and turns the drag into a rotation. Die and Hide turn input
 * off. Die also raises PlayerDestroyedEvent with the color of the ball that caused it.
 */
using System;
using UnityEngine;
using Utilities.Common;
using Utilities.Pattern;

namespace DALVILIO
{
    // Handle Player
    // Rotation 
    public class PlayerController : MonoBehaviour
    {
        const int APPEAR = 1;
        const int IDLE = 2;
        const int COMPLETE = 4;
        const int RESPAWN = 3;

        [SerializeField] float mRotateSpeed ;
        [SerializeField] float mRotateSpeedMobile;
        [SerializeField] BallController mBall1;
        [SerializeField] BallController mBall2;

        [SerializeField] PlayerAnimation mAnim;
        [SerializeField] Transform mRoot;

        bool mIsFirstTouch = true;
        Camera mCamera;
        Vector2 mPointerPosition;
        Vector2 mPrePointerPosition;
        bool mActive;

        void Start()
        {
            mCamera = FindObjectOfType<Camera>();
        }

        void Update()
        {
            if (mActive)
            {
                CheckTouch();
            }
        }

        public void Init(Color pColor1, Color pColor2)
        {
            mActive = true;
            mBall1.Init(pColor1, this);
            mBall2.Init(pColor2, this);
            mAnim.Play(APPEAR, null, null, delegate ()
            {
                Ready();
            });

            // Every Init overwrites the serialized rotate speed with the mobile value, so the
            // mobile value is what Rotate uses.
            mRotateSpeed = mRotateSpeedMobile;
        }

        public void Die(BallController pBall)
        {
            Hide();
            mAnim.Rebind();
            // The color comes from the ball passed in, so listeners learn which ball ended the
            // run.
            EventDispatcher.JustRaise(new PlayerDestroyedEvent(pBall.GetColor()));
        }

        public void Hide()
        {
            mActive = false;
            mBall1.Hide();
            mBall2.Hide();
        }

        public void Respawn(Action pOnFinish)
        {
            mAnim.Rebind();
            mAnim.Play(RESPAWN, null, null, pOnFinish);
        }

        public void Active(bool pValue)
        {
            this.mActive = pValue;
        }

        public void Ready()
        {
            mAnim.Play(IDLE);
        }

        public void Complete(Action pComplete)
        {
            mAnim.Play(COMPLETE, null, null, pComplete);
        }

        public void Stay()
        {
            mAnim.ActiveAnim(false);
            // Stops animation and fixes the balls 1.5 units either side of the center on x.
            mBall1.transform.localPosition = new Vector2(1.5f, 0f);
            mBall2.transform.localPosition = new Vector2(-1.5f, 0f);
        }

        void CheckTouch()
        {
            if (Input.touchCount > 0 || Input.GetMouseButton(0))
            {
                // On Android the position comes from the first touch; elsewhere it comes from the
                // mouse. The ray origin gives the pointer's world position.
                if (Application.platform == RuntimePlatform.Android)
                {
                    Touch touch = Input.GetTouch(0);
                    mPointerPosition = mCamera.ScreenPointToRay(new Vector3 (touch.position.x, touch.position.y, 0f)).origin;
                }
                else
                {
                    mPointerPosition = mCamera.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0f)).origin;
                }
                Rotate();
            }
            else
            {
                // Releasing resets the flag so that the next press does not rotate by the jump
                // from a stale previous position.
                mIsFirstTouch = true;
            }
        }

        void Rotate()
        {
            Vector2 dir = mPointerPosition - mPrePointerPosition;
            mPrePointerPosition = mPointerPosition;
            if (mIsFirstTouch)
            {
                // The first frame of a press only records a position.
                mIsFirstTouch = false;
                return;
            }

            float clearingAngle = 0f;
            float deadZone = 0.13f;

            // The sign follows x unless x is within the 0.13 dead zone and y is outside it. For a
            // drag of (0.05, -0.4), the sign comes from y and is -1, and the angle is -1 × 0.403 ×
            // speed × deltaTime.
            if (Mathf.Abs(dir.y) <= deadZone)
                clearingAngle = dir.x < 0 ? -1 : +1;
            else if (Mathf.Abs(dir.x) > deadZone)
                clearingAngle = dir.x < 0 ? -1 : +1;
            else
                clearingAngle = dir.y < 0 ? -1 : +1;
            clearingAngle = clearingAngle * dir.magnitude  *mRotateSpeed* Time.deltaTime;

            this.transform.Rotate(Vector3.forward * clearingAngle);
        }

        internal Color[] GetColors()
        {
            // Ball 1 comes first, then ball 2.
            return new Color[] { mBall1.GetColor(), mBall2.GetColor()};
        }

        internal BallController[] GetBalls()
        {
            return new BallController[] { mBall1, mBall2 };
        }
    }
}
