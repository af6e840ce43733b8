/*
 * Maps float to xs:float. Both ToString and float.Parse use the current culture, so 1.5 is written
 * and read as "1,5" where the decimal separator is a comma.
 */
using System;

namespace Telvatia.Portable.Choreography.Serializator.XSDType
{
    public class SerializadorFloat : ISerializador
    {
        #region ISerializador Members

        public Type getObjectType()
        {
            return typeof(float);
        }

        public string getObjectXSDName()
        {
            return "xs:float";
        }


        public string Serializa(object d)
        {
            return d.ToString();
        }

        public object Deserializa(string d)
        {
            return float.Parse(d);
        }

        public object getDefault()
        {
            return 0F;
        }

        #endregion ISerializador Members
    }
}
