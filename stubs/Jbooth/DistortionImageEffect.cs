// Stand-in for Jbooth's distortion camera image effect: a component that can be enabled or disabled;
// there is no rendering here, so it has nothing to draw.
using UnityEngine;

namespace Jbooth
{
    public class DistortionImageEffect : MonoBehaviour
    {
    }
}
