/*
 * Mouse-button delegate signatures: clicks on an Estado or a Transicion pass that element as
 * sender, and right clicks pass an untyped sender.
 */
using System.Windows.Input;
using ValdeLio.Common.TPAControl.VisualElements;

namespace ValdeLio.Common.TPAControl.MouseContexts
{
    public delegate void StateClickEventHandler(Estado sender, MouseButtonEventArgs args);
    public delegate void TransitionClickEventHandler(Transicion sender, MouseButtonEventArgs args);
    public delegate void RightClickEventHandler(object sender, MouseButtonEventArgs args);
}
