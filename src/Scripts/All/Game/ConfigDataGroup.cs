/*
 * Holds four persisted on/off settings, all defaulting to true. Each setter writes its value and
 * raises GameConfigChangedEvent, which AudioController handles by muting or unmuting its music and
 * effects sources. Readers use the read-only properties.
 */
using UnityEngine;
using Utilities.Pattern.Data;
using Utilities.Common;

namespace DALVILIO {
    public class ConfigDataGroup : DataGroup {

        #region Fields
        private BoolData mEnableSfx;
        private BoolData mEnableMusic;
        private BoolData mEnableVibration;
        private BoolData mEnableDistortionFX;
        #endregion

        #region Properties
        public bool enableSfx { get { return mEnableSfx.Value; } }
        public bool enableMusic { get { return mEnableMusic.Value; } }
        public bool enableVibration { get { return mEnableVibration.Value; } }
        public bool enableDisortionFX { get { return mEnableDistortionFX.Value; } }

        #endregion
        /// <summary>
        /// The numbers 0–3 are the slots each setting is stored under in this group; changing them
        /// would read different saved values.
        /// </summary>
        public ConfigDataGroup (int pId, DataSaver pSaver) : base (pId, pSaver) {
            mEnableSfx = CreateBoolData (0, true);
            mEnableMusic = CreateBoolData (1, true);
            mEnableVibration = CreateBoolData (2, true);
            mEnableDistortionFX = CreateBoolData (3, true);
        }

        /// <summary>
        /// The event is raised even when the value does not change.
        /// </summary>
        public void EnableSFX (bool pVal) {
            mEnableSfx.Value = pVal;
            EventDispatcher.JustRaise (new GameConfigChangedEvent ());
        }
        public void EnableMusic (bool pVal) {
            mEnableMusic.Value = pVal;
            EventDispatcher.JustRaise (new GameConfigChangedEvent ());
        }
        public void EnableVibration (bool pVal) {
            mEnableVibration.Value = pVal;
            EventDispatcher.JustRaise (new GameConfigChangedEvent ());
        }
        public void EnableDistortionFX (bool pVal) {
            mEnableDistortionFX.Value = pVal;
            EventDispatcher.JustRaise (new GameConfigChangedEvent ());
        }
    }

}
