/*
 * Base for plug-ins that supply event logs: subclasses return their logs from getLog, which is
 * exposed as a public service method, and the static NotifyNewLog pushes a set of logs to every
 * IPMAppFactorySubscriber at once through a multicast proxy.
 */
using PMCode.log;
using Telvatia.Portable.Choreography;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using System.Collections.Generic;
using PMCode;
using Telvatia.Portable.Choreography.ChoreographerEnvironment;
using Telvatia.Windows.Utils;
using Telvatia.Windows.BasicServices.Choreography;

namespace telvatia.pmapp
{
    public abstract class PMAppVisualFactory : PMAppVisualService, IPMAppVisualFactory, IPMAppFactory
    {
        
        [PublicMethod]
        public abstract IEnumerable<IPMLog> getLog();
        public static void NotifyNewLog(IEnumerable<IPMLog> log)
        {
            var proxymanager = ChoreographyEnvironment.getCurrentEnvironment<StandardChoreographyEnvironment>().ServicesProxy;
            // When no multicast proxy is returned the logs are not sent anywhere; being static,
            // this needs no factory instance.
            var proxy = proxymanager.getMulticastProxy<IPMAppFactorySubscriber>(false);
            if (proxy != null)
            {
                proxy?.NewLogEvent(log);
            }
        }
    }
}
