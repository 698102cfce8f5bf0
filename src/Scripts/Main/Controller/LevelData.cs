/*
 * Holds one level's saved state (completed flag and progress) next to its static definition. The
 * group builds one LevelData per definition parsed from the "Levels" data and keeps them sorted by
 * definition id. Lookups rely on that order: the "highest" level is the first uncompleted one in
 * sequence, or the last level when all are completed. GetNextLevel likewise returns the next
 * larger id.
 */
using System.Collections.Generic;
using Utilities.Pattern.Data;
using Utilities;
using Utilities.Common;
using UnityEngine;

namespace DALVILIO
{
    public class LevelData : DataGroup, System.IComparable<LevelData>
    {
        public LevelDefinition baseData { get; private set; }

        public BoolData completed;
        public FloatData progress;


        /// <summary>
        /// The completed flag and progress use slots 0 and 1 under this level's data group.
        /// </summary>
        public LevelData(int pIndex, DataGroup pParent, LevelDefinition pBaseData) : base(pIndex, pParent)
        {
            this.baseData = pBaseData;

            this.completed = this.CreateBoolData(0, false);
            this.progress = this.CreateFloatData(1, 0f);
        }

        public int CompareTo(LevelData other)
        {
            return this.baseData.CompareTo(other.baseData);
        }

        /// <summary>
        /// True when this level is the first uncompleted one, or the last level once every level is
        /// completed.
        /// </summary>
        public bool IsHighestLevel()
        {
            return DataManager.Instance.levelGroup.GetHighestLevel().id == this.id;
        }

        /// <summary>
        /// Because the list is sorted ascending, the first larger id is the next level. It returns
        /// null after the last level.
        /// </summary>
        internal LevelData GetNextLevel()
        {
            foreach(var level in DataManager.Instance.levelGroup.GetLevels())
            {
                if(level.id > id)
                    return level;
            }
            return null;
        }
    }

    public class LevelDataGroup : DataGroup
    {
        private DataGroup mLevelGroup;
        private List<LevelData> mLevels;

        public LevelDataGroup(int pId, DataSaver pDataSaver) : base(pId, pDataSaver)
        {
            // Every level is stored under sub-group 0 and indexed by its definition id.
            this.mLevelGroup = this.CreateSubGroup(0);
            this.mLevels = new List<LevelData>();

            var definitions = JsonHelper.GetJsonList<LevelDefinition>(DataParse.ParseData("Levels"));
            definitions?.Sort(); //<-- sort ascending levels

            if (definitions != null)
                foreach (var def in definitions)
                {
                    var level = new LevelData(def.id, mLevelGroup, def);
                    this.mLevels.Add(level);
                }

            mLevels.Sort(); //<-- sort ascending levels
        }

        public override void PostLoad()
        {
            base.PostLoad();
        }

        public List<LevelData> GetLevels()
        {
            return this.mLevels;
        }

        internal void UnlockAll()
        {
            for(int i = 0; i < this.mLevels.Count; i++)
            {
                this.mLevels[i].completed.Value = true;
            }
        }

        public LevelData GetLevel(int pId)
        {
            for(int i = 0; i < this.mLevels.Count; i++)
            {
                if(this.mLevels[i].id == pId)
                {
                    return this.mLevels[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Scans in id order, so earlier levels must be completed before later ones count as the
        /// highest.
        /// </summary>
        public LevelData GetHighestLevel()
        {
            for(int i = 0; i < mLevels.Count; i++)
            {
                if (!mLevels[i].completed.Value)
                {
                    return mLevels[i];
                }
            }

            return mLevels[mLevels.Count - 1];
        }
    }

    /// <summary>
    /// minRaysOfWave, maxRaysOfWave, rayTypes and rayChances are read in parallel by the same
    /// index.
    /// </summary>
    [System.Serializable]
    public class LevelDefinition : System.IComparable<LevelDefinition>
    {
        public int id;
        public int musicId;
        public float waveInterval;
        public float rayInterval;
        public int[] minRaysOfWave;
        public int[] maxRaysOfWave;

        public float moveTime;
        public int[] rayTypes;
        public float[] rayChances;
        public float deadRayChance;
        public float rotateSpeed;
        public float length;

        public int CompareTo(LevelDefinition other)
        {
            return this.id.CompareTo(other.id);
        }
    }
}
