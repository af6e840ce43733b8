using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Telvatia.Portable.Utils.Serialization
{
    public class ObjectSerializer2
    {
        public static string ToJson(object o, JsonSerializerSettings sett = null)
        {
            if (sett == null) sett = bsettings;
            return JsonConvert.SerializeObject(o, sett);
        }

        public static T FromJson<T>(string s, JsonSerializerSettings sett = null)
        {
            if (sett == null) sett = bsettings;
            return JsonConvert.DeserializeObject<T>(s, sett);
        }

        public static object FromJson(string s, Type t, JsonSerializerSettings sett = null)
        {
            if (sett == null) sett = bsettings;
            return JsonConvert.DeserializeObject(s, t, sett);
        }

        public static JsonSerializerSettings bsettings = new JsonSerializerSettings();



        public static T JsonClone<T>(T obj, JsonSerializerSettings sett = null)
        {
            return FromJson<T>(ToJson(obj, sett), sett);
        }
        public static JObject CreateDynamicObjectFromJson(String json)
        {
            JObject obj = JObject.Parse(json);
            return obj;
        }

        public static Stream ToBinaryStream(object o)
        {
            var binaryFormatter = new BinaryFormatter();
            MemoryStream memStr = new MemoryStream();
            binaryFormatter.Serialize(memStr, o);
            memStr.Position = 0;
            return memStr;
        }

        public static byte[] ToBinary(object o)
        {
            var binaryFormatter = new BinaryFormatter();
            MemoryStream memStr = new MemoryStream();
            binaryFormatter.Serialize(memStr, o);
            return memStr.ToArray();
        }

        public static T FromBinary<T>(byte[] o)
        {
            var binaryFormatter = new BinaryFormatter();
            var sr = new MemoryStream(o);
            return (T)binaryFormatter.Deserialize(sr);
        }

        public static T BinaryClone<T>(T obj)
        {
            return FromBinary<T>(ToBinary(obj));
        }
    }
}
