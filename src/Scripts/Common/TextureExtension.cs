/*
 * Lets Unity serialize dictionaries by copying the entries into parallel key and value arrays
 * before serialization and rebuilding the dictionary from them afterwards. Concrete [Serializable]
 * subclasses fix the key and value types.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class SerializableDictionary<K, V> : ISerializationCallbackReceiver
{
    [SerializeField]
    private K[] keys;
    [SerializeField]
    private V[] values;

    public Dictionary<K, V> dictionary;

    /// <summary>
    /// A directly constructed instance has a null dictionary until it is deserialized, so New
    /// supplies an empty one.
    /// </summary>
    public static T New<T>() where T : SerializableDictionary<K, V>, new()
    {
        var dic = new T();
        dic.dictionary = new Dictionary<K, V>();
        return dic;
    }

    public void OnAfterDeserialize()
    {
        var count = keys.Length;
        dictionary = new Dictionary<K, V>(count);
        for (int i = 0; i < count; i++){
            // The indexer means a repeated key keeps its last value. The arrays are then dropped
            // until the next serialization.
            dictionary[keys[i]] = values[i];
        }
        keys = null;
        values = null;
    }

    public void OnBeforeSerialize()
    {
        // Keys and values are written at the same index, so the pairs stay matched.
        var count = dictionary.Count;
        keys = new K[count];
        values = new V[count];
        var i = 0;
        foreach (var kvp in dictionary)
        {
            keys[i] = kvp.Key;
            values[i] = kvp.Value;
            ++i;
        }
    }
}

[System.Serializable]
public class StringIntDictionary : SerializableDictionary<string, int>
{

}

[System.Serializable]
public class GameObjectFloatDictionary : SerializableDictionary<GameObject, float>
{

}

[System.Serializable]
public class EnLanguageStringDictionary : SerializableDictionary<enLanguage, string>
{

}
