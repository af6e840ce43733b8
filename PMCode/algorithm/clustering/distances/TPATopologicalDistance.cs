/*
 * A distance between inferred TPAs, based on the cost of the edit difference between their
 * templates. It can be normalised by the cost of removing all of one template and adding all of
 * the other.
 */
using PMCode.models.tpa;
using System;

namespace PMCode.algorithm.clustering.distances
{
    public class TPATopologicalDistance : IDistance<InferredTPA>
    {
        public Boolean percentual = true;

        /// <summary>
        /// The cost of comparing t0 with a newly built template, plus that template compared with
        /// t1. If the new template has no nodes or transitions, this is the full
        /// remove-all-then-add-all cost.
        /// </summary>
        public double calculaDistanciaMaxima(TPATemplate t0, TPATemplate t1)
        {
            var dif0 = TPAComparator.DistanciaEdicion(t0, new TPATemplate());
            var dif1 = TPAComparator.DistanciaEdicion(new TPATemplate(), t1);

            return dif0.CalculaValor() + dif1.CalculaValor();
        }

        public double CalculateDistance(InferredTPA tpa0, InferredTPA tpa1)
        {
            var dif = TPAComparator.DistanciaEdicion(tpa0.data, tpa1.data);
            var res = dif.CalculaValor();

            if (percentual == false) return res;

            var maxvalue = calculaDistanciaMaxima(tpa0.data, tpa1.data);

            // For example, a raw cost of 60 against a maximum of 240 gives 0.25. This is the scale
            // on which QualityThresholdCluster's 0.1 default tolerance applies.
            var distance = (double)res / (double)maxvalue;

            return distance;
        }

    }
}
