/*
 * Base for discovery services that infer one TPA template per event log, with subclasses supplying
 * the per-log algorithm. RunDiscovery returns the templates in log order and then announces them
 * to every IPMAppTPADiscoverySubscriber through a multicast proxy. RunSilentDiscovery passes
 * silent mode to the algorithm and announces nothing.
 */
using PMCode.log;
using PMCode.models.tpa;
using Telvatia.Portable.Choreography;
using telvatia.pmapp.core;
using System.Collections.Generic;

namespace telvatia.pmapp.services.discovery
{
    public abstract class PMAppTPADiscoveryService : PMAppService, IPMAppTPADiscoveryService
    {
        protected abstract TPATemplate RunDiscovery(IPMLog log, bool silent);

        protected void RaiseDiscoveryEvent(IEnumerable<IPMLog> log, TPATemplate[] tpa)
        {
            // With no subscriber proxy available, discovery still returns its result; only the
            // notification is skipped.
            var subscriber = ProxyManager.getMulticastProxy<IPMAppTPADiscoverySubscriber>(false);
            if (subscriber != null)
            {
                subscriber.InferredTemplate(log, tpa);
            }
        }

        [PublicMethod]
        public TPATemplate[] RunDiscovery(IEnumerable<IPMLog> log)
        {
            var templates = new List<TPATemplate>();
            // log is enumerated twice, here and in the event, so callers pass a repeatable
            // sequence.
            foreach (var l in log)
            {
                var tpa = RunDiscovery(l, false);
                templates.Add(tpa);
            }
            var res = templates.ToArray();
            RaiseDiscoveryEvent(log, res);
            return res;
        }

        [PublicMethod]
        public TPATemplate[] RunSilentDiscovery(IEnumerable<IPMLog> log)
        {
            var templates = new List<TPATemplate>();
            foreach (var l in log)
            {
                var tpa = RunDiscovery(l, true);
                templates.Add(tpa);
            }
            var res = templates.ToArray();
            return res;
        }
    }
}
