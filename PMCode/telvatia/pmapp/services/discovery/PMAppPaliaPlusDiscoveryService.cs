/*
 * Discovers a TPA template from one log with the PALIA Plus algorithm and wraps it in a
 * TPATemplateGUI. It links an InferredTPA to the source log and returns the template after a
 * spring-force layout has positioned it.
 */
using PMCode.algorithm.PALIA.core;
using PMCode.layout;
using PMCode.log;
using PMCode.models.tpa;

namespace telvatia.pmapp.services.discovery
{
    public class PMAppPaliaPlusDiscoveryService : PMAppTPADiscoveryService
    {
        protected override TPATemplate RunDiscovery(IPMLog log, bool silent)
        {
            var palia = new PALIAPlusAlgorithm(silent);
            var gui = new TPATemplateGUI(palia.InfiereEsquema(log));
            var inferred = new InferredTPA(gui.data);
            inferred.AssociatedPMLog.Value = log;
            var layout = new SpringForcesLayout(500, 10, 10);
            gui.CreateLayout(false);
            gui = layout.CalculateLayout(gui);
            return gui.data;
        }
    }
}
