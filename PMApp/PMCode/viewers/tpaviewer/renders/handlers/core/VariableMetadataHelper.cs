/*
 * Runs both variable renderers on one viewer's engine: steps are coloured by the case-number
 * attribute and transitions by the executions-number attribute, each keyed in the metadata by its
 * full type name.
 */
using PMCode.models.tpa;
using PMCode.view.tpa;
using PMCode.view.tpa.render;
using Telvatia.Utils.Metadata;
using ValdeLio.Common.TPAControl.VisualElements;
using PMCode.Models.Enhancement;
using PMCode.core.localizations;


namespace PMCode.viewers.tpaviewer.renders.handlers.core
{
    public class VariableMetadataHelper
    {
        public static void Test(PMCode.view.tpa.TPAViewer view)
        {
            TPATemplate view_template = view.tve.getTemplate();

            string taux = "PMCode.models.tpa.attributes.ExecutionsNumberAttribute";
            string cases= "PMCode.models.tpa.attributes.CaseNumberAttribute";

            // Each renderer infers its own window, so step and transition colours use separate
            // scales.
            TPANodeVariableRender rn = new TPANodeVariableRender(cases, new TPANodeColorActionRender());
            rn.Render(view.tve);

            TPATransitioneVariableRender rt = new TPATransitioneVariableRender(taux, new TPATransitionColorActionRender());
            rt.Render(view.tve);
        }

        public VariableMetadataHelper()
        {
        }
    }
}
