using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// JSON reading and writing for saves, server responses and Facebook results (Newtonsoft.Json).
/// </summary>
public static class JsonUtil
{
    #region Public Methods

    public static string Serialize(object value)
    {
        return JsonConvert.SerializeObject(value);
    }

    /// <summary>
    /// Throws on JSON that does not fit T.
    /// </summary>
    public static T Deserialize<T>(string json)
    {
        return JsonConvert.DeserializeObject<T>(json);
    }

    /// <summary>
    /// Coroutine that yields the deserialized T; bad JSON throws out of it (a JellyCoroutine
    /// keeps that as its Exception).
    /// </summary>
    public static IEnumerator DeserializeAsync<T>(string json)
    {
        yield return Deserialize<T>(json);
    }

    /// <summary>
    /// Coroutine that deserializes the JSON and hands the result to the callback. On bad JSON the
    /// callback is not called.
    /// </summary>
    public static IEnumerator LoadJsonData<T>(string json, Action<T> callback)
    {
        T result;
        try
        {
            result = Deserialize<T>(json);
        }
        catch (Exception e)
        {
            Debug.LogWarning("JsonUtil: could not read " + typeof(T).Name + ": " + e.Message);
            yield break;
        }

        if (callback != null)
        {
            callback(result);
        }
    }

    #endregion
}
