/*
 * Interface for converting objects to strings and back, exposing a default value, a Type and an
 * XSD name.
 */
using System;

namespace Telvatia.Portable.Choreography.Serializator.XSDType
{
    interface ISerializador
    {
        object getDefault();
        Type getObjectType();
        string getObjectXSDName();
        string Serializa(object d);
        object Deserializa(string d);
    }
}
