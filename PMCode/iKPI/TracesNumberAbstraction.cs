/*
 * Reports, as a scalar named "Numero de Trazas", the StatCaseNumber statistic read from the
 * metadata of the first starting node of a model's template; First() throws when there is no
 * starting node.
 */
using System.Collections.Generic;
using telvatia.pmapp.iKPI;
using PMCode.log;
using System.Linq;
using PMCode.models.tpa;
using PMCode.Models.Enhancement;

namespace PMCode.iKPI
{
    public class TracesNumberAbstraction : ScalarAbstraction
    {
        public override string Name => "Numero de Trazas";

        public TracesNumberAbstraction(IEnumerable<PMCode.models.iTPAModel> all) : base(all)
        {
        }

        public override double Compute(PMCode.models.iTPAModel tpa)
        {
            ColouredTPAElement a = new ColouredTPAElement(tpa.getTPATemplate().getStartingNodes().First().Metadata);
            return a.getStat("StatCaseNumber");
        }

    }
}
