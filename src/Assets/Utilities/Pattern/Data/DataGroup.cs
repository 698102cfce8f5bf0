/*
 * Builds dotted keys for saved values and ties each value to one DataSaver. A root group's key is
 * its id. A subgroup appends its id to its parent's key and shares its saver. A value appends its
 * own id, so value 3 in subgroup 2 of group 1 is stored as "1.2.3". A SavedData reads its string
 * once, when created, and on each set writes the new string into the saver's table, which reaches
 * disk only when the saver saves.
 */
using System;
using System.Globalization;

namespace Utilities.Pattern.Data
{
    // A group of saved values; each value is kept under its group's path and its own id.
    public class DataGroup
    {
        public int id { get; private set; }
        internal DataSaver saver { get; private set; }
        private string mKey;

        public DataGroup(int pId, DataSaver pSaver)
        {
            id = pId;
            saver = pSaver;
            mKey = pId.ToString();
        }

        public DataGroup(int pId, DataGroup pParent)
        {
            id = pId;
            saver = pParent.saver;
            mKey = pParent.mKey + "." + pId;
        }

        public virtual void PostLoad()
        {
        }

        protected DataGroup CreateSubGroup(int pId)
        {
            return new DataGroup(pId, this);
        }

        protected BoolData CreateBoolData(int pId, bool pDefault)
        {
            return new BoolData(mKey + "." + pId, saver, pDefault);
        }

        protected IntegerData CreateIntData(int pId, int pDefault)
        {
            return new IntegerData(mKey + "." + pId, saver, pDefault);
        }

        protected FloatData CreateFloatData(int pId, float pDefault)
        {
            return new FloatData(mKey + "." + pId, saver, pDefault);
        }
    }

    public class SavedData<T>
    {
        private string mKey;
        private DataSaver mSaver;
        private T mValue;

        internal SavedData(string pKey, DataSaver pSaver, T pDefault)
        {
            mKey = pKey;
            mSaver = pSaver;
            string saved = pSaver.Get(pKey);
            // A missing key gives pDefault; otherwise ChangeType parses with the invariant
            // culture, e.g. "0.5" gives 0.5f for a FloatData, and text that T can't parse throws
            // here, at creation.
            mValue = saved == null ? pDefault : (T)Convert.ChangeType(saved, typeof(T), CultureInfo.InvariantCulture);
        }

        public T Value
        {
            get
            {
                return mValue;
            }
            set
            {
                mValue = value;
                // The invariant culture keeps a dot in floats, and bools become "True" or "False",
                // the forms the constructor reads back.
                mSaver.Set(mKey, Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }
    }

    public class BoolData : SavedData<bool>
    {
        internal BoolData(string pKey, DataSaver pSaver, bool pDefault) : base(pKey, pSaver, pDefault)
        {
        }
    }

    public class IntegerData : SavedData<int>
    {
        internal IntegerData(string pKey, DataSaver pSaver, int pDefault) : base(pKey, pSaver, pDefault)
        {
        }
    }

    public class FloatData : SavedData<float>
    {
        internal FloatData(string pKey, DataSaver pSaver, float pDefault) : base(pKey, pSaver, pDefault)
        {
        }
    }
}
