/*
 * Stores named object references as a serialized list and, after Unity deserializes it, copies
 * them into a dictionary so scripts can look them up by key. Lookups read only the dictionary, so
 * entries added to data at runtime are not found until the next deserialization.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class ReferenceCollectorData
{
    public string key;
    public UnityEngine.Object gameObject;
}

/// <summary>
/// Orders entries by key with an ordinal, case-sensitive comparison.
/// </summary>
public class ReferenceCollectorDataComparer : IComparer<ReferenceCollectorData>
{
    public int Compare(ReferenceCollectorData x, ReferenceCollectorData y)
    {
        return string.Compare(x.key, y.key, StringComparison.Ordinal);
    }
}

[Obsolete]
public class ReferenceCollector : MonoBehaviour, ISerializationCallbackReceiver
{
    public List<ReferenceCollectorData> data = new List<ReferenceCollectorData>();
    private readonly Dictionary<string, UnityEngine.Object> dict = new Dictionary<string, UnityEngine.Object>();

    /// <summary>
    /// Returns null when the key is missing or when the stored object is not a T.
    /// </summary>
    public T Get<T>(string key) where T : class
    {
        if (!this.dict.TryGetValue(key, out UnityEngine.Object dictGo))
        {
            return null;
        }
        return dictGo as T;
    }

    public UnityEngine.Object GetObject(string key)
    {
        if (!this.dict.TryGetValue(key, out UnityEngine.Object dictGo))
        {
            return null;
        }
        return dictGo;
    }

    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
        this.dict.Clear();
        // If a key repeats, the first entry in the list wins and later ones are skipped.
        foreach (var d in this.data)
        {
            if (!this.dict.ContainsKey(d.key))
                this.dict.Add(d.key, d.gameObject);
        }
    }
}
