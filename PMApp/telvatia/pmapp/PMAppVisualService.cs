/*
 * Abstract base for plug-in services that also supply a WPF element, joining PMAppService's proxy
 * access with the IVisual contract.
 */
using PMCode.log;
using PMCode.view.tpa;
using Telvatia.Portable.Choreography;
using Telvatia.Portable.Choreography.ChoreographerEnvironment;
using Telvatia.Windows.BasicServices.Choreography.GUI;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using Telvatia.Windows.Utils;
using PMCode.view.tpa.render;
using PMCode.models;
using System.Windows.Controls;

namespace telvatia.pmapp
{
    public abstract class PMAppVisualService : PMAppService, IVisual
    {
        /// <summary>
        /// Each subclass returns the element to show for the service.
        /// </summary>
        abstract public System.Windows.UIElement getVisual();
    }
}
