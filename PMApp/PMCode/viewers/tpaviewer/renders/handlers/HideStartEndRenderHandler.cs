/*
 * In every viewer, toggles the visibility of the nodes named "@Start" and "@End", the transitions
 * leaving the start node and the transitions entering the end node. Each toggle flips the
 * element's alpha between 0 and 1. A template without one of these nodes skips that part.
 */
using System.Collections.Generic;
using PMCode.models.tpa;
using PMCode.view.tpa;
using PMCode.view.tpa.render;
using ValdeLio.Common.TPAControl.VisualElements;

namespace PMCode.viewers.tpaviewer.renders.handlers
{
    public class HideStartEndRenderHandler : ITPARenderMap
    {
        public void Render(List<TPAViewerEngine> ViewerList, TPAViewerEngine SelectedViewer)
        {
            

            foreach (var viewer in ViewerList)
            {
                TPATemplate template = viewer.getTemplate();
                TPATemplate.Node node0name = template.FindNodebyName("@Start");
                if (node0name != null)
                {
                    Estado est = viewer.nodos[node0name.Id];

                    // Any alpha below 1 becomes 1, and anything else becomes 0. For example, 0.5
                    // becomes 1 and 1 becomes 0, so a second run from 0 restores full visibility.
                    if (est.Alfa < 1) { est.Alfa = 1; } else est.Alfa = 0;

                    foreach (var n in node0name.getOutTransitions(template, true))
                    {
                        Transicion t = viewer.transiciones[n.Id];
                        if (t.Alfa < 1) { t.Alfa = 1; } else t.Alfa = 0;
                    }
                }
                TPATemplate.Node node1name = template.FindNodebyName("@End");
                if (node1name != null)
                {
                    Estado est = viewer.nodos[node1name.Id];

                    if (est.Alfa < 1) { est.Alfa = 1; } else est.Alfa = 0;

                    foreach (var n in node1name.getInTransitions(template, true))
                    {
                        Transicion t = viewer.transiciones[n.Id];
                        if (t.Alfa < 1) { t.Alfa = 1; } else t.Alfa = 0;
                    }
                }


            }
        }
    }
}
