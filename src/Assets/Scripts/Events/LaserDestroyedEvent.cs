/*
 * Event data for a laser that was hit: its type, colour, event index and the position where it was
 * destroyed.
 */
using Utilities.Common;
using UnityEngine;

namespace DALVILIO
{
    public class LaserDestroyedEvent : BaseEvent
    {
        public int eventIndex;
        public int laserType;
        public Color color;
        /// <summary>
        /// LaserRoutine.Destroy fills this with the ball's position, not the laser's.
        /// </summary>
        public Vector3 position;

        public LaserDestroyedEvent(int pLaserType, Color pColor, Vector3 pDeadPosition, int pEventIndex)
        {
            laserType = pLaserType;
            color = pColor;
            position = pDeadPosition;
            eventIndex = pEventIndex;
        }
    }
}
