/*
 * Contract that discovers TPATemplate arrays from logs in a normal and a silent variant, plus a
 * callback that receives logs together with their inferred templates.
 */
using PMCode.log;
using PMCode.models.tpa;
using System.Collections.Generic;

namespace telvatia.pmapp.services.discovery
{
    public interface IPMAppTPADiscoveryService
    {
        TPATemplate[] RunDiscovery(IEnumerable<IPMLog> log);
        TPATemplate[] RunSilentDiscovery(IEnumerable<IPMLog> log);
    }

    public interface IPMAppTPADiscoverySubscriber
    {
        void InferredTemplate(IEnumerable<IPMLog> log, IEnumerable<TPATemplate> tpa);
    }
}
