/*
 * Lays out every other viewer from the selected viewer's template, wrapped for the GUI. The
 * selected viewer's layout becomes the reference, and the selected viewer itself is skipped.
 */
using PMCode.models.tpa;
using PMCode.view.tpa;
using PMCode.view.tpa.render;
using System.Collections.Generic;
using ValdeLio.Common.TPAControl.VisualElements;

namespace PMCode.viewers.tpaviewer.renders.handlers
{
    public class CopyPositionsFromSelectedRendlerHandler : ITPARenderMap
    {
        public void Render(List<TPAViewerEngine> ViewerList, TPAViewerEngine SelectedViewer)
        {


            foreach (var otherViewer in ViewerList)
            {
                if (otherViewer != SelectedViewer)
                {
                    otherViewer.InfierePosiciones(new TPATemplateGUI(SelectedViewer.getTemplate()));
                }
            }
        }
    }

}
