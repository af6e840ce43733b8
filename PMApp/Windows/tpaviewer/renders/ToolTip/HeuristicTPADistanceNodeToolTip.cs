/*
 * Builds a node's tooltip text from four heuristic distance values read out of the node's metadata
 * through HeuristicTPADistanceSkin, one labelled value per line.
 */
using static PMCode.algorithm.clustering.distances.HeuristicTPADistance;
using PMCode.models.tpa;
using PMCode.viewers.tpaviewer.renders.handlers;

namespace PMApp.Windows.tpaviewer.renders.ToolTip
{
    public class HeuristicTPADistanceNodeToolTip : NodeToolTip
    {

        public override string getToolTip(TPATemplate.Node n, TPATemplate tpa)
        {
            HeuristicTPADistanceSkin skin = new HeuristicTPADistanceSkin(n.Metadata);
            // Lines are joined with \n and the last has no trailing newline; each label is
            // followed by two spaces before its value.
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
