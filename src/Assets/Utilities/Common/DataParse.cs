/*
 * Loads a text asset from Resources/Data and reads a JSON array into a list by wrapping it as the
 * items field, since JsonUtility can't read a top-level array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utilities.Common
{
    public static class DataParse
    {
        public static string ParseData(string pName)
        {
            return Resources.Load<TextAsset>("Data/" + pName).text;
        }
    }

    public static class JsonHelper
    {
        [Serializable]
        private class Wrapper<T>
        {
            public List<T> items;
        }

        public static List<T> GetJsonList<T>(string pJson)
        {
            return JsonUtility.FromJson<Wrapper<T>>("{\"items\":" + pJson + "}").items;
        }
    }
}
