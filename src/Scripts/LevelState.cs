/*
 * Integer constants for a level's states: 0 is READY, 1 is RUN.
 */
namespace DALVILIO
{
    public class LevelState
    {
        public const int READY = 0;
        public const int RUN = 1;
    }
}
