/*
 * Turns an already normalized value into a brush and sets it as the step's fill colour.
 */
using ValdeLio.Common.TPAControl.VisualElements;
using System.Windows.Media;
using PMCode.view.tpa.render;
using PMCode.view.tpa;

namespace PMCode.viewers.tpaviewer.renders.handlers.core
{
    /// <summary>
    /// Node action render that colours the node by the normalized value.
    /// </summary>
    public class TPANodeColorActionRender : ITPANodeActionRender
    {
        ColorRender cr = new ColorRender();

        public TPANodeColorActionRender()
        {
            // The scale spans 0 to 1 to match the output range of NormalizeMaxMin.
            cr.CreateDefaultPartition(1, 0);
        }
        public void Run(Estado e, double val)
        {
            Brush b = cr.getBrush(val);
            e.ColorNodo = b;
        }
    }
}
