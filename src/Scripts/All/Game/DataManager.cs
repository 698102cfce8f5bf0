/*
 * Finds itself lazily as a singleton and, on Load, registers three data groups (player, config,
 * level) under IDs 0, 1 and 2. All three share one DataSaver named "game", so their values are
 * kept together.
 */
using UnityEngine;
using Utilities.Pattern.Data;

using Utilities.Common;

namespace DALVILIO {
    public class DataManager : BaseDataManager {

        private static DataManager mInstance;
        public static DataManager Instance {
            get {
                if (mInstance == null) {
                    mInstance = FindObjectOfType<DataManager> ();
                }
                return mInstance;
            }
        }

        public PlayerDataGroup playerGroup { get; private set; }
        public ConfigDataGroup configGroup { get; private set; }
        public LevelDataGroup levelGroup { get; private set; }

        #region Data Methods
        protected override void Load () {
            var saver = new DataSaver ("game");
            playerGroup = AddDataGroup<PlayerDataGroup> (new PlayerDataGroup (0, saver));
            configGroup = AddDataGroup<ConfigDataGroup> (new ConfigDataGroup (1, saver));
            levelGroup = AddDataGroup<LevelDataGroup> (new LevelDataGroup (2, saver));
        }
        #endregion
    }
}
