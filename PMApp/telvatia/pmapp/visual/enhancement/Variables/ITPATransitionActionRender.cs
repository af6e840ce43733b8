/*
 * Contract for an action run on a Transicion with a numeric value.
 */
using PMCode.models.tpa;
using ValdeLio.Common.TPAControl.VisualElements;

namespace telvatia.pmapp.visual.enhancement.Variables
{
    public interface ITPATransitionActionRender
    {
        void Run(Transicion e, double val);
    }
}
