/*
 * Contract that computes a double from a TPATemplate.NodeTransition.
 */
using PMCode.models.tpa;

namespace telvatia.pmapp.visual.enhancement.Variables
{
    public interface ITPATransitionValueFunction
    {
        double CalculateValue(TPATemplate.NodeTransition n);
    }
}
