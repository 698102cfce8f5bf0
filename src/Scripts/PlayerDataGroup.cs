/*
 * Saved player values: a play counter, an ads-removed flag and a death counter. Each is created in
 * the constructor with its own index in this group and a default of 0 or false. The properties
 * read and write the underlying Value directly.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using EasyMobile;
using Utilities.Common;
using Utilities.Pattern.Data;

namespace DALVILIO
{
    // Player
    public class PlayerDataGroup : DataGroup
    {
        IntegerData mPlayCounter;
        BoolData mRemovedAds;
        IntegerData mDeadCounter;

        public bool removedAds
        {
            get
            {
                return mRemovedAds.Value;
            }
            set
            {
                mRemovedAds.Value = value;
            }
        }

        public int playCounter
        {
            get {
                return mPlayCounter.Value;
            }
            set
            {
                mPlayCounter.Value = value;
            }
        }

        public int deadCounter
        {
            get
            {
                return mDeadCounter.Value;
            }
            set
            {
                mDeadCounter.Value = value;
            }
        }

        public PlayerDataGroup(int pId, DataSaver pDataSaver) : base(pId, pDataSaver)
        {
            // Indexes 0, 1 and 2 separate the three values within this group, so each index must
            // stay unique.
            mPlayCounter = CreateIntData(0, 0);
            mRemovedAds = CreateBoolData(1, false);
            mDeadCounter = CreateIntData(2, 0);
        }

        public override void PostLoad()
        {
            // Adds nothing beyond the base behavior.
            base.PostLoad();
        }
    }
}
