/*
 * Exposes one LoadingPanelControl as a visual service, forwarding Enable and Disable to it and
 * returning that same instance from getVisual, so the calls change the overlay that is actually
 * shown.
 */
using Telvatia.Portable.Choreography;
using Telvatia.Windows.BasicServices.Choreography.GUI;

namespace telvatia.pmapp.visual.Layout
{
    public class LoadingPanelControlService: PMAppVisualService, telvatia.pmapp.visual.common.LoadingControl.ILoadingPanel
    {
        LoadingPanelControl vis = new LoadingPanelControl();

        [PublicMethod]
        public void Disable()
        {
            vis.Disable();
        }

        [PublicMethod]
        public void Enable()
        {
            vis.Enable();
        }

        public override System.Windows.UIElement getVisual()
        {
            return vis;
        }
    }
}
