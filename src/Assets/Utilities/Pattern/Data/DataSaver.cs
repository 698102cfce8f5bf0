/*
 * Keeps one table of string values per key in memory, filled from <key>.json in
 * Application.persistentDataPath when constructed if that file exists; Get gives null for a
 * missing key, Set overwrites, and Save writes the whole table back as JSON.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Utilities.Pattern.Data
{
    // Keeps the values saved under its key, in a file under Application.persistentDataPath.
    public class DataSaver
    {
        private string mPath;
        private Dictionary<string, string> mValues = new Dictionary<string, string>();

        public DataSaver(string pKey)
        {
            mPath = Path.Combine(Application.persistentDataPath, pKey + ".json");
            if (File.Exists(mPath))
            {
                mValues = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(mPath));
            }
        }

        internal string Get(string pKey)
        {
            return mValues.TryGetValue(pKey, out string value) ? value : null;
        }

        internal void Set(string pKey, string pValue)
        {
            mValues[pKey] = pValue;
        }

        internal void Save()
        {
            // The folder is made first, since the persistent data path may not exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(mPath));
            File.WriteAllText(mPath, JsonSerializer.Serialize(mValues));
        }
    }
}
