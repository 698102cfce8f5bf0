// Stand-in for Unity's engine (UnityEngine), written for this project to run the game on plain .NET. Not Unity's code.
// Assets are files under <program folder>/Resources/: text as is, art as empty placeholders, the rest as JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine;

#region Assets
public class TextAsset : Object
{
    public string text { get; internal set; }
}

public static class Resources
{
    static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();

    public static T Load<T>(string pPath) where T : Object
    {
        return (T)Load(pPath, typeof(T));
    }

    public static Object Load(string pPath, Type pType)
    {
        string key = pType.FullName + ":" + pPath;
        if (sCache.TryGetValue(key, out Object cached))
            return cached;
        string file = Find(pPath);
        if (file == null)
            return null;
        string assetName = Path.GetFileNameWithoutExtension(file);
        Object asset;
        if (pType == typeof(TextAsset))
            asset = new TextAsset { text = File.ReadAllText(file) };
        else if (pType == typeof(Material))
            asset = new Material(assetName);
        else if (pType == typeof(Sprite))
            asset = new Sprite();
        else
        {
            asset = (Object)Serialization.New(pType);
            sCache[key] = asset;
            string json = File.ReadAllText(file);
            if (json.Trim().Length > 0)
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                    JsonUtility.Fill(asset, doc.RootElement);
            }
        }
        asset.name = assetName;
        sCache[key] = asset;
        return asset;
    }

    static string Find(string pPath)
    {
        string full = Path.Combine(AppContext.BaseDirectory, "Resources", pPath);
        string dir = Path.GetDirectoryName(full);
        if (!Directory.Exists(dir))
            return null;
        string stem = Path.GetFileName(full);
        foreach (string file in Directory.GetFiles(dir))
        {
            if (!file.EndsWith(".meta") && Path.GetFileNameWithoutExtension(file) == stem)
                return file;
        }
        return File.Exists(full) ? full : null;
    }
}

#endregion

#region Json
public static class JsonUtility
{
    public static T FromJson<T>(string pJson)
    {
        object result = Serialization.New(typeof(T));
        using (JsonDocument doc = JsonDocument.Parse(pJson))
            Fill(result, doc.RootElement);
        return (T)result;
    }

    internal static void Fill(object pTarget, JsonElement pJson)
    {
        if (pJson.ValueKind != JsonValueKind.Object)
            return;
        foreach (FieldInfo f in Serialization.Fields(pTarget.GetType()))
        {
            if (pJson.TryGetProperty(f.Name, out JsonElement value))
                f.SetValue(pTarget, Read(value, f.FieldType, f.GetValue(pTarget)));
        }
    }

    static object Read(JsonElement pJson, Type pType, object pCurrent)
    {
        if (pJson.ValueKind == JsonValueKind.Null)
            return pType.IsValueType ? pCurrent : null;
        // A JSON string in a field of an Object type loads the resource at that path, which
        // Unity's JsonUtility does not do.
        if (typeof(Object).IsAssignableFrom(pType) && pJson.ValueKind == JsonValueKind.String)
            return Resources.Load(pJson.GetString(), pType);
        if (pType == typeof(string))
            return pJson.ValueKind == JsonValueKind.String ? pJson.GetString() : pJson.GetRawText();
        if (pType == typeof(bool))
            return pJson.ValueKind == JsonValueKind.True || (pJson.ValueKind == JsonValueKind.Number && pJson.GetDouble() != 0);
        if (pType.IsEnum)
        {
            // Enum names given as strings are parsed here, while Unity's JsonUtility reads enums
            // only as numbers.
            if (pJson.ValueKind == JsonValueKind.String)
                return Enum.Parse(pType, pJson.GetString());
            return Enum.ToObject(pType, pJson.GetInt64());
        }
        if (pType.IsPrimitive || pType == typeof(decimal))
            return Convert.ChangeType(pJson.GetDouble(), pType);
        if (pType.IsArray)
        {
            Type element = pType.GetElementType();
            Array arr = Array.CreateInstance(element, pJson.GetArrayLength());
            int i = 0;
            foreach (JsonElement item in pJson.EnumerateArray())
                arr.SetValue(Read(item, element, null), i++);
            return arr;
        }
        if (pType.IsGenericType && pType.GetGenericTypeDefinition() == typeof(List<>))
        {
            Type element = pType.GetGenericArguments()[0];
            IList list = (IList)Activator.CreateInstance(pType);
            foreach (JsonElement item in pJson.EnumerateArray())
                list.Add(Read(item, element, null));
            return list;
        }
        object obj = pCurrent != null && !(pCurrent is Object) ? pCurrent : Serialization.New(pType);
        Fill(obj, pJson);
        return obj;
    }
}
#endregion
