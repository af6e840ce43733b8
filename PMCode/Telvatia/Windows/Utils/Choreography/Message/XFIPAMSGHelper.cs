/*
 * Converts choreography objects to and from XML. A ServiceDescriptor maps to a
 * Services/Service/Method/Param tree, an XFIPAMSG maps to an xmsg element, and a SOAPMSG maps to
 * an Envelope with Head and Body. A message's content is written by nesting the SOAPMSG envelope
 * under its content element, and read back by passing that node to SOAPMSGFromXML. fromObject and
 * ToObject move an object's attributes into and out of the SOAP parameters through
 * ObjectReflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Telvatia.Portable.Choreography;
using Telvatia.Portable.Choreography.Message;
using Telvatia.Windows.Utils.Serialization;
using Telvatia.Windows.Utils.Reflection;


namespace Telvatia.Windows.Utils.Choreography.Message
{
    public class XFIPAMSGHelper
    {
        /// <summary>
        /// Serializes the service descriptor as an xml file.
        /// </summary>
        /// <param name="sd">Service descriptor object.</param>
        /// <returns>XML Document with node tree non-polimorfic rapresentation of the service-descriptor.</returns>
        public static XmlDocument ToXml(Telvatia.Portable.Choreography.ServiceDescriptor sd)
        {
            XmlDocument doc = new XmlDocument();
            XmlNode servs = doc.AppendNodo(null, "Services");
            foreach (ServiceDescriptor.Servicio s in sd.servicios)
            {
                XmlNode servicio = doc.AppendNodo(servs, "Service", null, new Dictionary<string, string>() { { "name", s.ID }, { "description", s.Descripcion } });
                foreach (ServiceDescriptor.Metodo m in s.mets)
                {
                    string rettyp = "";
                    // Only the first result's type is written as returntype. Any further results
                    // are dropped, and a method with no results gets an empty returntype.
                    if (m.Resultados.Count > 0)
                    {
                        rettyp = m.Resultados[0].tipo;
                    }
                    XmlNode met = doc.AppendNodo(servicio, "Method", null, new Dictionary<string, string>() 
                    { { "name", m.nombre }, { "description", m.descripcion }, {"returntype",rettyp} });
                    foreach (ServiceDescriptor.Parametro p in m.pars)
                    {
                        doc.AppendNodo(met, "Param", null, new Dictionary<string, string>() { { "name", p.nombre }, { "description", p.descripcion } ,{ "type", p.tipo }});

                    }
                }
            }
            return doc;
        }


        /// <summary>
        /// Reads a service descriptor from an xml document.
        /// </summary>
        /// <param name="doc">XML Document with node tree non-polimorfic rapresentation of the service-descriptor.</param>
        /// <returns>Service descriptor object.</returns>
        public static Portable.Choreography.ServiceDescriptor ServiceDescriptorfromXML(XmlDocument doc)
        {
            Portable.Choreography.ServiceDescriptor sd = new Portable.Choreography.ServiceDescriptor();

            // "//Service" matches Service elements at any depth, so it reads ToXml's output and
            // also documents where the services sit deeper.
            XmlNodeList servs	 = doc.SelectNodes("//Service");
            foreach (XmlNode nserv in servs)
            {
                ServiceDescriptor.Servicio s = new ServiceDescriptor.Servicio();
                // Every attribute read here is required. A missing one makes Attributes[...]
                // return null, and the .Value call then throws NullReferenceException.
                s.Descripcion = nserv.Attributes["description"].Value;
                s.ID = nserv.Attributes["name"].Value;
                s.mets = new List<ServiceDescriptor.Metodo>();
                XmlNodeList mets = nserv.SelectNodes("Method");
                foreach (XmlNode met in mets)
                {
                    ServiceDescriptor.Metodo m = new ServiceDescriptor.Metodo();
                    m.nombre = met.Attributes["name"].Value;
                    m.descripcion = met.Attributes["description"].Value;

                    // This return parameter is built from returntype and named method name plus
                    // "Result", and is added to the method's results when returntype is not empty.
                    ServiceDescriptor.Parametro ret = new ServiceDescriptor.Parametro();
                    ret.tipo = met.Attributes["returntype"].Value;
                    // Result names are rebuilt rather than read. Method "Sum" with returntype
                    // "int" gets one result named "SumResult" of type int, and an empty returntype
                    // leaves Resultados untouched.
                    ret.nombre = m.nombre + "Result";
                    if (!string.IsNullOrEmpty(ret.tipo))
                    {
                        m.Resultados.Add(ret);
                    }

                    m.pars = new List<ServiceDescriptor.Parametro>();

                    XmlNodeList pars = met.SelectNodes("Param");
                    foreach (XmlNode n in pars)
                    {
                        ServiceDescriptor.Parametro p = new ServiceDescriptor.Parametro();
                        p.nombre = n.Attributes["name"].Value;
                        p.descripcion = n.Attributes["description"].Value;
                        p.tipo = n.Attributes["type"].Value;
                        m.pars.Add(p);
                    }
                    s.mets.Add(m);
                }
                sd.servicios.Add(s);
            }
            return sd;
        }


        public static string ToXmlString(XFIPAMSG m)
        {
            return XMLHelper.ToString(ToXml(m));
        }

        public static string ToXmlString(Telvatia.Portable.Choreography.ServiceDescriptor sd)
        {
            return XMLHelper.ToString(ToXml(sd));
        }

        public static XFIPAMSGTipoProtocolo ParseTipoProtocol(string p)
        {
            // The comparison is exact and case-sensitive against the enum member names. Any other
            // text, including an enum member not listed here, becomes Unknown.
            if (p == XFIPAMSGTipoProtocolo.ASN.ToString()) return XFIPAMSGTipoProtocolo.ASN;
            else if (p == XFIPAMSGTipoProtocolo.XFIPAAGENTINFO.ToString()) return XFIPAMSGTipoProtocolo.XFIPAAGENTINFO;
            else if (p == XFIPAMSGTipoProtocolo.XFIPAAGENTQUERY.ToString()) return XFIPAMSGTipoProtocolo.XFIPAAGENTQUERY;
            else if (p == XFIPAMSGTipoProtocolo.XFIPAAGENTSERVICE.ToString()) return XFIPAMSGTipoProtocolo.XFIPAAGENTSERVICE;
            else if (p == XFIPAMSGTipoProtocolo.XFIPAAGENTREQUEST.ToString()) return XFIPAMSGTipoProtocolo.XFIPAAGENTREQUEST;
            else return XFIPAMSGTipoProtocolo.Unknown;
        }

        public static XFIPAMSG fromObject(string sender, string receiver, XFIPAMSGTipoProtocolo protocolo, object obj)
        {
            XFIPAMSG msg = new XFIPAMSG(sender, receiver, protocolo);
            // The object's full type name becomes the SOAP method name, and its attributes become
            // the parameters. ToObject does the reverse through ObjectReflection.CrearObjeto.
            msg.Contenido = new SOAPMSG(obj.GetType().ToString(), ObjectReflection.getAtributosdeObjeto(obj));

            return msg;
        }

        public static T ToObject<T>(XFIPAMSG msg)
        {
            return ObjectReflection.CrearObjeto<T>(msg.Contenido.getParametros());
        }

        public static XFIPAMSG FromXml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // LastChild passes over a leading XML declaration and lands on the root element, whose
            // children are then found by relative name.
            return FromXml(doc.LastChild);
        }

        public static XFIPAMSG FromXml(XmlNode doc)
        {
            XFIPAMSG msg = new XFIPAMSG();

            // message-id, sender, receiver, protocol and language must each exist and contain
            // text. An empty element has a null FirstChild and throws here. Only in-reply-to is
            // optional.
            msg.IdMensaje = doc.SelectSingleNode("message-id").FirstChild.Value;
            msg.sender = doc.SelectSingleNode("sender").FirstChild.Value;
            msg.receiver = doc.SelectSingleNode("receiver").FirstChild.Value;
            msg.protocolo = ParseTipoProtocol(doc.SelectSingleNode("protocol").FirstChild.Value);
            msg.lenguaje = doc.SelectSingleNode("language").FirstChild.Value;
            XmlNode rpl = doc.SelectSingleNode("in-reply-to");
            if (rpl != null && rpl.FirstChild != null)
            {
                msg.enrespuestaa = rpl.FirstChild.Value;
            }
            msg.Contenido = SOAPMSGFromXML(doc.SelectSingleNode("content"));
            return msg;
        }

        public static XmlDocument ToXml(XFIPAMSG msg)
        {
            XmlDocument doc = new XmlDocument();
            Dictionary<string, string> att = new Dictionary<string, string>();

            doc.AnyadirDeclaracion("1.0", "utf-8", null);

            XmlNode root = doc.AppendNodo(null, "xmsg", string.Empty);

            doc.AppendNodo(root, "message-id", msg.IdMensaje);
            doc.AppendNodo(root, "sender", msg.sender);
            doc.AppendNodo(root, "receiver", msg.receiver);
            doc.AppendNodo(root, "protocol", msg.protocolo.ToString());
            doc.AppendNodo(root, "language", msg.lenguaje);

            // Only an exactly empty string skips in-reply-to. A null value is not equal to
            // string.Empty, so it still reaches AppendNodo.
            if (msg.enrespuestaa != string.Empty)
            {
                doc.AppendNodo(root, "in-reply-to", msg.enrespuestaa);
            }
            if (msg.Contenido != null)
            {
                XmlNode content =doc.AppendNodo(root, "content");
                // The SOAP document's last child is its Envelope element, so content ends up
                // holding Envelope/Head/Body. That is the shape SOAPMSGFromXML expects.
                XmlNode final = ToXml(msg.Contenido).LastChild;
                doc.AppendNodo(content, final);
            }
            return doc;
        }

        public static XmlDocument ToXml(SOAPMSG msg)
        {
            XmlDocument doc = new XmlDocument();
            Dictionary<string, string> att = new Dictionary<string, string>();

            doc.AnyadirDeclaracion("1.0", "utf-8", null);


            att.Clear();
            att.Add("xmlns:soap","http://www.w3.org/2003/05/soap-envelope");
            XmlNode root = doc.AppendNodo(null,"Envelope",string.Empty,att);
            XmlNode head = doc.AppendNodo(root, "Head", string.Empty);
            XmlNode body = doc.AppendNodo(root, "Body", string.Empty);
            att.Clear();
            // The method element carries xmlnsmetodo as its default namespace. SOAPMSGFromXML
            // reads back only the element name, not this namespace.
            att.Add("xmlns", msg.xmlnsmetodo);
            XmlNode method = doc.AppendNodo(body, msg.metodo, string.Empty,att);
            String ret = null;
            foreach (string nom in msg.parametros.Keys)
            {
                att.Clear();
                // ToXSDType returns the value's text and, through ret, its XSD type name. The type
                // is stored as the "type" attribute, which SOAPMSGFromXML needs to convert the
                // value back.
                String content = Portable.Choreography.Serializator.XSDType.ConvertidorTipoXSD.ToXSDType(msg.parametros[nom], out ret);
                att.Add("type", ret);
                doc.AppendNodo(method, nom, content, att);
            }
            return doc;
        }
        public static SOAPMSG SOAPMSGFromXML(XmlNode doc)
        {
            SOAPMSG msg = new SOAPMSG();
            // "//Body" searches from the document root, not just below the given node, so the
            // first Body in document order is used. Its first child is taken as the method
            // element.
            XmlNode body = doc.SelectSingleNode("//Body").FirstChild;
            msg.metodo = body.Name;
            XmlNodeList lp = body.ChildNodes;
            for (int i = 0; i < lp.Count; i++)
            {
                string par = lp[i].Name;
                string value = null;
                // An empty parameter element has no child, so null is passed to FromXSDType. A
                // parameter without a type attribute throws NullReferenceException.
                if (lp[i].FirstChild != null) 
                    value =lp[i].FirstChild.Value;
                object o = Portable.Choreography.Serializator.XSDType.ConvertidorTipoXSD.FromXSDType(value, lp[i].Attributes["type"].Value);
                msg.parametros.Add(par,o);
            }
            return msg;
        }

    }
}
