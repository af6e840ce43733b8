/*
 * Base service for plug-ins that gives subclasses the services proxy of the current choreography
 * environment and passes notifications on to BasicService unchanged.
 */
using PMCode.view.tpa;
using Telvatia.Portable.Choreography;
using Telvatia.Portable.Choreography.ChoreographerEnvironment;
using Telvatia.Portable.Choreography.Message;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using Telvatia.Utils;
using Telvatia.Windows.BasicServices.Choreography;
using PMCode.models.tpa;

namespace telvatia.pmapp
{
    public class PMAppService : BasicService
    {
        protected ChoreographyServicesProxy ProxyManager
        {
            // Looked up from the current environment on each access, so it follows whichever
            // environment is current.
            get { return ChoreographyEnvironment.getCurrentEnvironment<StandardChoreographyEnvironment>().ServicesProxy; }
        }
        public override bool Notificar(XFIPAMSG msg)
        {
            return base.Notificar(msg);
        }
    }
}
