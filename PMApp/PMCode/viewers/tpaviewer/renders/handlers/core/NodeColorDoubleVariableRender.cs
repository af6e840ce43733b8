/*
 * Colours every step except the start and end steps by a numeric metadata variable, mapping each
 * value onto a colour scale that spans MinValue to MaxValue.
 */
using PMCode.models.tpa;
using PMCode.utils.math;
using PMCode.view.tpa;
using PMCode.view.tpa.render;
using System;
using System.Collections.Generic;
using System.Linq;
using Telvatia.Utils.Metadata;

namespace PMCode.viewers.tpaviewer.renders.handlers.core
{
    /// <summary>
    /// class for rendering a Node by the Metadata Double Value
    /// </summary>
    public class NodeColorDoubleVariableRender : ITPARenderMap
    {
        ColorRender render = new ColorRender();
        /// <summary>
        /// When true, each Render overwrites MaxValue and MinValue with the variable's range over
        /// all steps of the template, so values set by hand only take effect once this is false.
        /// </summary>
        public bool InferStats = true;

        public double MaxValue = 1;
        public double MinValue = 0;

        public string Variable = "";

        public NodeColorDoubleVariableRender(string v)
        {
            Variable = v;        
        }


        public void Render(TPAViewerEngine tve)
        {
            TPATemplate view_template = tve.getTemplate();

            // A template with no steps leaves every colour and the stored range unchanged.
            if (view_template.Nodes == null || view_template.Nodes.Count == 0)
                return;

            if (InferStats)
            {
                VariableStats var_stats = VariableRenderHelper.getGeneralStatsFromDouble(from n in view_template.Nodes select n.Metadata, Variable);
                MinValue = var_stats.MinValue;
                MaxValue = var_stats.MaxValue;
            }


            // The colour scale is rebuilt from the settled range on every call, with the maximum
            // passed first.
            render.CreateDefaultPartition(MaxValue, MinValue);

            foreach (var tn in view_template.Nodes)
            {
                var n = tve.nodos[tn.Id];

                if (tn.IsStartingNode || tn.IsFinalNode)
                    continue;

                double v = tn.Metadata.Getas<double>(Variable);


                n.ColorNodo = render.getBrush(v);

            }
        }

        public void Render(List<TPAViewerEngine> ViewerList, TPAViewerEngine SelectedViewer)
        {
            this.Render(SelectedViewer);
        }
    }
}
