/*
 * Presents a WPF control as a choreography service by sending naming, notification and description
 * calls to an inner BasicService. Built with no argument it uses itself and the service the base
 * class already holds; built with a control it hosts that control as its content and wraps a new
 * BasicService around it. Both paths then set which methods the service exposes.
 */
using Telvatia.Portable.Choreography;
using Telvatia.Portable.Choreography.Message;
using Telvatia.Windows.BasicServices.Choreography.GUI;
using System.Windows.Controls;
using System.Windows.Markup;
using Telvatia.Portable.Choreography.ChoreographerEnvironment;
using Telvatia.Utils;
using Telvatia.Windows.Utils;
using System.Windows;
using Telvatia.Windows.BasicServices.Choreography;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using System.Linq.Expressions;
using PMCode;
using PMCode.log;
using PMCode.models;
using PMCode.models.tpa;
using PMCode.view.tpa;

namespace telvatia.pmapp
{
    public class PMAppVisualObject : UserControlServicio, IVisual
    {
        /// <summary>
        /// Every delegating member goes through this field; only getServiceDescription guards
        /// against it being null.
        /// </summary>
        BasicService ws;
        public override void setIdentificadorAccion(string id)
        {
            ws.setIdentificadorAccion(id);
        }
        public override string getIdentificadorAccion()
        {
            return ws.getIdentificadorAccion();
        }
        public UserControl visual;
        public System.Windows.UIElement getVisual()
        {
            // Returns the host, not the wrapped control, so the control appears inside this
            // element.
            return this;
        }
        private void init()
        {
            // Writes through ws, so both constructors call it only after ws is assigned.
            ws.MetodosAccesibles = "@DECLARINGTYPES;@PUBLICMETHODS";
        }
        public PMAppVisualObject()
        {
            visual = this;
            // Takes the service the base class holds as servicio.
            ws = servicio;
            init();
        }
        public PMAppVisualObject(UserControl el)
        {
            this.Content = el;
            visual = el;
            ws = new BasicService(el);
            init();
        }
        public override bool Notificar(XFIPAMSG msg)
        {
            return ws.Notificar(msg);
        }
        public override ServiceDescriptor getServiceDescription()
        {
            if (ws == null)
            {
                return base.getServiceDescription();
            }
            else
                return ws.getServiceDescription();
        }
        /// <summary>
        /// Tests the inner service's type, not this wrapper's, so a wrapped control answers for its
        /// BasicService.
        /// </summary>
        public bool checkInterface<T>()
        {
            return this.ws is T;
        }
    }
}
