/*
 * Discovers a TPA template with PALIA Light, which here works only on a log without parallel
 * events.
 */
using PMCode.algorithm.PALIA.core;
using PMCode.filter.core;
using PMCode.filter.pmlogfilters;
using PMCode.layout;
using PMCode.log;
using PMCode.models.tpa;
using System.Linq;

namespace telvatia.pmapp.services.discovery
{
    public class PMAppPALIALightService : PMAppTPADiscoveryService
    {
        public IPMLogFilter sqf = new FillingTimeSequencializationFilter();

        public bool GroupNodes { get; set; } = false;

        protected override TPATemplate RunDiscovery(IPMLog log, bool silent)
        {
            var parallelFilter = new IsParallelPMLogFilter(false);
            parallelFilter.ProcessLog(log, null).ToList();
            // A parallel log is replaced by the first log the sequencialization filter produces
            // and then checked again; that second result decides the branch below.
            if (parallelFilter.Parallel == true)
            {
                log = sqf.ProcessLog(log, null).FirstOrDefault();
                parallelFilter.ProcessLog(log, null).ToList();
            }

            var palia = new PALIALight(silent);
            // Silent mode also turns off sl.tt.
            palia.sl.tt.Enabled = !silent;
            palia.GroupNodes = GroupNodes;

            if (parallelFilter.Parallel == false)
            {
                var gui = new TPATemplateGUI(palia.InfiereEsquema(log));
                var inferred = new InferredTPA(gui.data);
                inferred.AssociatedPMLog.Value = log;
                var layout = new SpringForcesLayout(500, 10, 10);
                gui.CreateLayout(false);
                gui = layout.CalculateLayout(gui);
                return gui.data;
            }
            else
            {
                palia.EscribeVerbosity(-1, "Error: There are Parallel Events");
                return new TPATemplate();
            }
        }
    }
}
