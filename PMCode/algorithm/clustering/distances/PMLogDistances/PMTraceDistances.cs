/*
 * Two trace distances that differ only in the inner distance they install in the inherited
 * distance field. One uses HeuristicTPADistance, coloured by per-case average duration and
 * per-case transition executions; the other uses TPATopologicalDistance.
 */
using PMCode.algorithm.clustering.distances;
using PMCode.algorithm.PALIA.core;
using PMCode.models.tpa;

namespace PMCode.algorithm.clustering.distances.PMLogDistances
{
    public class PMTraceHeuristicTPADistance : PMTraceInferredDistance
    {
        public PMTraceHeuristicTPADistance()
        {
            // These weights of 0.8 and 0.2 match the class defaults, so only the colour functions
            // change.
            distance = new HeuristicTPADistance()
            {
                NodeColorFunc = HeuristicTPADistance.ColorNodeByAveragebyCaseDuration,
                TransitionColorFunc = HeuristicTPADistance.ColorNodeTranstionExecutionsByCase,
                NodeFactor = .8,
                TransitionFactor = .2
            };
        }
    }


    public class PMTraceTopologicalTPADistance : PMTraceInferredDistance
    {
        public PMTraceTopologicalTPADistance()
        {
            distance = new TPATopologicalDistance();
        }
    }
}
