/*
 * Plain data holder for spawn progress: several indices, a sample rate and the elapsed time, with
 * no behavior.
 */
using UnityEngine;
using Utilities.Common;
using SonicBloom.Koreo;

namespace DALVILIO
{
    public class SpawnHistory
    {
        public int highestIndex;
        public int spawnTriggerIndex;
        public int sampleRate;
        public int audioEventIndex;
        public float elapsedTime;

    }
}
