/*
 * Builds the tooltip for a transition between nodes, showing the same four distance lines as the
 * node tooltip but read from the transition's own metadata through HeuristicTPADistanceSkin.
 */
using static PMCode.algorithm.clustering.distances.HeuristicTPADistance;
using PMCode.models.tpa;
using PMCode.viewers.tpaviewer.renders.handlers;

namespace PMApp.Windows.tpaviewer.renders.ToolTip
{
    public class HeuristicTPADistanceNodeTransitionToolTip : NodeTransitionToolTip
    {


        public override string getToolTip(TPATemplate.NodeTransition n, TPATemplate tpa)
        {
            HeuristicTPADistanceSkin skin = new HeuristicTPADistanceSkin(n.Metadata);
            // Order is base, aggregated, local percentual, then global relative distance, with no
            // newline after the last value.
            string result = "Distancia Base =  " +
                skin.Distance.Value.ToString() + "\n" +
                "Distancia Agregada =  " +
                skin.Sumatory.Value.ToString() + "\n" +
                "Distancia Local Percentual =  " +
                skin.LocalPercentualDistance.Value.ToString() + "\n" +
                "Distancia Global Relativa =  " +
                skin.GlobalRelativeDistance.Value.ToString();
            return result;
        }
    }
}
