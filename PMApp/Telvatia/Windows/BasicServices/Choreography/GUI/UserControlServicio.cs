/*
 * Makes a WPF UserControl act as a choreography service by passing every IServicio call to an
 * inner BasicService built around either itself or a wrapped control. The static helpers give a
 * service a machine-qualified id and register it with the current choreographer under its short
 * name. When AutoStartName is set, Start shows the control in a visual container and Stop removes
 * it. Commands raised by the inner service are raised again through this object's own
 * OnPropagateCommand event.
 */
using Telvatia.Portable.Choreography;
using Telvatia.Portable.Choreography.ChoreographerEnvironment;
using Telvatia.Portable.Choreography.Message;
using Telvatia.Windows.Utils.Net;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Telvatia.Windows.BasicServices.Choreography.GUI
{
    public class UserControlServicio : UserControl, IServicio
    {
        /// <summary>
        /// The control that is put into visual containers: this instance, or the control passed to
        /// the wrapping constructor.
        /// </summary>
        UserControl bcontrol;


        protected BasicService servicio;
        /// <summary>
        /// Obtiene la direccion para el servicio local
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string getIdbyName(string name)
        {
            // For example, machine name HOST and name Printer give the id HOST.Printer.
            return Localhost.getLocalMachineName() + "." + name;
        }

        public static void AddIService(string name, IServicio srv)
        {
            // The id is set before registration, so the service is addressed by its qualified id
            // while the choreographer's registry keys it by the bare name.
            srv.setIdentificadorAccion (getIdbyName(name));
            ChoreographyEnvironment.CurrentEnvironment.getCurrentChoreographer().AddServicio(name, srv);
        }

        public static void AddService(string name, BasicService srv)
        {
            srv.MetodosAccesibles = "@DECLARINGTYPES;@PUBLICMETHODS";
            AddIService(name, srv);
        }
        /// <summary>
        /// With autostart left at true, the name is stored so that Start shows the control under
        /// it. Passing false leaves AutoStartName null, so Start and Stop do not touch any
        /// container.
        /// </summary>
        public static void AddService(string name, UserControlServicio srv,bool autostart=true)
        {
            if (autostart)
                srv.AutoStartName = name;
            srv.MetodosAccesibles = "@DECLARINGTYPES;@PUBLICMETHODS";
            AddIService(name, srv);
        }
        /// <summary>
        /// Reading always gives an empty string whatever was written. Writing forwards the value to
        /// the inner service and discards any exception.
        /// </summary>
        public string MetodosAccesibles
        {
            get {
                try
                {
                    return "";
                }
                catch
                {
                    return "";
                }
            }
            set {
                try
                {
                    servicio.MetodosAccesibles = value;

                }
                catch
                {
                }

            }
        }

        /// <summary>
        /// Container name used by Start and Stop. If no container is registered under it, including
        /// the default empty value, Mostrar falls back to the default container.
        /// </summary>
        public string Contenedor = "";

        public string AutoStartName = null;

        /// <summary>
        /// Both properties read the current environment on every access, so a container registered
        /// after construction is still found.
        /// </summary>
        public IChoreographyVisualContainer DefaultVisualContainer
        {
            get
            {
                return ChoreographyEnvironment.getCurrentEnvironment<WindowsChoreographyEnvironment>().DefaultVisualContainer;
            }
        }
        public Dictionary<string, IChoreographyVisualContainer> VisualContainers
        {
            get
            {
                return ChoreographyEnvironment.getCurrentEnvironment<WindowsChoreographyEnvironment>().VisualContainers;
            }
        }

        
        
        public string ServiciosSubrogadosHabilitados
        {
            get
            {
                return servicio.ServiciosSubrogadosHabilitados.ToString();
            }
            set
            {
                // TryParse leaves the result false for text it cannot read, so "yes" turns the
                // feature off while "True" or "true" turn it on.
                bool result;
                //Vemos si es parseable
                bool.TryParse(value, out result);
                servicio.ServiciosSubrogadosHabilitados = result;
            }
        }


        public UserControlServicio() : base()
        {
            bcontrol = this;
            servicio = new BasicService(this);


            // Subscribing here means commands from the inner service come out of this object's
            // event with this object as the sender.
            servicio.OnPropagateCommand += servicio_OnPropagateCommand;
        }

        public UserControlServicio(UserControl uc) : base()
        {
            bcontrol = uc;
            servicio = new BasicService(uc);
            servicio.OnPropagateCommand += servicio_OnPropagateCommand;
        }

        public string SandBox
        {
            get
            {
                // The directory is created on first read if it does not exist.
                return WindowsChoreographyEnvironment.CurrentWindowsEnvironment.getSandBox(servicio);
            }
        }


        [PublicMethod]
        public System.DateTime Alive()
        {
            return servicio.Alive();
        }
        #region Invocaciones a BasicService
        private void servicio_OnPropagateCommand(object sender, XFIPAMSG msg)
        {
           _PropagateCommand(msg);
        }

        public void MostrarDefault(string name)
        {
            if (DefaultVisualContainer != null)
            {
                DefaultVisualContainer.AddUserControl(name, bcontrol);
            }
        }

        /// <summary>
        /// A container name that is not registered is ignored without error, both here and in
        /// SendHide.
        /// </summary>
        public void SendShow(string container, string name)
        {
            if (VisualContainers.ContainsKey(container))
            {
                VisualContainers[container].SendShow(name);
            }
        }
        public void SendHide(string container, string name)
        {
            if (VisualContainers.ContainsKey(container))
            {
                VisualContainers[container].SendHide(name);
            }
        }


        /// <summary>
        /// A name missing from the registry falls back to the default container, but a name
        /// registered with a null value shows nothing. The control is added on the calling thread,
        /// unlike Unload, which queues its removal.
        /// </summary>
        public void Mostrar(string name, string container)
        {
            if (VisualContainers.ContainsKey(container))
            {
                
                if (VisualContainers[container]!=null)
                {
                    VisualContainers[container].AddUserControl(name, bcontrol);
                }
                    
            }
            else
            {
                MostrarDefault(name);
            }

        }
        

        /// <summary>
        /// Removal is queued through ExecuteonDispatcher, so this returns before the tab is gone.
        /// The container is looked up again when the queued action runs, and any exception it
        /// throws is discarded.
        /// </summary>
        public void Unload(string name,string container)
        {
            if (VisualContainers.ContainsKey(container))
            {
                if (VisualContainers[container]!=null)
                {
                    ChoreographyEnvironment.CurrentEnvironment.ExecuteonDispatcher(() =>
                    {
                        try
                        {
                            
                            VisualContainers[container].RemoveUserControl(name);
                        }
                        catch
                        {
                        }
                    }); ;
                }
                
            }
            else
            {
                UnloadDefault(name);
            }
        }
        

        public void UnloadDefault(string name)
        {
            if (DefaultVisualContainer != null)
            {
                ChoreographyEnvironment.CurrentEnvironment.ExecuteonDispatcher(() =>
                {
                    try
                    {

                        DefaultVisualContainer.RemoveUserControl(name);
                    }
                    catch
                    {
                    }
                });
            }
        }



        public void _PropagateCommand(XFIPAMSG msg)
        {
            // Without subscribers the message is dropped silently.
            if (OnPropagateCommand != null)
            {
                OnPropagateCommand(this, msg);
            }
        }
        public virtual event OnPropagateCommandEvent OnPropagateCommand;
        /// <summary>
        /// The inner service is started before the control is shown. Stop follows the same order:
        /// it stops the service, then unloads the control.
        /// </summary>
        public virtual void Start()
        {
            servicio.Start();
           if (AutoStartName!=null)
                Mostrar(AutoStartName, Contenedor);
        }
        public virtual void Stop()
        {
            servicio.Stop();
            if (AutoStartName != null)
                Unload(AutoStartName, Contenedor);

        }
        public virtual bool Notificar(XFIPAMSG msg)
        {
            return servicio.Notificar(msg);
        }
        public virtual string getIdentificadorAccion()
        {
            return servicio.getIdentificadorAccion();
        }


        public virtual void setIdentificadorAccion(string id)
        {
            servicio.setIdentificadorAccion(id);
        }
        public virtual ServiceDescriptor getServiceDescription()
        {
            return servicio.getServiceDescription();
        }
        public virtual void DesubrogarServicio(string id)
        {
            servicio.DesubrogarServicio(id);
        }
        public virtual void SubrogarServicio(string id, IChoreographyDispatcherSubscriber serv)
        {
            servicio.SubrogarServicio(id, serv);
        }

        #endregion
    }
}
