/*
 * Contract for an action run on a Transicion with a numeric value.
 */
using ValdeLio.Common.TPAControl.VisualElements;

namespace PMCode.viewers.tpaviewer.renders.handlers.core
{
    public interface ITPATransitionActionRender
    {
        void Run(Transicion t, double val);
    }
}
