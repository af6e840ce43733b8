using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.IO;
using System.Windows.Markup;
using System.Xml;
using System.Xml.Serialization;

namespace Telvatia.Windows.Utils.Serialization {
    /// <summary>
    /// Facilita funciones para usar con el API de XML.
    /// </summary>
    public static class XMLHelper {
        /// <summary>
        /// Anyada la declaracion a un documento XML
        /// </summary>
        /// <param name="doc">Documento XML</param>
        /// <param name="version">Version del XML.</param>
        /// <param name="codificacion">Codificacion.</param>
        /// <param name="standalone">Standalone.</param>
        /// <returns>Nodo recien creado.</returns>
        public static XmlDeclaration AnyadirDeclaracion(this XmlDocument doc, string version, string codificacion, string standalone) {
            XmlDeclaration xmlDeclaration = doc.CreateXmlDeclaration(version, codificacion, standalone);
            doc.AppendChild(xmlDeclaration);
            return xmlDeclaration;
        }

        /// <summary>
        /// Anyade el valor al nodo cuyo nombre esta en la lista.
        /// Si no existe el nodo, lo crea.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="padre"></param>
        /// <param name="nombre"></param>
        /// <param name="valor"></param>
        /// <returns>Nodo recien creado.</returns>
        public static XmlNode AppendNodo(this XmlDocument doc, XmlNode padre, string nombre, string valor = "") {
            return AppendNodo(doc, padre, nombre, valor, new Dictionary<string, string>());
        }

        /// <summary>
        /// Anyade el valor al nodo cuyo nombre esta en la lista.
        /// Si no existe el nodo, lo crea.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="padre"></param>
        /// <param name="nombre"></param>
        /// <param name="valor"></param>
        /// <param name="Attributos"></param>
        /// <returns>Nodo recien creado.</returns>
        public static XmlNode AppendNodo(this XmlDocument doc, XmlNode padre, string nombre, string valor, Dictionary<string, string> Attributos) {
            XmlNode nuevoHijo = AppendElementNode(doc, nombre, valor, Attributos);
            if (padre == null)
                doc.AppendChild(nuevoHijo);
            else
                padre.AppendChild(nuevoHijo);
            return nuevoHijo;
        }

        /// <summary>
        /// Anyade una rama en el sitio seleccionado.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="padre"></param>
        /// <param name="hijos"></param>
        /// <returns>Nodo recien creado.</returns>
        public static XmlNode AppendNodo(this XmlDocument doc, XmlNode padre, XmlNode hijos) {
            XmlNode nuevoHijo = doc.ImportNode(hijos, true);
            if (padre == null)
                doc.AppendChild(nuevoHijo);
            else
                padre.AppendChild(nuevoHijo);
            return nuevoHijo;
        }

        /// <summary>
        /// Retorna el valor del atributo del parametro, y si no existe el atributo, retorna el último parámetro.
        /// </summary>
        /// <param name="n"></param>
        /// <param name="att"></param>
        /// <param name="defecto"></param>
        /// <returns></returns>
        public static string getAttSeguro(XmlNode n, string att, string defecto) {
            if (n.Attributes[att] != null)
                return n.Attributes[att].Value;
            else
                return defecto;
        }

        /// <summary>
        /// Crea un nuevo documento XML.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static XmlDocument FromString(string s) {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(s);
            return doc;
        }

        public static string ToString(XmlDocument doc) {
            return doc.OuterXml;
        }

        public static string generaXMLIndentado(XmlDocument doc) {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "  ";
            settings.NewLineChars = "\r\n";
            settings.NewLineHandling = NewLineHandling.Replace;


            using (XmlWriter writer = XmlWriter.Create(sb, settings)) {
                doc.Save(writer);
            }
            return sb.ToString();
        }

        private static XmlNode AppendElementNode(XmlDocument doc, string nombre, string valor, Dictionary<string, string> Attributos) {
            XmlElement nuevoElemento = doc.CreateElement(nombre);
            if (valor != string.Empty)
                nuevoElemento.AppendChild(doc.CreateTextNode(valor));
            if (Attributos != null && Attributos.Count > 0) {
                var keyenum = Attributos.Keys.GetEnumerator();
                while (keyenum.MoveNext()) {
                    nuevoElemento.SetAttribute(keyenum.Current, Attributos[keyenum.Current]);
                }
            }
            return nuevoElemento;
        }
    }
}
