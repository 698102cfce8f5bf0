/*
 * Holds string identifiers for the in-app purchase that removes ads and for the levels
 * leaderboard.
 */
using UnityEngine;
using UnityEngine.Audio;

using Utilities.Pattern;
using Utilities.Common;

namespace DALVILIO {
    public class Constants {

        #region Const
        public const string IAP_NOADS = "com.minerix.game.dodgethelazers.noads";
        public const string LEADERBOARD_LEVELS = "com.minerix.game.dodgethelazers.levels";
        #endregion
    }
}
