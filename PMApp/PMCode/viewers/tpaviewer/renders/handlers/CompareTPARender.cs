/*
 * In the selected viewer, colours green the nodes and transitions that the edit-distance
 * comparison reports as added between the template given at construction and that viewer's
 * template. Other viewers are not touched, and nothing happens when the selected viewer has no
 * template.
 */
using System.Collections.Generic;
using System.Windows.Media;
using PMCode.algorithm.clustering.distances;
using PMCode.models.tpa;
using PMCode.view.tpa.render;
using ValdeLio.Common.TPAControl.VisualElements;

namespace PMCode.viewers.tpaviewer.renders.handlers
{
    public class CompareTPARender : ITPARenderMap
    {
        private TPATemplate tpa;
        public CompareTPARender(TPATemplate _tpa)
        {
            tpa = _tpa;
        }

        public void Render(List<view.tpa.TPAViewerEngine> ViewerList, view.tpa.TPAViewerEngine SelectedViewer)
        {
            TPATemplate other = SelectedViewer.getTemplate();
            if (other != null)
            {
                TPADifferences differences = TPAComparator.DistanciaEdicion(tpa, other);
                foreach (var node in differences.NodosAnyadidos)
                {
                    // Each reported node is looked up by its id in the selected viewer's node map,
                    // and transitions are looked up the same way.
                    Estado SelectedNode = SelectedViewer.nodos[node.Id];
                    SelectedNode.ColorNodo = new SolidColorBrush(Colors.Green);
                }
                foreach (var trans in differences.TransAnyadidos)
                {
                    Transicion SelectedNode = SelectedViewer.transiciones[trans.Id];
                    SelectedNode.ColorLine = new SolidColorBrush(Colors.Green);
                }
            }
        }
    }
}
