/*
 * Maps float to xs:float; ToString and float.Parse both use the current culture's number format,
 * and the default value is 0.
 */
using System;

namespace Telvatia.Portable.Choreography.Serializator.XSDType
{
	public class SerializadorFloat : ISerializador
	{
		public Type getObjectType()
		{
			return typeof(Single);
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
			return (Single)0;
		}

	}
}
