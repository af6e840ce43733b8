/*
 * Marks every step by a metadata variable, start and end steps included. The window is inferred
 * from all steps' values, each step's value is normalized into it, and the result goes to the node
 * action, which colours the step unless another action is passed in.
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
    /// utils for rendering values from the metatadata for the nodes
    /// </summary>
    public class TPANodeVariableRender: TPAVariableRender
    {
        ITPANodeActionRender render;

        public TPANodeVariableRender(string v, ITPANodeActionRender r = null):base(v)
        {
            if (r == null)
                r = new TPANodeColorActionRender();

            render = r;      
        }

        public override void Render(TPAViewerEngine SelectedViewer)
        {
            TPATemplate view_template = SelectedViewer.getTemplate();

            // Inference runs on every Render, so any Max or Min set beforehand is replaced.
            InferMaxMinWindow(from n in view_template.Nodes select n.Metadata);

            foreach (var n in view_template.Nodes)
            {
                double val = getNormalizedValue(n.Metadata);
                render.Run(SelectedViewer.nodos[n.Id],val);
            }
        }

      
    }
}
