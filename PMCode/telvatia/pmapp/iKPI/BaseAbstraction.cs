/*
 * Base for KPI abstractions over a TPA model: subclasses supply a name plus scalar and normalized
 * values, and the helpers find nodes by exact name and read a statistic or map from each matching
 * node's metadata.
 */
using PMCode.log;
using System.Collections.Generic;
using System.Linq;
using PMCode.models;
using PMCode.models.tpa;
using PMCode.Models.Enhancement;

namespace telvatia.pmapp.iKPI
{
    public abstract class BaseAbstraction : iKPIAbstraction
    {
        public abstract string Name { get; }
        public abstract double ComputeScalar(iTPAModel tpa);

        public abstract double ComputeNormalized(iTPAModel tpa);

        protected IEnumerable<TPATemplate.Node> GetNodeByName(iTPAModel tpa, string name)
        {
            // ToArray runs the match once, so callers iterating the result twice don't rescan the
            // model.
            return tpa.IterateNodes().Where(x => x.Name == name).ToArray();
        }

        protected IEnumerable<double> getStatbynodeName(iTPAModel tpa,string nodename, string stat)
        {
            
            // Yields one value per node with that name, lazily; when no node matches, the sequence
            // is empty.
            foreach (var t in this.GetNodeByName(tpa, nodename))
            {
                ColouredTPAElement node = new ColouredTPAElement(t.Metadata);
                yield return node.getStat(stat);
            }
        }
        protected IEnumerable<double> getMapbynodeName(iTPAModel tpa, string nodename, string stat)
        {

            foreach (var t in this.GetNodeByName(tpa, nodename))
            {
                ColouredTPAElement node = new ColouredTPAElement(t.Metadata);
                yield return node.getMap(stat);
            }
        }

        public virtual string getText(iTPAModel tpa)
        {
            return tpa.Name;
        }
    }
    


}
