using Newtonsoft.Json;
using System.IO;

namespace Telvatia.Portable.Utils.Serialization
{
    public class StreamHelper
    {
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024]; // read in chunks of 16KB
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



        public static T CreateFromJsonStream<T>(Stream stream)
        {
            var serializer = new JsonSerializer();
            T cfgObj;
            using (StreamReader sr = new StreamReader(stream))
            {
                cfgObj = (T)serializer.Deserialize(sr, typeof(T));

            }
            return cfgObj;
        }

    }

}
