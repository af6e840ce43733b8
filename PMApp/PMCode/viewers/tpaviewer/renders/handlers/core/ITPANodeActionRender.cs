/*
 * Contract for an action run on an Estado with a numeric value.
 */
using ValdeLio.Common.TPAControl.VisualElements;

namespace PMCode.viewers.tpaviewer.renders.handlers.core
{
    public interface ITPANodeActionRender
    {
        void Run(Estado e, double val);
    }
}
