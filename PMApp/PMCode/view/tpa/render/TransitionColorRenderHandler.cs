/*
 * Colours each transition line in the viewer by its metric value. With InferStats on, a statistic
 * is computed over the metadata of all transitions, or with LocalRender over each node's outgoing
 * transitions. The default partition is then rebuilt with that statistic's aggregated value as its
 * upper bound before each transition is painted. With InferStats off, the default partition's
 * bounds are used as they stand.
 */
using PMCode.models.tpa;
using PMCode.utils.math;
using Telvatia.Utils.Metadata;
using System.Linq;
using ValdeLio.Common.TPAControl.VisualElements;

namespace PMCode.view.tpa.render
{
    public class TransitionColorRenderHandler<T> : ColorRenderHandler<T>
    {
        public bool LocalRender = false;
        public bool InferStats = true;
        public double MaxValue = 1;
        public double MinValue = 0;

        public override void Render(TPAViewerEngine tve) {
            TPATemplate tpa = tve.getTemplate();
            if (tpa.Nodes == null || tpa.Nodes.Count == 0) return;

            //Computa los valores estadisticos del grafo
            if (InferStats) {
                if (LocalRender) LocalRendering(tve, tpa);
                else GlobalRendering(tve, tpa);
            } else { //Sin estadisticas
                CreateDefaultPartition();
                foreach (var tr in tpa.NodeTransitions) {
                    Transicion tt = tve.transiciones[tr.Id];

                    double val = getValue(tr.Metadata);

                    tt.ColorLine = getBrush(val);
                }

            }
        }

        private void LocalRendering(TPAViewerEngine tve, TPATemplate tpa) {
            foreach (var node in tpa.Nodes) {
                // Each node's group gets its own statistic, so the same value may get different
                // colours on different nodes; nodes without outgoing transitions are skipped.
                var tr = node.getOutTransitions(tpa, true);
                if(tr.Count > 0) {
                    var ts = getGeneralStats(from n in tr select n.Metadata);
                    foreach (var t in tr) {
                        PaintTransition(tve, ts, t);
                    }
                }
            }
        }

        private void GlobalRendering(TPAViewerEngine tve, TPATemplate tpa) {
            var ts = getGeneralStats(from n in tpa.NodeTransitions select n.Metadata);
            foreach (var t in tpa.NodeTransitions) {
                PaintTransition(tve, ts, t);
            }
        }

        private void PaintTransition(TPAViewerEngine tve, VariableStats stats, TPATemplate.NodeTransition n)
        {
            // tve.transiciones is keyed by the template transition Id, which links the model
            // transition to its drawn line.
            Transicion tt = tve.transiciones[n.Id];
            double val = getValue(n.Metadata);
            CreateDefaultPartition(stats.AggregatedValue);

            tt.ColorLine = getBrush(val);
        }

    }
}
