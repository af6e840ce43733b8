/*
 * Contract for an action run on an Estado with a numeric value.
 */
using PMCode.models.tpa;
using ValdeLio.Common.TPAControl.VisualElements;

namespace telvatia.pmapp.visual.enhancement.Variables
{
    public interface ITPAEstadoActionRender
    {
        void Run(Estado e, double val);
    }
}
