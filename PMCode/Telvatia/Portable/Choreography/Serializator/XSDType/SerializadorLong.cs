/*
 * Maps long to xs:long through ToString and long.Parse; the default value is a boxed Int64 zero,
 * not an Int32.
 */
using System;

namespace Telvatia.Portable.Choreography.Serializator.XSDType
{
	public class SerializadorLong : ISerializador
	{
		public object getDefault()
		{
			return 0l;
		}

		public Type getObjectType()
		{
			return typeof(long);
		}

		public string getObjectXSDName()
		{
			return "xs:long";
		}

		public string Serializa(object d)
		{
			return d.ToString();
		}

		public object Deserializa(string d)
		{
			return long.Parse(d);
		}
	}
}
