/*
 * Contract for one type's string conversion, default value, CLR type and XSD type name.
 */
using System;
using System.Xml.Schema;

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
