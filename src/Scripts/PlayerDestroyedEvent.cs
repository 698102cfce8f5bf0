using UnityEngine;
using Utilities.Common;

namespace DALVILIO
{
    /// <summary>
    /// Event carrying the color of the ball passed to PlayerController.Die.
    /// </summary>
    public class PlayerDestroyedEvent : BaseEvent
    {
        public Color color;
        public PlayerDestroyedEvent(Color pColor)
        {
            color = pColor;
        }
    }
}
