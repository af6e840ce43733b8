/*
 * Central message hub that keeps a directory of services and subscribes to each service's
 * outgoing-message event. Every raised message that passes a repetition filter is delivered to
 * each service whose identifier matches the receiver. Each delivery runs on a thread-pool thread
 * with its own clone of the message, and a delivery that throws is answered with an error message
 * routed back through the same hub. The hub registers itself as a service, and Start, Stop and
 * getServiceDescription are written so that this self-entry does not recurse. The file also holds
 * the receiver matcher and an abstract dispatcher that forwards to sub-subscribers by dotted id.
 */
using System;
using System.Collections.Generic;
using Telvatia.Portable.Choreography.Wrapper;
using Telvatia.Portable.Choreography.Message;
using Telvatia.Portable.Choreography.MessageFIlters;
using System.Threading;
using Telvatia.Portable.Utils;

namespace Telvatia.Portable.Choreography
{
    public class Choreographer:BasicService
    {
        /// <summary>
        /// While true, every routed message is logged at level 4 before filtering.
        /// </summary>
        public static bool ModoDebug = true;
        /// <summary>
        /// Static logs shared by every instance. BasicService and DeclarativeService also write
        /// their errors to LogError.
        /// </summary>
        public static LogApp LogCoreografo = new LogApp();
        public static LogApp LogError = new LogApp();
        public Object Localhost{ get; private set;}
        /// <summary>
        /// Returns a new list, so callers can iterate it while services are added or removed. The
        /// hub itself is included.
        /// </summary>
        public List<IServicio> getServices()
        {
            List<IServicio> retorno = new List<IServicio>();
            foreach(IServicio srv in this.directorio.Values ){
                retorno.Add(srv);
            }
            return retorno;
        }
		 
        /// <summary>
        /// Once true, AddServicio starts each newly added service on insertion.
        /// </summary>
        public Boolean Iniciado = false;
        //--------------------------------------------
        private ValidadorAcciones Valdir = new ValidadorAcciones();
        /// <summary>
        /// Messages that this filter rejects are delivered to no service.
        /// </summary>
        private FiltroRepeticion fm = new FiltroRepeticion();
        //-------------------------------------------


        //--------------------------------------------
        private Dictionary<string, IServicio> directorio = new Dictionary<string, IServicio>();
        /// <summary>
        /// base() makes this instance the published target. ID is assigned before AddServicio(this)
        /// because registration keys the hub by its identifier.
        /// </summary>
        public Choreographer():base()
        {
            ID = "dotnet.Choreographer";
            this.AddServicio(this);
        }
        
        

        // Statics methods --------------------------------------------------

        public static void SendLogMessage(int level, string msg)
        {
            LogCoreografo.PropagarMensajeApp(level, msg);   
        }

        public static void SendErrorMessage(int level, string msg)
        {
            LogError.PropagarMensajeApp(level, msg);
        }
        public void AddServicio(IServicio srv)
        {
            this.AddServicio(srv.getIdentificadorAccion(), srv);
        }
        /// <summary>
        /// A clashing name is not rejected. Instead the key gets a 32-hex-digit GUID suffix (format
        /// "N"), so "svc" becomes "svc" followed by 32 hex digits, and an error is logged. The
        /// service's own identifier is unchanged, so routing by receiver still reaches it, while
        /// TerminarServicio needs the altered key.
        /// </summary>
        public void AddServicio(string _name,IServicio srv)
        {
            string key = _name;
            if (this.directorio.ContainsKey(key))
            {
                key = _name + Guid.NewGuid().ToString("N");
                SendErrorMessage(1, "ERROR: Ya existe un servicio instalado con nombre " + _name+" Nombre cambiado a "+key);
            }
            srv.OnPropagateCommand += new OnPropagateCommandEvent(srv_OnPropagateCommand);
            this.directorio.Add(key, srv);
            if (this.Iniciado)
            {
                srv.Start();
            }
        }


        /// <summary>
        /// Looks up by directory key, then stops, unsubscribes and removes; an unknown key does
        /// nothing. The new delegate removes the earlier handler because delegates with equal
        /// target and method compare equal.
        /// </summary>
        public void TerminarServicio(string name)
        {
            if (this.directorio.ContainsKey(name))
            {
                this.directorio[name].Stop();
                this.directorio[name].OnPropagateCommand -= new OnPropagateCommandEvent(srv_OnPropagateCommand);
                this.directorio.Remove(name);
                
            }
        }
        /// <summary>
        /// The sender argument is not used. Each compatible service, the hub included, gets its own
        /// clone on a pool thread, so a slow service does not hold up the loop.
        /// </summary>
        private void srv_OnPropagateCommand(object sender, XFIPAMSG msg)
        {
            if (ModoDebug)
            {
                string _msj = msg.ToString();
                SendLogMessage(4, "Recibido:" + _msj);
            }
            //Validar si el mensaje requiere su atención.
            if(this.fm.MensajeRecibidoValido(msg)){ 
                foreach (IServicio srv in directorio.Values)
                {
                    if (this.ServicioCompatible(srv, msg))
                    {
                        lock(this){
                            System.Threading.ThreadPool.QueueUserWorkItem(NotificacionServicio, new object[] { srv, msg.Clone() });
                        }
                    }
                }
            }
        }

        private void NotificacionServicio(object o)
        {
            object[] oa = o as object[];
            IServicio srv = oa[0] as IServicio;
            XFIPAMSG msg = oa[1] as XFIPAMSG;
            NotificacionServicio(srv, msg);
        }

        /// <summary>
        /// Logs the message, text and stack trace of any exception from the service. Unless the
        /// failed message was itself a failure, an error message built from the exception is
        /// addressed to the original sender and routed again. Skipping failures stops a handler
        /// that throws on failure messages from producing an endless chain.
        /// </summary>
        private void NotificacionServicio(IServicio srv,XFIPAMSG mess)
        {
            try
            {
                srv.Notificar(mess);
            }
            catch (Exception ex)
            {
                LogError.PropagarMensajeApp(1, "No se pudo notificar Mensaje");
                LogError.PropagarMensajeApp(1, ex.Message);
                LogError.PropagarMensajeApp(1, ex.StackTrace);
                if (mess.protocolo != XFIPAMSGTipoProtocolo.failure)
                {
                    lock (this)
                    {
                        XFIPAMSG Emess = new XFIPAMSG(ID, mess.sender, ex);
                        this.srv_OnPropagateCommand(srv, Emess);
                    }
                }
            }
           
        }

        private bool ServicioCompatible(IServicio s, XFIPAMSG msg)
        {
            if (!Valdir.ValidarDireccionAccion(s, msg))
                return false;

            return true;
        }

        /// <summary>
        /// Entry point for code outside the directory; it follows the same filter-and-deliver path
        /// with a null sender.
        /// </summary>
        public void PropagateCommand(XFIPAMSG msg)
        {
            this.srv_OnPropagateCommand(null, msg);
        }
        private void StopVisualContainer()
        {
        }
        /// <summary>
        /// Iniciado is set before the loop because the hub is in its own directory. s.Start() on
        /// the hub re-enters this method, which then returns at once. A service that throws is
        /// logged, and the rest still start.
        /// </summary>
        public override void Start()
        {

            if (!Iniciado)
            {
                SendLogMessage(0, "Servicio Coreografo disponible en: " + ID);
                Iniciado = true;
                foreach (
                    IServicio s in this.directorio.Values)
                {
                    try
                    {
                        s.Start();
                    }
                    catch (Exception ex)
                    {
                        SendErrorMessage(1, DateTime.Now.ToString()+" Error al iniciar Servicio" + s.getIdentificadorAccion() + ":" + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Iniciado is cleared first for the same reason, so the hub's own Stop call returns
        /// immediately. Each failure is logged without stopping the loop.
        /// </summary>
        public override void Stop()
        {
            if (Iniciado)
            {
                Iniciado = false;
                foreach (
                    IServicio s in this.directorio.Values)
                {
                    try
                    {
                        SendLogMessage(0, "Deteniendo Servicio " + s.getIdentificadorAccion());
                        s.Stop();
                    }
                    catch (Exception ex)
                    {
                        SendErrorMessage(1, DateTime.Now.ToString() + "Error al Parar Servicio " + s.getIdentificadorAccion() + ": " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Merges the descriptions of every other service. Skipping itself avoids infinite
        /// recursion, since this override would otherwise call itself.
        /// </summary>
        public override ServiceDescriptor getServiceDescription()
        {
            ServiceDescriptor retorno = new ServiceDescriptor();
            foreach (string s in directorio.Keys)
            {
                if (!directorio[s].Equals(this))
                {
                    ServiceDescriptor sd = directorio[s].getServiceDescription();
                    retorno.fusiona(sd);
                }
            }
            return retorno;
        }

      

        
        
    }




    public class ValidadorAcciones
    {
        public bool ValidarDireccionAccion(IServicio acc, XFIPAMSG msg)
        {
            // Passes the receiver first and the service identifier second. NotificarSubrogacion in
            // BasicService passes its arguments the other way round.
            return ChoreographerAddressValidator.ValidaIdentificadorMulticast(msg.receiver, acc.getIdentificadorAccion());
             
        }
    }


    public abstract class ChoreographyDispatcher
    {
        public String Id;
        public Dictionary<string, IChoreographyDispatcherSubscriber> Subscriptions = new Dictionary<string, IChoreographyDispatcherSubscriber>();
        
        

        public abstract void PropagateCommand(XFIPAMSG msg);


        /// <summary>
        /// Replaces any subscriber already registered under the same id.
        /// </summary>
        public void Subscribe(string Sid, IChoreographyDispatcherSubscriber subs)
        {
            string Ssid =Sid;
            Subscriptions[Ssid] = subs;
        }

        public void UnSubscribe(string sid)
        {
            if (this.Subscriptions.ContainsKey(sid))
            {
                Subscriptions.Remove(sid);
            }
        }

        public string getFullID(string subId)
        {
            return Id + "." + subId;
        }
        /// <summary>
        /// Example: for Id "disp" and receiver "disp.alpha", both checks pass and Substring(5)
        /// gives "alpha", the same form that getFullID builds. A receiver equal to Id fails the
        /// length check, and an unknown sub-id is ignored.
        /// </summary>
        public virtual void Notify(XFIPAMSG msg)
        {
            if (msg.receiver.StartsWith(Id) && msg.receiver.Length > Id.Length)
            {
                string Sid = msg.receiver.Substring(Id.Length + 1);
                if (Subscriptions.ContainsKey(Sid))
                {
                    //Enviar Notificacion
                    Subscriptions[Sid].Notify(msg);
                }
            }
        }

      
    }
}
