/*
 * Carries the previous and new state codes that GameManager.SetState raises through
 * EventDispatcher on each actual change.
 */
using DALVILIO;
using Utilities.Common;
using UnityEngine;

namespace DALVILIO
{
    public class GameStateChangedEvent : BaseEvent
    {

        public int preState;
        public int curState;

        public GameStateChangedEvent(int pPreState, int pCurState)
        {
            this.preState = pPreState;
            this.curState = pCurState;

        }
    }

}
