/*
 * Turns an already normalized value into a brush and sets it as the colour of the transition's
 * line.
 */
using ValdeLio.Common.TPAControl.VisualElements;
using System.Windows.Media;
using PMCode.view.tpa.render;
using PMCode.view.tpa;

namespace PMCode.viewers.tpaviewer.renders.handlers.core
{
    /// <summary>
    /// Transition action render that colours the transition line by the normalized value.
    /// </summary>
    public class TPATransitionColorActionRender : ITPATransitionActionRender
    {
        ColorRender cr = new ColorRender();

        public TPATransitionColorActionRender()
        {
            // The scale spans 0 to 1, matching the range that the variable renderers'
            // normalization produces.
            cr.CreateDefaultPartition(1, 0);
        }

        public void Run(Transicion t, double val)
        {
            Brush b = cr.getBrush(val);
            t.ColorLine = b;
        }
    }
}
