/*
 * Sets up a node color render with no maximum inference and no normalization, and uses itself as
 * the per-node value function. CalculateValue returns NaN for every node, so no node gets a
 * numeric value from it.
 */
using PMCode.log;
using PMCode.models.tpa;
using static PMCode.models.tpa.InferredTPA;
using PMCode.view.tpa;
using PMCode.view.tpa.render;
using telvatia.pmapp.visual.enhancement.Variables;
using System.Linq;

namespace PMCode.Stats.StatisticalSignificance
{
    public class TStudentColorRender : TPANodeColorRender, ITPANodeValueFunction
    {

        public TStudentColorRender() : base(null) {
            this.InferMaxValue = false;
            this.normalizer.Normalization = VariableNormalizer.NormalizationType.None;
            this.ObjectValueFunction = this;
        }


        public double CalculateValue(TPATemplate.Node n)
        {
            
            return double.NaN;
        }

        /// <summary>
        /// Seconds from Start to End for each logged execution of the node.
        /// </summary>
        private double[] getDurationsVector(TPATemplate.Node n)
        {
            InferredNodeSkin mSkin = new InferredNodeSkin(n);
            double[] ret = mSkin.stats.PMLogExecutions.Select(e => (e.End.Value - e.Start).TotalSeconds).ToArray();
            return ret;
        }
       
    }
}
