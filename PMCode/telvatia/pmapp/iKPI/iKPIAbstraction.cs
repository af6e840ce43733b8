/*
 * Declares a named KPI that gives text, a scalar and a normalised value for a TPA model.
 */
using PMCode.models;
using PMCode.log;

namespace telvatia.pmapp.iKPI
{
    public interface iKPIAbstraction
    {
        string Name { get; }
        string getText(iTPAModel tpa);
        double ComputeScalar(iTPAModel tpa);
        double ComputeNormalized(iTPAModel tpa);
    }
}
