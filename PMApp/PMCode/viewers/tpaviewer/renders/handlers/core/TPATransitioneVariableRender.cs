/*
 * Does for transitions what TPANodeVariableRender does for steps. It infers the window from all
 * transitions' values of the named variable and normalizes each transition's value into it. The
 * result goes, with the drawn transition, to the transition action, which colours the line by
 * default.
 */
using PMCode.models.tpa;
using PMCode.view.tpa;
using PMCode.view.tpa.render;
using Telvatia.Utils.Metadata;
using System.Linq;
using ValdeLio.Common.TPAControl.VisualElements;
using PMCode.Models.Enhancement;
using PMCode.core.localizations;

namespace PMCode.viewers.tpaviewer.renders.handlers.core
{
    /// <summary>
    /// utils for rendering values from the metatadata for the Transitions
    /// </summary>
    public class TPATransitioneVariableRender : TPAVariableRender
    {
        ITPATransitionActionRender render;

        public TPATransitioneVariableRender(string v, ITPATransitionActionRender r = null):base(v)
        {
            if (r == null)
                r = new TPATransitionColorActionRender();

            render = r;          
        }

        public override void Render(TPAViewerEngine SelectedViewer)
        {
            TPATemplate view_template = SelectedViewer.getTemplate();

            // The window is rebuilt on each call, so earlier Max and Min settings are replaced.
            InferMaxMinWindow(from n in view_template.NodeTransitions select n.Metadata);

            foreach (var nt in view_template.NodeTransitions)
            {
                double val = getNormalizedValue(nt.Metadata);
                render.Run(SelectedViewer.transiciones[nt.Id], val);
            }
        }
    }
}
