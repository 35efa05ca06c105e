/*
 * Wraps JavaScriptSerializer, creating a new serializer per call. Deserializing is static, while
 * serializing needs an instance, as in new JsonHelper().SerializeObject(obj).
 */
using System.Web.Script.Serialization;

namespace NORTATRO.HWG.Server.Common
{
    /// <summary>
    /// json 序列化与反序列化（JavaScriptSerializer）
    /// </summary>
    public class JsonHelper
    {
        public static T DeserializeObject<T>(string json)
        {
            return new JavaScriptSerializer().Deserialize<T>(json);
        }

        public string SerializeObject(object obj)
        {
            return new JavaScriptSerializer().Serialize(obj);
        }
    }
}
