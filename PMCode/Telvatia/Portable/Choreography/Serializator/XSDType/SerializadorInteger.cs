/*
 * Maps int to xs:integer, so reading a value outside the Int32 range makes int.Parse throw
 * OverflowException; the default value is 0.
 */
using System;

namespace Telvatia.Portable.Choreography.Serializator.XSDType
{
	public class SerializadorInteger : ISerializador
	{
		public Type getObjectType()
		{
			return typeof(int);
		}

		public string getObjectXSDName()
		{
			return "xs:integer";
		}

		public string Serializa(object d)
		{
			return d.ToString();
		}

		public object Deserializa(string d)
		{
			return int.Parse(d);
		}

		public object getDefault()
		{
			return (int)0;
		}

	}
}
