/*
 * Trace panel service that shows a TracesViewTPAModel and forwards transition clicks and viewer
 * focus changes to it. It also exposes the view's trace ordering as OrderMethod.
 */
using PMCode.models.tpa;
using PMCode.view.tpa;
using telvatia.pmapp.core;
using Telvatia.Portable.Choreography;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ValdeLio.Common.TPAControl.VisualElements;

namespace telvatia.pmapp.visual.panels
{
    public class PMAppTracesViewTPAModelService : PMAppVisualService, IPMAppTraceView, ITransitionSelectedEventHandler, ITPAViewerFocused
    {
        TracesViewTPAModel vis = new TracesViewTPAModel();

        /// <summary>
        /// Reads and writes the view's own setting directly; nothing is stored here.
        /// </summary>
        public TracesOrderMethod OrderMethod { get => vis.OrderMethod; set => vis.OrderMethod = value; }

        public override System.Windows.UIElement getVisual()
        {
            return vis;
        }

        [PublicMethod]
        public void TransitionSelected(TPAViewerEngine tve, Transicion e, MouseButtonEventArgs mouse)
        {
            vis.ShowTransitions(tve, e);
        }

        [PublicMethod]
        public void TPAViewerFocused(TPAViewerEngine tve, UIElement sender)
        {
            // Runs on a task, so the focus notification returns without waiting for the list to be
            // rebuilt; transition clicks are forwarded on the caller's thread.
            Task.Factory.StartNew(() =>
            {
                vis.ShowTraces(tve, sender);
            });
        }
    }
}
