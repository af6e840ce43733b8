/*
 * Builds a set of named objects from XML: under the first object element, each child element names
 * a class in its class attribute, and its other attributes set members on the new instance. A
 * value wrapped in ## is a reference, by element name, to an instance built by an earlier sibling,
 * so element order matters. Plain values go through ActualizarPropiedad, which may convert strings
 * to a field's type. The result is the dictionary mapping element name to instance, not a
 * DeclarativeObject.
 */
using Telvatia.Portable.Choreography.Serializator.XSDType;
using Telvatia.Windows.Utils.Reflection;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Telvatia.Core3.Utils.core.Reflection
{
    public class DeclarativeObject
    {
        public String Name { get; set; }
        public String className { get; set; }
        public Dictionary<string, object> properties { get; set; }

        public static object fromXml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external resources such as DTDs or
            // entities.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            // Selects the first object element at any depth; its children are the objects to
            // build.
            XmlNode nodo = doc.SelectSingleNode("//object");
            var objetos = new Dictionary<String, object>();
            foreach (XmlNode objeto in nodo.ChildNodes)
            {
                var o = ObjectReflection2.CrearInstanciadeTipo(objeto.Attributes["class"].InnerText);
                foreach (XmlAttribute atributo in objeto.Attributes)
                {
                    if (atributo.Name != "class")
                    {
                        if (atributo.Value.StartsWith("##") && atributo.Value.EndsWith("##"))
                        {
                            // For "##motor##" (length 9), Substring(2, 5) gives "motor"; that name
                            // must already be stored, or the lookup throws KeyNotFoundException.
                            // References skip ActualizarPropiedad, so no conversion or catch
                            // applies.
                            var nvalue = objetos[atributo.Value.Substring(2, atributo.Value.Length - 4)];
                            ObjectReflection2.SetAttributo(o, atributo.Name, nvalue);
                        }
                        else
                        {
                            ActualizarPropiedad(o, atributo.Name, atributo.Value);
                        }
                    }
                }
                // A later element with the same name replaces the earlier instance.
                objetos[objeto.Name] = o;
            }
            return objetos;
        }

        /// <summary>
        /// Converts only when a public field with this name exists, the value is a string of
        /// another type, and TipoValido accepts the field type; otherwise the value is returned
        /// unchanged.
        /// </summary>
        private static object InfiereSerializacion(object obj, string campo, object valor)
        {
            var cf = obj.GetType().GetField(campo);
            if (cf != null && !cf.FieldType.Equals(valor.GetType()) && valor.GetType().Equals(typeof(string))
                && ConvertidorTipoXSD2.TipoValido(cf.FieldType))
            {
                valor = ConvertidorTipoXSD2.FromXSDType(valor.ToString(), cf.FieldType);
            }
            return valor;
        }

        private static void ActualizarPropiedad(object obj, string k, string v)
        {
            // A failing attribute only writes its name and stack trace; the instance is still
            // stored.
            try
            {
                object kvalue = v;
                kvalue = InfiereSerializacion(obj, k, kvalue);
                ObjectReflection2.SetAttributo(obj, k, kvalue);
            }
            catch (Exception exe)
            {
                Console.WriteLine("Error al inicializar la propiedad: " + k);
                Console.WriteLine(exe.StackTrace);
            }
        }
    }
}
