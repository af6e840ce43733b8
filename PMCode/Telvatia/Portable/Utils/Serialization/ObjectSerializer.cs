using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;

namespace Telvatia.Portable.Utils.Serialization
{
    public class ObjectSerializer
    {
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        public static string ToJson(object o)
        {
            return JsonConvert.SerializeObject(o);
        }

        public static T FromJson<T>(string s)
        {
            return JsonConvert.DeserializeObject<T>(s);
        }

        public static object FromJson(string s, Type t)
        {
            return JsonConvert.DeserializeObject(s, t);
        }

        public static T JsonClone<T>(T obj)
        {
            return FromJson<T>(ToJson(obj));
        }
        public static JObject CreateDynamicObjectFromJson(String json)
        {
            JObject obj = JObject.Parse(json);
            return obj;
        }
    }
}
