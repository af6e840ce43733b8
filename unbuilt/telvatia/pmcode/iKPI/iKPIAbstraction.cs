/*
 * Contract that computes one numeric value from an iTPAModel.
 */
using PMCode.models;

namespace telvatia.pmcode.iKPI
{
    public interface iKPIAbstraction
    {
        double Compute(iTPAModel tpa);
    }
}
