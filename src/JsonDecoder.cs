using UnityEngine;

public static class JsonDecoder
{
    /// <summary>
    /// An empty object instead of null when there is no data, so fields can be read before any error check.
    /// </summary>
    public static T FromJson<T>(string data) where T : new()
    {
        if (string.IsNullOrEmpty(data))
        {
            return new T();
        }

        return JsonUtility.FromJson<T>(data);
    }
}
