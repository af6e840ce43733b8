/*
 * Copies an object graph by serializing it with BinaryFormatter into an in-memory stream and
 * deserializing it straight back, so T and everything it references must be serializable.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Telvatia.Utils
{
    public class CloneHelper
    {
        public static T DeepClone<T>(T obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();

                //serialize it to the stream
                formatter.Serialize(ms, obj);
                // Rewinds to the start; without this, Deserialize would begin reading at the end
                // of the data just written.
                ms.Position = 0;

                //deserialize and return
                return (T)formatter.Deserialize(ms);
            }
        }
    }
}
