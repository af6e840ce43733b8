/*
 * Shows or hides the label of every transition by writing into each drawn transition's text either
 * the transition's expression or an empty string, according to a flag fixed when the handler is
 * built.
 */
using System.Collections.Generic;
using PMCode.view.tpa;
using PMCode.view.tpa.render;

namespace PMCode.viewers.tpaviewer.renders.handlers
{
    /// <summary>
    /// Helper Class for rendering the visibility of the Transitions Labels
    /// </summary>
    public class TransitionsLabelVisibilityRenderHandler : ITPARenderMap
    {
        private bool _visibility = false;

        public TransitionsLabelVisibilityRenderHandler(bool visibiblity)
        {
            _visibility = visibiblity;
        }

        /// <summary>
        /// Render the transitions Lables Visibility for the Selected Viewer/ Tab
        /// </summary>
        /// <param name="view"></param>
        public void Render(TPAViewerEngine view)
        {
            foreach (var n in view.getTemplate().NodeTransitions)
            {
                if (_visibility)
                {
                    view.transiciones[n.Id].TransitionText = n.Expression;
                }
                else
                {
                    // Hiding clears the text rather than removing the drawn transition, so
                    // rendering again with a true flag restores the expression.
                    view.transiciones[n.Id].TransitionText = "";
                }
            }
        }

        /// <summary>
        /// Unlike the colour renderers, this overload applies the setting to every viewer in the
        /// list and ignores SelectedViewer.
        /// </summary>
        public void Render(List<TPAViewerEngine> ViewerList, TPAViewerEngine SelectedViewer)
        {
            foreach (var viewer in ViewerList)
            {
                Render(viewer);
            }
        }
    }
}
