/*
 * Maps string to xs:string with an empty default. Deserializa returns the text unchanged, and
 * Serializa relies on ToString, so a null argument throws NullReferenceException.
 */
using System;

namespace Telvatia.Portable.Choreography.Serializator.XSDType
{
    public class SerializadorString : ISerializador
    {
        #region ISerializador Members

        public Type getObjectType()
        {
            return typeof(string);
        }

        public string getObjectXSDName()
        {
            return "xs:string";
        }


        public string Serializa(object d)
        {
            return d.ToString();
        }

        public object Deserializa(string d)
        {
            return d;
        }

        public object getDefault()
        {
            return "";
        }

        #endregion ISerializador Members
    }
}
