/*
 * Maps Double to the name "xs:double" and converts values to and from text with the invariant
 * culture, so the decimal separator is "." on any machine.
 */
using System;

namespace Telvatia.Portable.Choreography.Serializator.XSDType
{
	public class SerializadorDouble : ISerializador
	{
		public Type getObjectType()
		{
			return typeof(Double);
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
			return Double.Parse(d, System.Globalization.CultureInfo.InvariantCulture);
		}

		public object getDefault()
		{
			return (Double)0;
		}


	}
}
