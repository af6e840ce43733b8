/*
 * Contract to render over a list of viewers, given the selected viewer.
 */
using System.Collections.Generic;
using ValdeLio.Common.TPAControl.VisualElements;

namespace PMCode.view.tpa.render
{
    public interface ITPARenderMap
    {
        void Render(List<TPAViewerEngine> ViewerList, TPAViewerEngine SelectedViewer);
    }
}
