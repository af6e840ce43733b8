/*
 * Wraps one XML declaration node and reads a component's enabled, name and level settings as
 * attributes of the element that the subclass's XPath selects, leaving start, stop and restart to
 * subclasses. Each property read runs the XPath query again.
 */
using Telvatia.Portable.Choreography;
using System;
using System.Xml;

namespace Telvatia.Windows.BasicServices.Choreography.DeclarativeComponents
{
    public abstract class DeclarativeComponent : IComponentDescription
    {
        public XmlNode doc;
        /// <summary>
        /// Subclasses set this in their constructor; a path starting with "//" searches the node's
        /// whole owner document.
        /// </summary>
        protected string XpathNodo;
        public DeclarativeComponent(XmlNode s)
        {
            doc = s;
        }

        public abstract void Initialize(Choreographer cho);

        public abstract void Terminate(Choreographer cho);
        public abstract void Reiniciar(Choreographer cho);

        /// <summary>
        /// A missing attribute gives false; text that bool.Parse rejects, such as "yes", throws out
        /// of the getter.
        /// </summary>
        public bool enabled
        {
            get
            {
                string p = getAtributo(XpathNodo, "enabled");
                if (p != null)
                    return bool.Parse(p);
                else
                    return false;
            }
        }
        public string name
        {
            get
            {
                string p = getAtributo(XpathNodo, "name");
                if (p != null)
                    return p;
                else
                    return null;
            }
        }
        /// <summary>
        /// A missing attribute gives -1, which sorts ahead of any non-negative level in
        /// DeclarativeComponentManager.
        /// </summary>
        public int level
        {
            get
            {
                string p = getAtributo(XpathNodo, "level");
                if (p != null)
                    return int.Parse(p);
                else
                    return -1;
            }
        }

        /// <summary>
        /// Returns null when the XPath matches nothing and also when the element lacks the
        /// attribute, because reading Value on the missing attribute throws and is caught.
        /// </summary>
        protected string getAtributo(string Xnodo, string Atributo)
        {
            string r = null;
            try
            {
                XmlNode s = doc.SelectSingleNode(Xnodo);

                if (s != null)
                {
                    return s.Attributes[Atributo].Value;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
            return r;
        }

        /// <summary>
        /// Compares the exact serialized XML, so differing whitespace or attribute order counts as
        /// different.
        /// </summary>
        public bool Igual(DeclarativeComponent dc0)
        {

            return dc0.doc.OuterXml.Equals(doc.OuterXml);
        }

    }
}
