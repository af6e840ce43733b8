/*
 * Reads the choreographer's settings from an XML string. The constructor passes the text through
 * Localhost.ProcessRelativeURI and loads the result into the public doc. Each property then runs
 * its XPath against doc on every read, and falls back to a constant default when the node is
 * missing. The int and bool readers also fall back when the text can't be parsed. Servicios turns
 * every Service node into a DeclarativeComponent and returns a table of them. GetDefaultValues
 * supplies starting configuration text in the same layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Telvatia.Windows.BasicServices.Choreography.DeclarativeComponents;
using static Telvatia.Portable.Choreography.Choreographer;
using Telvatia.Windows.Utils.Net;
using System.Net.Sockets;
using System.IO;

namespace Telvatia.Windows.BasicServices.Choreography
{
    public class ChoreographyConfigFileHandler
    {
        /// <summary>
        /// XPath where the services are specified.
        /// </summary>
        public const string SERVICESXPATH = "/Choreography/Services/Service";
        /// <summary>
        /// XPath where the class-path is specified.
        /// </summary>
        public const string IDCLASSPATH = "/Choreography/Settings/ClassPath";
        /// <summary>
        /// Default used when ClassPath is absent, which gives a one-element path of "./".
        /// </summary>
        public const string IDCLASSPATHDEFAULT = "./";

        /// <summary>
        /// Xpath where hot-loading is specified.
        /// </summary>
        public const string IDHOTLOADING = "/Choreography/Settings/HotLoading";
        public const bool IDHOTLOADINGDEFAULT = false;

        /// <summary>
        /// XPath where the choreographer's name is specified.
        /// </summary>
        public const string IDCOREOGRAFOXPATH = "/Choreography/Settings/IdCoreografo";
        public const string IDCOREOGRAFODEFAULT = "Chor.1";

        /// <summary>
        /// XPath where the choreographer's methods are specified.
        /// </summary>
        public const string METODOSCOREOGRAFO = "/Choreography/Settings/MetodosCoreografo";
        public const string METODOSCOREOGRAFODEFAULT = "";
        /// <summary>
        /// XPath where the debug mode is specified.
        /// </summary>
        public const string DEBUGMODEXPATH = "/Choreography/Settings/DebugMode";
        public const bool DEBUGMODEDEFAULT = false;

        /// <summary>
        /// XPath where the max number of active threads in threadpool is specified.
        /// </summary>
        public const string MAXTHREADSXPATH = "/Choreography/Settings/MaxThreads";
        /// <summary>
        /// MAXTHREADSDEFAULT and MINTHREADSDEFAULT apply only when the node is missing or
        /// unparsable. The template from GetDefaultValues writes its own values of 1000 and 999.
        /// </summary>
        public const int MAXTHREADSDEFAULT = 500;

        /// <summary>
        /// XPath where the min number of active threads in threadpool is specified.
        /// </summary>
        public const string MINTHREADSXPATH = "/Choreography/Settings/MinThreads";
        public const int MINTHREADSDEFAULT = 500;

        /// <summary>
        /// XPath where the sandbox directory is specified.
        /// </summary>
        public const string SANDBOXDIRECTORYXPATH = "/Choreography/Settings/SandBox";
        public const string SANDBOXDIRECTORYDEFAULT = @".\Data\";

        /// <summary>
        /// XPath where the signature database is specified.
        /// </summary>
        public const string SIGNATUREFILEXPATH = "/Choreography/Settings/SignatureDataBase";
        /// <summary>
        /// With a null default, SignatureFile returns null when the config has no SignatureDataBase
        /// node.
        /// </summary>
        public const string SIGNATUREFILEDEFAULT = null;

        public string IdCoreografo
        {
            get
            {
                // Nothing is cached, so a change made to doc after construction shows up on the
                // next read.
                return getvaluefromNode(doc.SelectSingleNode(IDCOREOGRAFOXPATH),IDCOREOGRAFODEFAULT);
            }
        }

        public string MetodosCoreografo
        {
            get
            {
                return getvaluefromNode(doc.SelectSingleNode(METODOSCOREOGRAFO),"");
            }
        }


        public string SandBoxDirectory
        {
            get
            {
                return getvaluefromNode(doc.SelectSingleNode(SANDBOXDIRECTORYXPATH), SANDBOXDIRECTORYDEFAULT);
            }
        }

        public string SignatureFile
        {
            get
            {
                return getvaluefromNode(doc.SelectSingleNode(SIGNATUREFILEXPATH), SIGNATUREFILEDEFAULT);
            }
        }


        public bool DebugMode
        {
            get 
            {
                return getvaluefromNode(doc.SelectSingleNode(DEBUGMODEXPATH),DEBUGMODEDEFAULT);
            }
        }


        public bool HotLoading
        {
            get
            {
                return getvaluefromNode(doc.SelectSingleNode(IDHOTLOADING),IDHOTLOADINGDEFAULT  );
            }
        }

        public int MaxThreads
        {
            get
            {
                return getvaluefromNode(doc.SelectSingleNode(MAXTHREADSXPATH), MAXTHREADSDEFAULT);
            }
        }


        public int MinThreads
        {
            get
            {
                return getvaluefromNode(doc.SelectSingleNode(MINTHREADSXPATH), MINTHREADSDEFAULT);
            }
        }

        public string[] ClassPath
        {
            get 
            {
                string[] paths;
                // The text is split on ';', so "./;lib" yields ["./", "lib"]. An empty node yields
                // one empty string, and a trailing ';' adds an empty final element.
                string path = getvaluefromNode(doc.SelectSingleNode(IDCLASSPATH), IDCLASSPATHDEFAULT);
                paths = path.Split(';');
                return paths;
            }
        }


        public Dictionary<string, DeclarativeComponent> Servicios
        {
            get
            {
                // Every read re-parses all Service nodes and builds a new dictionary, so callers
                // that need the table more than once should keep the result.
                return LeerServicios();
            }
        }

        private Dictionary<string, DeclarativeComponent> LeerServicios()
        {
            try
            {
                List<DeclarativeComponent> dss = new List<DeclarativeComponent>();
                XmlNodeList serviceNodes = doc.SelectNodes(SERVICESXPATH);
                foreach (XmlNode sn in serviceNodes)
                {
                    // Each Service node is copied into its own XmlDocument, so FromXmlDeclaration
                    // gets a standalone document rooted at that Service. Nodes for which it
                    // returns null are skipped.
                    XmlDocument serv = new XmlDocument();
                    serv.LoadXml(sn.OuterXml);
                    DeclarativeComponent ds = DeclarativeComponentManager.FromXmlDeclaration(serv);
                    if (ds != null)
                    {
                        dss.Add(ds);
                    }
                }
                // The collected components pass through ToExecutableList before being turned into
                // the table that getDeclarativeComponentTable returns.
                return DeclarativeComponentManager.getDeclarativeComponentTable(DeclarativeComponentManager.ToExecutableList(dss));
            }
            catch
            {
                LogError.PropagarMensajeApp(-20, "Services can't be read from Declartive File.");
                return new Dictionary<string, DeclarativeComponent>();  
            }
        }
        private string getvaluefromNode(XmlNode n,string def)
        {
            if (n != null)
            {
                // InnerText joins the text of all descendants, and surrounding whitespace is kept
                // as it is.
                return n.InnerText;
            }
            else
                return def;
        }

        private bool getvaluefromNode(XmlNode n, bool def)
        {
            if (n != null)
            {
                // def is also the out target, so a failed parse overwrites it with false. Any
                // unparsable text therefore returns false whatever default was passed.
                // bool.TryParse ignores case, so "True" and "false" both parse.
                if (bool.TryParse(n.InnerText,out def))
                    return def;
            }
            return def;
        }

        private int getvaluefromNode(XmlNode n, int def)
        {
            if (n != null)
            {
                // An unparsable value yields the supplied default.
                int v;
                if (int.TryParse(n.InnerText, out v))
                    return v;
            }
            return def;
        }

        /// <summary>
        /// Public, and filled by the constructor. Every property reads from it.
        /// </summary>
        public XmlDocument doc = new XmlDocument();

        public ChoreographyConfigFileHandler(string config)
        {   
            // LoadXml throws XmlException on malformed text, so a bad config makes construction
            // fail rather than fall back to defaults.
            doc.LoadXml(ProcesaVariables(config));
        }

        public string ProcesaVariables(string config)
        {
            
            // Runs over the raw text before parsing, so any substitution it makes affects every
            // setting and every service declaration.
            return Localhost.ProcessRelativeURI(config);
        }

        public static string GetDefaultValues()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(@"<?xml version=""1.0"" encoding=""utf-8"" ?>");  
                sb.AppendLine("<Choreography>");   
                    
                sb.AppendLine("<Settings>");   
                    sb.AppendLine("<DebugMode>false</DebugMode>");   
                    sb.AppendLine("<Verbo>10</Verbo>");   
                    sb.AppendLine("<MaxThreads>1000</MaxThreads>");   
                    sb.AppendLine("<MinThreads>999</MinThreads>");   
                    sb.AppendLine("<IdCoreografo>@MACHINENAME.Choreographer</IdCoreografo>");   
                    sb.AppendLine("<MetodosCoreografo>Alive</MetodosCoreografo>");   
                    sb.AppendLine("<ClassPath>./</ClassPath>");   
                sb.AppendLine("</Settings>");   
                
                sb.AppendLine("<Services>");   
                sb.AppendLine("</Services>");   
           
            sb.AppendLine("</Choreography>"); 
            return sb.ToString();
        }
    }

}
