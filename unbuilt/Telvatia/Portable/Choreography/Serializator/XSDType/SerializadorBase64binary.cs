/*
 * Converts byte arrays to and from xs:base64Binary text with Convert's Base64 methods; an empty
 * array is the default. The object overload casts with as, so a non-array argument arrives as null
 * and Convert.ToBase64String throws ArgumentNullException.
 */
using System;

namespace Telvatia.Portable.Choreography.Serializator.XSDType
{
    public class SerializadorBase64binary : ISerializador
    {
        #region ISerializador Members

        public Type getObjectType()
        {
            return typeof(byte[]);
        }

        public string getObjectXSDName()
        {
            return "xs:base64Binary";
        }

        /// <summary>
        /// For example, bytes {1, 2, 3} become "AQID".
        /// </summary>
        public string Serializa(byte[] d)
        {
            return Convert.ToBase64String(d);
        }

        public object Deserializa(string d)
        {
            return Convert.FromBase64String(d);
        }

        public object getDefault()
        {
            return new byte[0];
        }

        public string Serializa(object d)
        {
            return Serializa(d as byte[]);
        }

        #endregion ISerializador Members
    }
}
