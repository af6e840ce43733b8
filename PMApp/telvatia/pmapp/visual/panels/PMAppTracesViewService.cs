/*
 * Obsolete trace panel that receives transition-click and viewer-focus notifications and passes
 * each one unchanged to a TracesView, whose list it also supplies as its visual.
 */
using PMCode.models.tpa;
using PMCode.view.tpa;
using telvatia.pmapp.core;
using Telvatia.Portable.Choreography;
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Input;
using ValdeLio.Common.TPAControl.VisualElements;

namespace telvatia.pmapp.visual.panels
{
    [Obsolete("Use PMAppTracesViewTPAModelService")]
    public class PMAppTracesViewService : PMAppVisualService, IPMAppTraceView, ITransitionSelectedEventHandler, ITPAViewerFocused
    {
        TracesView vis = new TracesView();
        public override System.Windows.UIElement getVisual()
        {
            return vis;
        }

        [PublicMethod]
        public void TransitionSelected(TPAViewerEngine tve, Transicion e, MouseButtonEventArgs mouse)
        {
            // A null transition makes TracesView leave transition mode and list every trace.
            vis.ShowTransitions(tve, e);
        }

        [PublicMethod]
        public void TPAViewerFocused(TPAViewerEngine tve, UIElement sender)
        {
            vis.ShowTraces(tve, sender);
        }
    }
}
