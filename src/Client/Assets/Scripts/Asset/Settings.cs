/*
 * ScriptableObject holding color groups and font materials. It is reached through a static
 * instance that is loaded lazily from the Resources path Collections/Settings on first access.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DALVILIO
{

	[CreateAssetMenu(fileName = "Settings", menuName = "Assets/Collections/Create Settings")]
    public class Settings : ScriptableObject
    {
        private static Settings mInstance;
        public static Settings instance
        {
            get
            {
                if (mInstance == null)
                    mInstance = Resources.Load<Settings>("Collections/Settings");
                return mInstance;
            }
        }


        public List<ColorGroup> colorGroups = new List<ColorGroup>();

        public Material fontMat1;
        public Material fontMat2;
        public Material fontDefaultMat;
        public Material fontThinMat;

        /// <summary>
        /// Any group is picked with equal chance. An empty list makes the indexing throw.
        /// </summary>
        public ColorGroup GetRandomColorGroup()
        {
            var index = UnityEngine.Random.Range(0, colorGroups.Count);
            return colorGroups[index];
        }
    }
}
