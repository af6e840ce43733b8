/*
 * Maps DateTime to xs:dateTime as day/month/year hours:minutes:seconds in the invariant culture,
 * so fractional seconds and the DateTimeKind are not carried; the default value is
 * DateTime.MinValue.
 */
using System;

namespace Telvatia.Portable.Choreography.Serializator.XSDType
{
	public class SerializadorDateTime : ISerializador
	{
		public Type getObjectType()
		{
			return typeof(DateTime);
		}

		public string getObjectXSDName()
		{
			return "xs:dateTime";
		}

		private string Serializa(DateTime d)
		{
			return d.ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
		}

		public object Deserializa(string d)
		{
			return DateTime.ParseExact(d, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Anything other than a boxed DateTime makes this cast throw InvalidCastException.
		/// </summary>
		public string Serializa(object d)
		{
			return Serializa((DateTime)d);
		}

		public object getDefault()
		{
			return DateTime.MinValue;

		}

	}
}
