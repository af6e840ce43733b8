/*
 * Delegate signature for handlers receiving one Estado visual element.
 */
namespace PMCode.view.tpaviewer.designer
{
    public delegate void NodeEditionEventHandler(ValdeLio.Common.TPAControl.VisualElements.Estado n);
}
