/*
 * Base for services that are themselves WPF controls. getVisual returns the instance and is
 * published as a public method, so it can be called through the choreography.
 */
using PMCode.log;
using PMCode.models.tpa;
using PMCode.models;
using Telvatia.Portable.Choreography;
using Telvatia.Windows.BasicServices.Choreography.GUI;
using Telvatia.Utils;
using Telvatia.Utils.Metadata;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using Telvatia.Portable.Choreography.ChoreographerEnvironment;
using Telvatia.Windows.BasicServices.Choreography;
using System.Windows;
using System.Windows.Markup;

namespace telvatia.pmapp.core
{
    public abstract class VisualPanelService : UserControlServicio, IVisual
    {
        /// <summary>
        /// Looked up in the current standard environment on every access, so it follows whichever
        /// environment is current.
        /// </summary>
        protected ChoreographyServicesProxy proxy { get { return ChoreographyEnvironment.getCurrentEnvironment<StandardChoreographyEnvironment>().ServicesProxy; } }

        [PublicMethod]
        public virtual UIElement getVisual()
        {
            return this;
        }
    }
}
