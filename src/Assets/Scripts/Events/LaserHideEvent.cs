/*
 * Raised by LaserRoutine when a laser reaches its end point without being hit.
 */
using Utilities.Common;

namespace DALVILIO
{
    public class LaserHideEvent : BaseEvent
    {
        public int eventIndex;
        public int laserType;

        public LaserHideEvent(int pLaserType, int pEventIndex)
        {
            eventIndex = pEventIndex;
            laserType = pLaserType;
        }
    }
}
