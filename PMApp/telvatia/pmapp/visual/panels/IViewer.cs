/*
 * Callback contracts for viewer interaction. Selecting a node or a transition passes the
 * TPAViewerEngine, the clicked Estado or Transicion, and the mouse event. Focusing a viewer passes
 * the engine and the raising UI element.
 */
using PMCode.models;
using telvatia.pmapp.visual;
using System.Windows;
using System.Windows.Input;

namespace telvatia.pmapp.visual.panels
{
    public interface INodeSelectedEventHandler
    {
        void NodeSelected(PMCode.view.tpa.TPAViewerEngine tve, ValdeLio.Common.TPAControl.VisualElements.Estado e, MouseButtonEventArgs mouse);
    }
    public interface ITransitionSelectedEventHandler
    {
        void TransitionSelected(PMCode.view.tpa.TPAViewerEngine tve, ValdeLio.Common.TPAControl.VisualElements.Transicion e, MouseButtonEventArgs mouse);
    }

    public interface ITPAViewerFocused
    {
        void TPAViewerFocused(PMCode.view.tpa.TPAViewerEngine tve, UIElement sender);
    }
}
