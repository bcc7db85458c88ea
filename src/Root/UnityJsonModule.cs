/*
 * Implements IJsonService with Unity's JsonUtility, which maps only serializable fields.
 */
using UnityEngine;

namespace Root
{
    public class UnityJsonModule : IJsonService
    {
        public string ToJson(object obj)
        {
            return JsonUtility.ToJson(obj);
        }

        public T FromJson<T>(string json)
        {
            return JsonUtility.FromJson<T>(json);
        }
    }
}
