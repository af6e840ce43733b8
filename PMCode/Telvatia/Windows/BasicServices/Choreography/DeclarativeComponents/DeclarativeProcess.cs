using Telvatia.Portable.Choreography;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace Telvatia.Windows.BasicServices.Choreography.DeclarativeComponents
{
    /// <summary>
    /// External process started from the "path" attribute, with its working directory set to the
    /// executable's folder. The started process is kept under the component's name, so a component
    /// built again from the same declaration terminates or restarts it.
    /// </summary>
    public class DeclarativeProcess : DeclarativeComponent
    {
        private static Dictionary<string, Process> procesos = new Dictionary<string, Process>();
        private Process p { get { return procesos.TryGetValue(name, out Process pr) ? pr : null; } set { procesos[name] = value; } }

        public DeclarativeProcess(XmlNode nod) : base(nod)
        {
            XpathNodo = "//Process";
        }

        public string Path
        {
            get
            {
                string p = getAtributo(XpathNodo, "path");
                if (p != null)
                    return p;
                return null;
            }
        }

        public bool UseShellExecute
        {
            get
            {
                string p = getAtributo(XpathNodo, "UseShellExecute");
                if (p != null)
                    return bool.Parse(p);
                else
                    return false;
            }
        }

        public void Start()
        {
            // UseShellExecute is always forced to true, ignoring the attribute.
            p = new Process();
            DirectoryInfo info = Directory.GetParent(Path);
            p.StartInfo.FileName = Path;
            p.StartInfo.UseShellExecute = true;
            p.StartInfo.WorkingDirectory = info.FullName;
            p.Start();
            Choreographer.SendLogMessage(1,"Iniciado Proceso");
        }

        public override void Initialize(Choreographer cho)
        {
            Start();
            Choreographer.SendLogMessage(1,"Inicializado Proceso " + name);
        }

        public override void Terminate(Choreographer cho)
        {
            // p is only set by Start, so Terminate before any Start under this name throws.
            p.Kill();
            p.Dispose();
            Choreographer.SendLogMessage(1,"Finalizado Proceso " + name);
        }

        /// <summary>
        /// Reiniciar on a component freshly built from XML kills the process started under its name.
        /// </summary>
        public override void Reiniciar(Choreographer cho)
        {
            Terminate(cho);
            Initialize(cho);
            Choreographer.SendLogMessage(1,"Reiniciado Proceso " + name);

        }
    }
}
