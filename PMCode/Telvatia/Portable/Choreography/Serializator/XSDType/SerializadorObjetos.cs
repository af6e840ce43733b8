/*
 * Converts values to and from text for message payloads. Serializing looks up a registered
 * converter by CLR type; deserializing looks one up by XSD name. Anything unregistered falls back
 * to JSON, tagged with "xs:" plus the type's full name. The constructor registers each converter
 * in both dictionaries, so a registered type and its XSD name reach the same converter. Default is
 * one shared instance.
 */
using Telvatia.Portable.Utils.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvatia.Portable.Choreography.Serializator.XSDType
{
	public class SerializadorObjetos
	{
		public static SerializadorObjetos Default = new SerializadorObjetos();

		Dictionary<Type, ISerializador> dictype = new Dictionary<Type, ISerializador>();
		Dictionary<string, ISerializador> dicxsdname = new Dictionary<string, ISerializador>();



		public SerializadorObjetos()
		{
			AgregaSerializador(new SerializadorString());
			AgregaSerializador(new SerializadorInteger());
			AgregaSerializador(new SerializadorDouble());
			AgregaSerializador(new SerializadorFloat());
			AgregaSerializador(new SerializadorBoolean());
			AgregaSerializador(new SerializadorDateTime());
			AgregaSerializador(new SerializadorBase64binary());
			AgregaSerializador(new SerializadorLong());
		}

		private void AgregaSerializador(ISerializador ser)
		{
			// Dictionary.Add throws on a duplicate key, so two converters sharing a type or an XSD
			// name make the constructor fail.
			dictype.Add(ser.getObjectType(), ser);
			dicxsdname.Add(ser.getObjectXSDName(), ser);
		}

		public bool TipoSerializable(Type t)
		{
			return dictype.ContainsKey(t);
		}

		public string Serializar(object o, out string xsdname)
		{
			// The lookup uses the value's exact runtime type, so a null o throws at GetType.
			if (dictype.ContainsKey(o.GetType()))
			{
				xsdname= (dictype[o.GetType()].getObjectXSDName());
				return dictype[o.GetType()].Serializa(o);
			}
			else
			{
				return SerializacionDefecto(o, out xsdname);
			}
		}

		public object Deserializar(string o,string xsdname)
		{
			if (dicxsdname.ContainsKey(xsdname))
			{
				return dicxsdname[xsdname].Deserializa(o);
			}
			else
			{
				return DeserializacionDefecto(o, xsdname);
			}
		}

		private object DeserializacionDefecto(string o, string xsdname)
		{
			// Strips the prefix that SerializacionDefecto adds, so "xs:System.Guid" becomes
			// "System.Guid" before the type lookup.
			Type t = Type.GetType(xsdname.Remove(0, "xs:".Length));
			return ObjectSerializer.FromJson(o, t);
		}

		private string SerializacionDefecto(object o, out string xsdname)
		{
			string json= ObjectSerializer.ToJson(o);
			xsdname = "xs:" + o.GetType().FullName;
			return json;
		}



		public string getXSDName(Type t)
		{
			if (dictype.ContainsKey(t))
			{
				return dictype[t].getObjectXSDName();
			}
			return null;

		}

		public Type getTypefromXsdName(string xsdname)
		{
			// A null name maps to object, whereas a name that is not registered gives null.
			if (xsdname == null)
				return typeof(object);
			if (dicxsdname.ContainsKey(xsdname))
			{
				return dicxsdname[xsdname].getObjectType();
			}
			return null;

		}

		public object getDefaultObject(string xsdname)
		{
			if (xsdname == null)
				return null;
			if (dicxsdname.ContainsKey(xsdname))
			{
				return dicxsdname[xsdname].getDefault();
			}
			return null;

		}

		public string[] getXSDNames()
		{
			List<string> lista = new List<string>();
			foreach (string k in dicxsdname.Keys)
			{
				lista.Add(k);
			}
			return lista.ToArray();

		}


	}
}
