/*
 * Three separate groups of integer codes: laser kinds, spawn layouts, and a set of thirteen named
 * entries. Each group restarts at zero, so a value means something only alongside the group it is
 * used with.
 */
namespace DALVILIO
{
    public class IDs
    {
        public const int LASER_WALL = 0;
        public const int LASER_TINY = 1;
        public const int LASER_HOLE = 2;

        public const int SPAWN_OPPOSITE = 0;
        public const int SPAWN_RIGHT_ANGLE = 1;
        public const int SPAWN_FAN = 2;

        /// <summary>
        /// Thirteen codes numbered 0 to 12 with no gaps.
        /// </summary>
        public const int DIGITAL_SPIONAGE = 0;
        public const int FIRE_PULL_UP_BABE = 1;
        public const int ERROR_404 = 2;
        public const int FADED = 3;
        public const int GETTING_THINGS_DONE = 4;
        public const int GOTTA_WHERE_I_WANTCHA = 5;
        public const int HACKTIVIST_RALLY = 6;
        public const int ENCASED = 7;
        public const int KICK_IT_TO_THE_CURB = 8;
        public const int MEGAPOLIS = 9;
        public const int NEW_ON_THE_SCENE = 10;
        public const int ON_MY_MIND = 11;
        public const int CANT_STOP_LOVING_YOU = 12;

    }
}
