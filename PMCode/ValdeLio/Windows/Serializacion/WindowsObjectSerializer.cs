/*
 * Converts objects to and from bytes and XML text. The binary helpers run BinaryFormatter over a
 * MemoryStream. The XML helpers use XmlSerializer in two ways: plainly (toXML/FromXML), or inside
 * an "xts" wrapper element that ToXmlSerializedString builds and FromXmlSerializedString reads
 * back. Strings and Int32 values become one tagged child; any other type stores its serialized XML
 * as text, together with its type and assembly names so the reader can load the type.
 * SerializarObjetoporEsquema fills a space-separated template from an object's public fields and
 * uses that wrapper for values that are not ISerializable.
 */
using System;
using System.Linq;

using System.Reflection;
using System.IO;
using System.Xml;

using System.Xml.Schema;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Telvatia.Portable.Utils.Serialization;

namespace ValdeLio.Windows.Serializacion
{
    public class WindowsObjectSerializer : ObjectSerializer
    {
        /// <summary>
        /// Element names of the typed wrapper: the root, the type name, the assembly name and the
        /// serialized value used for types other than string and int.
        /// </summary>
        const string NodoXmlTypedString = "xts";
        const string NodoTipo = "Tipo";
        const string NodoAssembly = "Assembly";        
        const string NodoValor = "Valor";
        /// <summary>
        /// Each tag is written for the type name beside it; the type names are matched against
        /// GetType().ToString().
        /// </summary>
        const string STRINGTAG = "String";
        const string STRINGTYPE = "System.String";
        const string INTTAG = "Int";
        const string INTTYPE = "System.Int32";

        /// <summary>
        /// Default marker that flags a template token as a field placeholder.
        /// </summary>
        public const char LOCALIZADORVARIABLESDEFECTO = '?';

        /// <summary>
        /// FromBinarioMS rewinds the stream before reading, so the new stream's position does not
        /// matter.
        /// </summary>
        public static object FromBinario(byte[] b)
        {
            MemoryStream nm = new MemoryStream(b);

            return WindowsObjectSerializer.FromBinarioMS(nm);

        }

        public static byte[] ToBinario(Object objeto)
        {
            MemoryStream m = ToBinarioMS(objeto);
            return m.ToArray();
        }


        /// <summary>
        /// The stream is returned positioned at its end, so a reader must rewind it first, as
        /// FromBinarioMS does.
        /// </summary>
        public static MemoryStream ToBinarioMS(Object objeto)
        {
            MemoryStream mem = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(mem, objeto);
            return mem;
        }

        public static Object FromBinarioMS(MemoryStream mem)
        {
            mem.Position = 0;
            BinaryFormatter formatter = new BinaryFormatter();
            return formatter.Deserialize(mem);
            
        }

        public static string SerializarObjetoporEsquema(ISerializable obj)
        {
            return WindowsObjectSerializer.SerializarObjetoporEsquema(obj, LOCALIZADORVARIABLESDEFECTO);
        }

        /// <summary>
        /// The schema is split at single spaces, and each token starting with var names a public
        /// field. Example: schema "&lt;a&gt; ?Nombre &lt;/a&gt;" with Nombre = "x" returns
        /// "&lt;a&gt; " + the xts wrapper of "x" + " &lt;/a&gt;". An empty token from two adjacent
        /// spaces has no first character to test, and a name that is not a public field leaves
        /// GetField returning null.
        /// </summary>
        public static string SerializarObjetoporEsquema(ISerializable obj, char var)
        {
            string esq = obj.GetEsquemaSerializacion();
            string[] cs = esq.Split(' ');
            for (int i = 0; i < cs.Length; i++)
                if (cs[i][0] == var)
                {
                    // Replace removes every occurrence of the marker, so "?a?b" looks up field
                    // "ab".
                    string campo = cs[i].Replace(var.ToString(), "");
                    FieldInfo f = obj.GetType().GetField(campo);
                    if (f.GetValue(obj) is ISerializable)
                    {
                        ISerializable ser = f.GetValue(obj) as ISerializable;
                        cs[i] = ser.Serializa();
                    }
                    else
                    {
                        // A null field becomes an empty token, leaving only its surrounding
                        // spaces.
                        cs[i] = f.GetValue(obj) == null ? string.Empty : WindowsObjectSerializer.ToXmlSerializedString(f.GetValue(obj));                                               
                    }
                }
            // Tokens that are not placeholders are rejoined unchanged.
            return string.Join(" ", cs);
        }

        public static String toXML(Object obj)
        {
            using (var sw = new StringWriter())
            {
                XmlSerializer xmls = new XmlSerializer(obj.GetType());
                xmls.Serialize(sw, obj);
                sw.Flush();
                return sw.ToString();
            }
        }

        /// <summary>
        /// The text must be XML written for exactly T, such as toXML output for an object of type
        /// T.
        /// </summary>
        public static T FromXML<T>(String obj)
        {
            using (StringReader sr  = new StringReader (obj))
            {
                XmlSerializer xmls = new XmlSerializer(typeof(T));
                return (T)xmls.Deserialize(sr);
            }
        }


        /// <summary>
        /// Example: 5 gives &lt;xts&gt;&lt;Int&gt;5&lt;/Int&gt;&lt;/xts&gt;, and "hola" gives
        /// &lt;xts&gt;&lt;String&gt;hola&lt;/String&gt;&lt;/xts&gt;. Other types give Valor, Tipo
        /// and Assembly children, in that order, under xts.
        /// </summary>
        public static String ToXmlSerializedString(Object obj)
        {
            XmlDocument xdoc = new XmlDocument();
            String type = obj.GetType().ToString();
            switch (type)
            {
                case STRINGTYPE:
                    XmlNode str1 = CrearNodoXML(xdoc, STRINGTAG, obj.ToString());
                    xdoc.AppendChild(CrearNodoXML(xdoc, NodoXmlTypedString,  str1));
                    break;

                case INTTYPE:
                    XmlNode int1 = CrearNodoXML(xdoc, INTTAG, obj.ToString());
                    xdoc.AppendChild(CrearNodoXML(xdoc, NodoXmlTypedString,   int1));
                    break;
                default:
                    XmlSerializer xmls = new XmlSerializer(obj.GetType());
                    var sw = new StringWriter();

                    xmls.Serialize(sw, obj);
                    // Stored as InnerText, the serialized XML is escaped inside Valor and comes
                    // back unescaped through InnerText on reading.
                    XmlNode value = CrearNodoXML(xdoc, NodoValor, sw.ToString());
                    XmlNode type1 = CrearNodoXML(xdoc, NodoTipo, obj.GetType().FullName);
                    XmlNode asembly = CrearNodoXML(xdoc, NodoAssembly, obj.GetType().Assembly.FullName);
                    xdoc.AppendChild(CrearNodoXML(xdoc, NodoXmlTypedString,   value, type1, asembly));
                    break;
            }
            

            return xdoc.OuterXml;
        }


        /// <summary>
        /// Looks for an xts child of s and returns null when none exists. For the default branch,
        /// the assembly is loaded by full name, the type is found in it, and the Valor text is
        /// deserialized as that type.
        /// </summary>
        public static Object FromXmlSerializedString(XmlElement s)
        {
            XmlNode node = s.SelectSingleNode(NodoXmlTypedString);
            if (node == null)
                return null;
            // The first child decides the branch: String, Int, or anything else (Valor, as written
            // by ToXmlSerializedString).
            String tipo = node.FirstChild.Name;
            switch (tipo)
            {
                case STRINGTAG:
                    return node.InnerText;

                case INTTAG:
                    return int.Parse(node.InnerText);

                default:                    
                String asemblyname = node[NodoAssembly].InnerText;
                Assembly ensamblado = Assembly.Load(asemblyname);
                String tipoNombre = node[NodoTipo].InnerText;
                Type tipoAInflar = ensamblado.GetType(tipoNombre);
                String contenido = node[NodoValor].InnerText;

                    StringReader sreader1 = new StringReader(contenido);
                    XmlSerializer deserializer = new XmlSerializer(tipoAInflar);
                    return deserializer.Deserialize(sreader1);
            }
            
        }

        #region (string campo, string valor)
        /// <summary>
        /// valor is concatenated without escaping, so any markup in it stays markup.
        /// </summary>
        public static String NodoXML(string campo, string valor)
        {
            return "<" + campo + ">" + valor + "</" + campo + ">";
        }

        /// <summary>
        /// Setting InnerText escapes special characters, unlike NodoXML.
        /// </summary>
        public static XmlNode CrearNodoXML(XmlDocument doc, string campo, String valor)
        {
            XmlElement node = doc.CreateElement(campo);

            node.InnerText = valor;

            return node;

        }

        public static XmlNode CrearNodoXML(XmlDocument doc, string campo, params XmlNode[] valor)
        {
            XmlElement node = doc.CreateElement(campo);
            for (int i = 0; i < valor.Length; i++)
            {
                node.AppendChild(valor[i]);
            }
            return node;

        }
        #endregion

        /// <summary>
        /// Same as ToBinario in one step; DeserializarObjeto mirrors FromBinario.
        /// </summary>
        public static byte[] SerializarObjeto(Object obj)
        {
            MemoryStream mem = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(mem, obj);
            return mem.ToArray();
        }

        public static Object DeserializarObjeto(byte[] obj)
        {
            MemoryStream mem = new MemoryStream(obj);
            BinaryFormatter formatter = new BinaryFormatter();
            return formatter.Deserialize(mem);
        }
    }

}
