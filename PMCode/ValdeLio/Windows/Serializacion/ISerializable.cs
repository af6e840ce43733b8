/*
 * Contract for objects that serialize themselves to a string and expose their schema.
 */
using System.Xml.Serialization;

namespace ValdeLio.Windows.Serializacion
{
    public interface ISerializable
    {
        string Serializa();
        string GetEsquemaSerializacion();
    }
}
