/*
 * Combines a service layout and a Windows choreography environment into one visual service. The
 * layout, held as the base service object, supplies the visual placed inside vis, and both
 * constructors start the environment. Services are registered under an id made of the local
 * machine name and a given name, and are exposed with their declaring types and public methods.
 * Visual PMApp services are also placed in the layout.
 */
using System.Windows;
using System.Windows.Controls;

using Telvatia.Portable.Choreography;
using Telvatia.Portable.Choreography.ChoreographerEnvironment;

using Telvatia.Windows.BasicServices.Choreography.GUI;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;

using Telvatia.Windows.Utils.Net;
using Telvatia.Windows.BasicServices.Choreography;

using telvatia.pmapp.core.pmlog.layouts;

using telvatia.pmapp.services.discovery;




using System.Diagnostics;

namespace telvatia.pmapp.layouts
{
    /// <summary>
    /// Clase que aglutina varios servicios en uno mismo.
    /// Ver: Telvatia.Portable.Choreography.BasicService
    /// </summary>
    /// <seealso cref="Telvatia.Portable.Choreography.BasicService"/>
    public class PMAppChoreographer : BasicService, IVisual
    {
        /// <summary>
        /// El Layout o Esquema de Servicios que utilizará el Coreografo.
        /// </summary>
        /// <value>The lay.</value>
        private IPMAppLayout lay { get { return objetobase as IPMAppLayout; } }
        /// <summary>
        /// Wrapper returned by getVisual; the layout's visual becomes its content.
        /// </summary>
        private UserControl vis = new UserControl();

        public WindowsChoreographyEnvironment cho = new WindowsChoreographyEnvironment();

        /// <summary>
        /// Inicializa una nueva instancia de la clase <see cref="PMAppChoreographer"/>.
        /// </summary>
        public PMAppChoreographer() : base(new PALIASuitePMAppLayout())
        {
            vis.Content = lay.getVisual();
            // Both constructors start the environment, so a new instance is already running.
            Start();
        }


        public PMAppChoreographer(IPMAppLayout _lay) : base(_lay)
        {
            vis.Content = _lay.getVisual();
            Start();
        }

        public void Kill()
        {
            cho.Stop();
            // The environment is stopped first, and then the process is ended forcibly, which
            // skips normal application shutdown.
            Process.GetCurrentProcess().Kill();
        }

        public void Stop()
        {
            cho.Stop();
        }

        public void Start()
        {
            cho.Start();
        }

        public void AddIService(string name, IServicio srv)
        {
            // The service gets its full id before it is handed to the current standard
            // environment.
            srv.setIdentificadorAccion(getIdbyName(name));
            ChoreographyEnvironment.getCurrentEnvironment<StandardChoreographyEnvironment>().AddIService(name, srv);
        }

        public string getIdbyName(string name)
        {
            // For example, a machine named HOST and the name logview give the id HOST.logview.
            return Localhost.getLocalMachineName() + '.' + name;
        }

        public void AddPMAppService(string id, BasicService srv, string name = null)
        {
            // name defaults to id; name is the key used in the layout, while id is the key used in
            // the environment.
            if (name == null) name = id;
            srv.MetodosAccesibles = "@DECLARINGTYPES;@PUBLICMETHODS";
            AddIService(id, srv);
            // Only PMAppVisualService instances get a place in the layout; other services are
            // registered but not shown.
            if (srv is PMAppVisualService) lay.AddPMAppService(name, srv as PMAppVisualService);
        }


        /// <summary>
        /// This UserControlServicio overload registers the service but never adds it to the layout.
        /// </summary>
        public void AddPMAppService(string id, UserControlServicio srv, string name = null)
        {
            if (name == null) name = id;
            srv.MetodosAccesibles = "@DECLARINGTYPES;@PUBLICMETHODS";
            AddIService(id, srv);
        }

        public UIElement getVisual()
        {
            return vis;
        }
    }
}
