/*
 * Maps CLR values to and from string payloads tagged with XSD type names. The constructor
 * registers one ISerializador per primitive in two dictionaries, one keyed by CLR type and one by
 * XSD name, so lookups work in both directions. Serializar picks a serializer by the value's exact
 * runtime type, and Deserializar picks one by name. Anything unregistered falls back to JSON with
 * embedded type names, tagged "xs:" plus the type's full name, and Deserializar strips that prefix
 * again to find the type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Telvatia.Portable.Utils.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvatia.Portable.Choreography.Serializator.XSDType
{
    public class SerializadorObjetos2
    {
        public static SerializadorObjetos2 Default = new SerializadorObjetos2();
        /// <summary>
        /// Lookups use the exact Type, so a derived type does not match the entry for its base
        /// type.
        /// </summary>
        private Dictionary<Type, ISerializador> dictype = new Dictionary<Type, ISerializador>();

        private Dictionary<string, ISerializador> dicxsdname = new Dictionary<string, ISerializador>();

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
            // A null name maps to object, while an unknown non-null name gives null.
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
            List<string> Lista = new List<string>();
            foreach (string xsdname in dicxsdname.Keys)
            {
                Lista.Add(xsdname);
            }
            return Lista.ToArray();
        }

        public SerializadorObjetos2()
        {
            AgregaSerializador(new SerializadorString());
            AgregaSerializador(new SerializadorInteger());
            AgregaSerializador(new SerializadorDouble());
            AgregaSerializador(new SerializadorFloat());
            AgregaSerializador(new SerializadorBoolean());
            AgregaSerializador(new SerializadorBase64binary());
            AgregaSerializador(new SerializadorLong());
        }

        private void AgregaSerializador(ISerializador ser)
        {
            // Dictionary.Add throws on a repeated key, so every registered serializer needs its
            // own CLR type and its own XSD name.
            dictype.Add(ser.getObjectType(), ser);
            dicxsdname.Add(ser.getObjectXSDName(), ser);
        }

        public bool TipoSerializable(Type t)
        {
            return dictype.ContainsKey(t);
        }

        public string Serializar(object o, out string xsdname)
        {
            // A null value throws at GetType before any lookup happens.
            if (dictype.ContainsKey(o.GetType()))
            {
                xsdname = dictype[o.GetType()].getObjectXSDName();
                return dictype[o.GetType()].Serializa(o);
            }
            else
            {
                return SerializacionDefecto(o, out xsdname);
            }
        }

        public object Deserializar(string o, string xsdname)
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
            // Drops the first three characters, the "xs:" prefix that SerializacionDefecto adds,
            // so "xs:My.Ns.Foo" becomes "My.Ns.Foo" for Type.GetType to resolve.
            var type = Type.GetType(xsdname.Remove(0, 3));
            var jsDserializezato = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };
            var objetoDesserializado = ObjectSerializer2.FromJson(o, type, jsDserializezato);
            return objetoDesserializado;
        }

        private string SerializacionDefecto(object o, out string xsdname)
        {
            var jsDserializezato = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };

            string ret = ObjectSerializer2.ToJson(o, jsDserializezato);
            // This tag is what Deserializar receives back, and because it is not a registered name
            // it is routed to DeserializacionDefecto.
            xsdname = "xs:" + o.GetType().FullName;
            return ret;
        }
    }
}
