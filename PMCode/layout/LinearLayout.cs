/*
 * Gives a template initial positions by calling its own CreateLayout with false, then returns it.
 */
using PMCode.models.tpa;

using Telvatia.Utils.Geometry;


namespace PMCode.layout
{
    public class LinearLayout
    {
        public TPATemplateGUI CalculateLayout(TPATemplateGUI tpa)
        {
            tpa.CreateLayout(false);

            return tpa;
        }
    }
}
