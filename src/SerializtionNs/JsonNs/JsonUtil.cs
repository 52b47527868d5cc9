/*
 * Wraps Newtonsoft.Json's JsonConvert with default settings, so dictionaries, lists and plain
 * values can be serialized and parsed.
 */
using Newtonsoft.Json;

namespace FrameworkNs.SerializtionNs.JsonNs
{
    /// <summary>
    /// 通用Json: 支持字典, 列表与简单值(UnityEngine.JsonUtility不支持)
    /// </summary>
    public static class JsonUtil
    {
        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
