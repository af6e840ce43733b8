/*
 * Attaches tooltips to every node and transition shown in the selected viewer. The tooltip
 * builders can be passed to the constructor and otherwise default to new ones. The list of viewers
 * is not used.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using PMCode.view.tpa;
using PMCode.view.tpa.render;

namespace PMCode.viewers.tpaviewer.renders.handlers
{
    public class ToolTipRenderHandler : ITPARenderMap
    {
        public NodeToolTip NodeRender = new NodeToolTip();
        public NodeTransitionToolTip TransitionRender = new NodeTransitionToolTip();

        public ToolTipRenderHandler(NodeToolTip nt = null, NodeTransitionToolTip ntt = null)
        {
            if (nt != null) NodeRender = nt;
            if (ntt != null) TransitionRender = ntt;
        }

        public void Render(TPAViewerEngine view)
        {
            // For a single viewer, which serves as both the list and the selection.
            Render(new List<TPAViewerEngine>() { view }, view);
        }

        public void Render(List<TPAViewerEngine> ViewerList, TPAViewerEngine SelectedViewer)
        {
            // Any exception, such as an id missing from the viewer's maps, silently stops the
            // remaining tooltips. Tooltips already set stay in place.
            try
            {
                var templateData = SelectedViewer.getTemplate();
                foreach (var node in SelectedViewer.getTemplate().Nodes)
                {
                    ToolTipService.SetToolTip(SelectedViewer.nodos[node.Id], NodeRender.getToolTip(node, templateData));
                }
                foreach (var node in SelectedViewer.getTemplate().NodeTransitions)
                {
                    ToolTipService.SetToolTip(SelectedViewer.transiciones[node.Id], TransitionRender.getToolTip(node, templateData));

                }
            }
            catch (Exception) { }
        }
    }
}
