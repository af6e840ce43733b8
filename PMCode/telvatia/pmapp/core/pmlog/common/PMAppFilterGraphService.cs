/*
 * Runs event logs through every registered IPMAppFilter in turn, and each filter's output becomes
 * the next filter's input. With no filters registered, the input comes back as a list copy.
 */
using PMCode.log;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace telvatia.pmapp.core.pmlog.common
{
    public class PMAppFilterGraphService : PMAppService, IPMAppFilterGraph
    {

        public IEnumerable<IPMLog> FilterLog(IEnumerable<IPMLog> logs)
        {
            AllServicesProxy<IPMAppFilter> filterLst = new AllServicesProxy<IPMAppFilter>();
            // Materialising the logs once means the input sequence is not enumerated again by
            // every filter.
            IEnumerable<IPMLog> res = logs.ToList();


            // Filters are applied in the order the proxy enumerates them, so that order decides
            // the result.
            foreach (IPMAppFilter filt in filterLst.Proxy)
            {
                res = filt.ProcessLog(res);
            }

            return res;
        }
    }
}
