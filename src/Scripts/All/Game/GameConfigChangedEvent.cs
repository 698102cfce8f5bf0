/*
 * Data-less event raised by ConfigDataGroup's setters; AudioController listens for it to re-read
 * settings.
 */
using UnityEngine;
using Utilities.Common;

namespace DALVILIO {
    public class GameConfigChangedEvent : BaseEvent {

    }
}
