using UnityEngine;
using Utilities.Common;

namespace DALVILIO
{
    /// <summary>
    /// Exposes one public LaserRoutine field; it has no behavior of its own.
    /// </summary>
    public class RayController : MonoBehaviour
    {
        public LaserRoutine laserRoutine;
    }
}
