/*
 * The render service behind the iTPA map panel (ITPAMapRender), successor of
 * PMLogHeatMapRenderService: each service owns its node and transition colour functions, which the
 * panel can replace with the coloured maps stored on the selected model.
 */
using System.Collections.Generic;
using System.Windows;
using telvatia.pmapp.visual.enhancement.Variables;
using telvatia.pmapp;
using telvatia.pmapp.core.pmlog.services.renders;

namespace PMCode.services.discovery
{
    public class ITPAMapRenderService : PMAppVisualRender
    {
        ITPAMapRender vis;

        /// <summary>
        /// Keyed by the text shown in the panel's combo box; starts with the heat map functions.
        /// </summary>
        public Dictionary<string, TPANodeColorRender> InstalledNodeFunctions { get; } =
            new Dictionary<string, TPANodeColorRender>(PMLogHeatMapRenderService.InstalledNodeFunctions);

        public Dictionary<string, TPATransitionColorRender> InstalledTransitionFunctions { get; } =
            new Dictionary<string, TPATransitionColorRender>(PMLogHeatMapRenderService.InstalledTransitionFunctions);

        public ITPAMapRenderService()
        {
            vis = new ITPAMapRender(this);
        }

        public override UIElement getVisual()
        {
            return vis;
        }
    }
}
