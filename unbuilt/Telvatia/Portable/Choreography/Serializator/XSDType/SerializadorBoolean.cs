/*
 * Maps bool to xs:boolean. Serializa writes "True" or "False" via ToString, and Deserializa uses
 * bool.Parse, which accepts only true or false in any letter case and throws FormatException on
 * other text.
 */
using System;

namespace Telvatia.Portable.Choreography.Serializator.XSDType
{
    public class SerializadorBoolean : ISerializador
    {
        #region ISerializador Members

        public Type getObjectType()
        {
            return typeof(bool);
        }

        public string getObjectXSDName()
        {
            return "xs:boolean";
        }


        public string Serializa(object d)
        {
            return d.ToString();
        }

        public object Deserializa(string d)
        {
            return bool.Parse(d);
        }

        public object getDefault()
        {
            return false;
        }

        #endregion ISerializador Members
    }
}
