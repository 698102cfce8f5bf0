/*
 * An asset, loaded lazily from Resources, that holds the home koreography, the playable
 * koreographies and the music definitions. Koreographies are looked up by name without regard to
 * case. Music is looked up by id, and both lookups return null when nothing matches. InitData
 * replaces the music list with definitions parsed from the "Musics" data.
 */
using System.Collections.Generic;
using SonicBloom.Koreo;
using UnityEngine;
using Utilities;
using Utilities.Common;

namespace DALVILIO
{
    [CreateAssetMenu(fileName = "LevelsCollection", menuName = "Assets/Collections/Create Levels Collection")]
    public class LevelsCollection : ScriptableObject
    {
        private static LevelsCollection mInstance;

        public static LevelsCollection instance
        {
            get
            {
                // Loaded on first access and cached, so later calls reuse the same asset.
                if (mInstance == null)
                {
                    mInstance = Resources.Load<LevelsCollection>("Collections/LevelsCollection");
                }
                return mInstance;
            }
        }

        public Koreography homeKoreo;
        public List<Koreography> playKoreos;
        public List<MusicDefinition> musics;

        public Koreography GetKoreo(string pName)
        {
            for (int i = 0; i < playKoreos.Count; i++)
            {
                // Both names are lowercased, so a match ignores letter case.
                if (playKoreos[i].name.ToLower() == pName.ToLower())
                {
                    return playKoreos[i];
                }
            }
            return null;
        }

        public MusicDefinition GetMusic(int pId)
        {
            for (int i = 0; i < musics.Count; i++)
            {
                if (musics[i].id == pId)
                {
                    return musics[i];
                }
            }
            return null;
        }

        public void InitData()
        {
            var content = DataParse.ParseData("Musics");
            // Replaces the whole music list instead of merging into it.
            musics = JsonHelper.GetJsonList<MusicDefinition>(content);
        }
    }
}
