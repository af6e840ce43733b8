/*
 * An older render service whose panel chooses from fixed tables of node and transition colouring
 * functions, keyed by display name.
 */
using PMCode.models.tpa;
using PMCode.services.discovery;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using telvatia.pmapp.services.discovery;
using telvatia.pmapp.visual.enhancement.Variables;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace telvatia.pmapp.core.pmlog.services.renders
{
    [System.Obsolete("USE ITPAMapRenderService")]
    public class PMLogHeatMapRenderService : PMAppVisualRender
    {

        PMLogHeatMapRender vis;

        public PMLogHeatMapRenderService()
        {
            vis = new PMLogHeatMapRender(this);
        }
        public override UIElement getVisual()
        {
            return vis;
        }

        /// <summary>
        /// Static, so one renderer instance per entry is shared by every service and panel. Each
        /// key is also the combo box text used to look the renderer up.
        /// </summary>
        public static Dictionary<string, TPANodeColorRender> InstalledNodeFunctions =
            new Dictionary<string, TPANodeColorRender>
            {
                {"Average Case Duration", new TPANodeAverageCaseDuration() },
                {"Aggregated Duration", new TPANodeAgregateDuration() },
                {"Executions Number", new TPANodeExecutionNumber() }
                
            };

        /// <summary>
        /// Only an execution count is offered for transitions.
        /// </summary>
        public static Dictionary<string, TPATransitionColorRender> InstalledTransitionFunctions =
            new Dictionary<string, TPATransitionColorRender>
            {
                { "Executions Number", new TPATransitionExecutionNumber() }
            };

    }

}
