/*
 * Registers double under the name "xs:double" and converts with the invariant culture, so the text
 * is the same on every locale, for example 1.5 always becomes "1.5".
 */
using System;

namespace Telvatia.Portable.Choreography.Serializator.XSDType
{
    public class SerializadorDouble : ISerializador
    {
        #region ISerializador Members

        public Type getObjectType()
        {
            return typeof(double);
        }

        public string getObjectXSDName()
        {
            return "xs:double";
        }


        public string Serializa(object d)
        {
            return Convert.ToString(d, System.Globalization.CultureInfo.InvariantCulture);
        }

        public object Deserializa(string d)
        {
            return double.Parse(d, System.Globalization.CultureInfo.InvariantCulture);
        }

        public object getDefault()
        {
            // A boxed zero, which getDefaultObject returns for "xs:double".
            return 0D;
        }

        #endregion ISerializador Members
    }
}
