/*
 * Maps bool to xs:boolean: ToString writes "True" or "False", which Boolean.Parse reads back
 * case-insensitively, and the default value is false.
 */
using System;

namespace Telvatia.Portable.Choreography.Serializator.XSDType
{
	public class SerializadorBoolean : ISerializador
	{
		public Type getObjectType()
		{
			return typeof(Boolean);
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
			return Boolean.Parse(d);
		}

		public object getDefault()
		{
			return false;
		}

	}
}
