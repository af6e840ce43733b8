/*
 * Contract that computes a double from a TPATemplate.Node.
 */
using PMCode.models.tpa;

namespace telvatia.pmapp.visual.enhancement.Variables
{
    public interface ITPANodeValueFunction
    {
        double CalculateValue(TPATemplate.Node n);
    }
}
