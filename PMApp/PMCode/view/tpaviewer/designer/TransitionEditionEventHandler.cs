/*
 * Delegate signature for handlers receiving one Transicion visual element.
 */
namespace PMCode.view.tpaviewer.designer
{
    public delegate void TransitionEditionEventHandler(ValdeLio.Common.TPAControl.VisualElements.Transicion n);
}
