using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// JsonUtility can't write a list on its own, so the list goes inside a wrapper object.
/// </summary>
public static class JSonManager
{
    [System.Serializable]
    public class Wrapper<T>
    {
        public List<T> list;
    }

    public static string ToJson<T>(List<T> list)
    {
        return JsonUtility.ToJson(new Wrapper<T> { list = list });
    }

    public static List<T> FromJson<T>(string json)
    {
        return JsonUtility.FromJson<Wrapper<T>>(json).list;
    }
}
