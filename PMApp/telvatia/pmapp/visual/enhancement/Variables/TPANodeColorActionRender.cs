/*
 * Action renderers that turn an already normalised value into a brush from a ColorRender and paint
 * it onto a visual element. The node renderer sets the node's fill (ColorNodo) and the transition
 * renderer sets its line colour (ColorLine). Each instance builds its default colour partition
 * once, in its constructor.
 */
using PMCode.view.tpa.render;
using System.Windows.Media;
using ValdeLio.Common.TPAControl.VisualElements;

namespace telvatia.pmapp.visual.enhancement.Variables
{
    public class TPANodeColorActionRender : ITPAEstadoActionRender
    {

        /// <summary>
        /// Public field; a change to its partition alters the brushes chosen by later Run calls.
        /// </summary>
        public ColorRender cr = new ColorRender();

        public TPANodeColorActionRender()
        {
            cr.CreateDefaultPartition();
        }

        public void Run(Estado e, double val)
        {
            // The brush depends only on val, so the same normalised value always gives the same
            // colour for a given partition.
            Brush b = cr.getBrush(val);
            e.ColorNodo = b;
        }

    }


    public class TPATransitionColorActionRender : ITPATransitionActionRender
    {

        public ColorRender cr = new ColorRender();

        public TPATransitionColorActionRender()
        {
            cr.CreateDefaultPartition();
        }

        public void Run(Transicion e, double val)
        {
            Brush b = cr.getBrush(val);
            e.ColorLine = b;
        }
    }
}
