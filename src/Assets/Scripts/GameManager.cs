/*
 * Holds the game's state code and broadcasts each change as a GameStateChangedEvent. Start
 * initializes data, then the UI panels and level control, and then enters HOME. Losing focus
 * during PLAY pauses the game, and Resume returns to whatever state came before.
 */
using DALVILIO;
using Utilities.Common;
using Utilities.Pattern;
using UnityEngine;
using EasyMobile;

namespace DALVILIO
{
    public class GameManager : NB_Singleton<GameManager>
    {
        int mState;
        int mPreState;

        public int state
        {
            get
            {
                return mState;
            }
        }

        void Start()
        {
            Application.targetFrameRate = 60;

            DataManager.Instance.Init();
            MainPanel.instance.Init();
            LevelController.Instance.Init();

            // mState starts at 0 (LOADING), so this first change records LOADING as the previous
            // state.
            SetState(GameState.HOME);
            MainCamera.Instance.Init();
        }

        public void SetState(int pState)
        {
            if (this.mState != pState)
            {
                this.mPreState = mState;
                this.mState = pState;
                EventDispatcher.JustRaise(new GameStateChangedEvent(mPreState, mState));
            }
        }

        public void Resume()
        {
            // Only one previous state is kept: after PLAY goes to PAUSE, this returns to PLAY.
            this.SetState(this.mPreState);
        }

        private void OnApplicationFocus(bool focus)
        {
            if (!focus)
            {
                if (this.mState == GameState.PLAY)
                {
                    this.SetState(GameState.PAUSE);
                }
            }
        }


        internal void ShowLeaderboard()
        {
            GameServices.ShowLeaderboardUI();
        }

        internal void ReportScore(int pScore)
        {
            GameServices.ReportScore(pScore, Constants.LEADERBOARD_LEVELS);
        }
    }
}
