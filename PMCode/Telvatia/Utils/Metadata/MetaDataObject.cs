/*
 * One named metadata value ready for data-contract serialization. Value itself is not serialized:
 * before writing, it is turned into text and a type label held in serialization and tipo, and
 * after reading, Value is rebuilt from them.
 */
using Telvatia.Portable.Choreography.Serializator.XSDType;
using System;
using System.Runtime.Serialization;

namespace Telvatia.Utils.Metadata
{  
      
    [Serializable]
    [DataContract]
    public class MetaDataObject
    {
        [DataMember]
        public string Name { get; set; }

        [IgnoreDataMember]
        public object Value;

        [DataMember]
        public string tipo { get; set; }
        [DataMember]
        public string serialization { get; set; }

        [OnSerializing]
        void SerializeObject(StreamingContext ctx)
        {
            // A null Value leaves both strings unchanged rather than clearing them.
            if (Value != null)
            {
                String t = null;
                this.serialization = ConvertidorTipoXSD2.ToXSDType(Value, out t);
                this.tipo = t;
            }
        }

        [OnDeserialized]
        void DeserializeObject(StreamingContext ctx)
        {
            // When serialization is null, Value stays null after deserialization.
            if (this.serialization != null)
            {
                this.Value = ConvertidorTipoXSD2.FromXSDType(this.serialization, tipo);
            }
        }

        public MetaDataObject() { }

        public MetaDataObject(string name, object val)
        {
            Name = name;
            Value = val;
        }

    }
}
