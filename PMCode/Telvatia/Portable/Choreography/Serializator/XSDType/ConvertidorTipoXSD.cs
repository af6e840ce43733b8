/*
 * Static front over one shared SerializadorObjetos: every call forwards to it, mapping values to
 * and from text tagged with an XSD type name, and types to and from those names.
 */
using System;
using Telvatia.Portable.Utils.Serialization;
namespace Telvatia.Portable.Choreography.Serializator.XSDType
{
	public class ConvertidorTipoXSD
	{

		/// <summary>
		/// Shared by every static method of the class.
		/// </summary>
		static SerializadorObjetos objser = new SerializadorObjetos();

		public static bool TipoValido(Type t)
		{
			return objser.TipoSerializable(t);
		}

		public static string ToXSDType(object obj, out string tipo)
		{
			return objser.Serializar(obj, out tipo);
		}

		public static string ToXSDType(Type t)
		{
			return objser.getXSDName(t);
		}

		public static Type FromXSDType(string t)
		{
			return objser.getTypefromXsdName(t);
		}

		public static object FromXSDType(string s, string tipo)
		{
			return objser.Deserializar(s, tipo);
		}
		public static object FromXSDType(string s, Type tipo)
		{
			// A type with no XSD serializer is read back from the JSON that Serializar writes for it.
			return objser.Deserializar(s, ToXSDType(tipo) ?? "xs:" + tipo.AssemblyQualifiedName);
		}


		public static object DefaultFromXSDType(string t)
		{
			return objser.getDefaultObject(t);
		}


	}
}
