using System.Collections.Generic;
using UnityEngine;

namespace Utilities.Pattern.Data
{
    public abstract class BaseDataManager : MonoBehaviour
    {
        private List<DataGroup> mGroups = new List<DataGroup>();

        // Load makes the groups; their values are read from the savers as they are made.
        public void Init()
        {
            Load();
            foreach (var group in mGroups)
            {
                group.PostLoad();
            }
        }

        protected abstract void Load();

        protected T AddDataGroup<T>(T pGroup) where T : DataGroup
        {
            mGroups.Add(pGroup);
            return pGroup;
        }

        // Not immediately: the values are written when the application quits.
        public void Save(bool immediately)
        {
            if (immediately)
            {
                foreach (var group in mGroups)
                {
                    group.saver.Save();
                }
            }
        }

        private void OnApplicationQuit()
        {
            Save(true);
        }
    }
}
