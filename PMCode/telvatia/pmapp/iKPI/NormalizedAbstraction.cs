/*
 * For KPIs whose Compute already gives the final value: the scalar and the normalized result are
 * both that value, unchanged.
 */
using PMCode.models;

namespace telvatia.pmapp.iKPI
{
    public abstract class NormalizedAbstraction : BaseAbstraction
    {

        public abstract double Compute(iTPAModel tpa);


        public override double ComputeScalar(iTPAModel tpa)
        {
            double value = this.ComputeNormalized(tpa);

            return value;
        }

        public override double ComputeNormalized(iTPAModel tpa)
        {
            return this.Compute(tpa);
        }
    }
}
