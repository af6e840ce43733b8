/*
 * Exposes the methods of a target object, which is this instance by default, as a choreography
 * service that XFIPAMSG messages reach. A caller first fills the allow-list of method names
 * through MetodosAccesibles. Notificar then checks each incoming request or inform against that
 * list, EjecutarFuncion resolves a matching overload by reflection and invokes it on the target,
 * and for requests the result goes back to the sender through the OnPropagateCommand event.
 * Methods tagged with the PublicMethod attribute can read the message that invoked them while they
 * run. When surrogates are enabled, a matching surrogate receives each message before local
 * handling.
 */
using System;
using System.Collections.Generic;
using Telvatia.Portable.Choreography.Message;

using System.Reflection;
using System.Linq;
using Telvatia.Portable.Choreography.Wrapper;

namespace Telvatia.Portable.Choreography
{
    public class BasicService : IServicio
    {
        public event OnPropagateCommandEvent OnPropagateCommand;
        /// <summary>
        /// Target whose methods are listed, described and invoked. It is this instance unless the
        /// object constructor supplies another, and it is the sender passed with every
        /// OnPropagateCommand event.
        /// </summary>
        protected object objetobase;

        #region Varables internas
        private Dictionary<string, string> MethodAccesibility = new Dictionary<string, string>();
        protected string ID="";
        protected string _descripciondervicio = "";
        /// <summary>
        /// Allow-list of method names that esMensajeAutorizado checks. MetodosAccesibles only ever
        /// appends to it, so repeated assignments accumulate.
        /// </summary>
        protected List<string> MetodosPublicados = new List<string>();
        /// <summary>
        /// When no overload matches the parameters by name, EjecutarFuncion retries by matching the
        /// parameter values in order.
        /// </summary>
        public bool AllowUnnamedMethods = true;
        /// <summary>
        /// Token inside a MetodosAccesibles list that expands to every public method declared
        /// directly by the target's own type.
        /// </summary>
        public const string METODOSDECLARADOS = "@DECLARINGTYPES";
        /// <summary>
        /// Token inside a MetodosAccesibles list that expands to every method carrying the
        /// PublicMethod attribute.
        /// </summary>
        public const string METODOSPUBLICOS = "@PUBLICMETHODS";
        #endregion


        #region Servicios Subrogados
        /// <summary>
        /// When true, Notificar forwards each message to a matching surrogate and then still
        /// handles the message itself.
        /// </summary>
        public bool ServiciosSubrogadosHabilitados = false;
        /// <summary>
        /// Keyed by surrogate id, which NotificarSubrogacion matches against the message receiver.
        /// </summary>
        private Dictionary<string, IChoreographyDispatcherSubscriber> ServiciosSubrogados = new Dictionary<string,IChoreographyDispatcherSubscriber>();
        #endregion
        public BasicService()
        {
            this.objetobase = this;
        }
        /// <summary>
        /// Publishes another object: its methods, not this instance's, are listed and invoked, and
        /// it becomes the event sender.
        /// </summary>
        public BasicService(object o)
        {
            this.objetobase = o;
        }
        public BasicService(string id)
        {
            this.objetobase = this;
            this.ID = id;
        }


        /// <summary>
        /// Write-only setter that adds names to MetodosPublicados. The exact value "*" adds every
        /// public method that is neither virtual nor special-name, which leaves out property and
        /// event accessors and any method that overrides or implements an interface member. The
        /// exact value "@" adds every PublicMethod-tagged method. Any other value is a
        /// semicolon-separated list in which the two tokens are expanded first.
        /// </summary>
        public string MetodosAccesibles
        {
            set { 
                string[] listametodolocal;

                switch (value)
                {
                    // Only an exact "*" takes this branch, so "*;Alive" falls through and treats
                    // "*" as a method name. Overloads add the same name once per overload here,
                    // because this branch makes no Contains check.
                    case "*":
                        foreach (MethodInfo mi in objetobase.GetType().GetMethods())
                        {
                            if (mi.Attributes.HasFlag(
MethodAttributes.Public) && !mi.Attributes.HasFlag(
MethodAttributes.Virtual) && !mi.Attributes.HasFlag(MethodAttributes.SpecialName) && ValidaMetodo(mi))
                            {
                                MetodosPublicados.Add(mi.Name);
                            }
                        }
                        return;
                    case "@":
                        foreach (MethodInfo mi in objetobase.GetType().GetMethods())
                        {
                            if (IsPublicMethod(mi) && ValidaMetodo(mi))
                            {
                                MetodosPublicados.Add(mi.Name);
                            }
                        }
                        return;


                }

                // Example on a target whose only tagged method is Alive: "Alive;@PUBLICMETHODS"
                // expands to "Alive;Alive". The split yields two entries, and the Contains check
                // below keeps a single one.
                string listaMetodos = value;
                if (listaMetodos.Contains(METODOSDECLARADOS))
                    listaMetodos = listaMetodos.Replace(METODOSDECLARADOS,
                        string.Join(";", getDeclaringTypeMethods()));
                if (listaMetodos.Contains(METODOSPUBLICOS))
                    listaMetodos = listaMetodos.Replace(METODOSPUBLICOS,
                        string.Join(";", getPublicMethods()));

                // RemoveEmptyEntries drops gaps such as "a;;b" and trailing separators, so an
                // expansion that found nothing leaves no empty name.
                listametodolocal = listaMetodos.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                
                //llama una por una a metodo para validar la disponibilidad.
                foreach (string mimeth in listametodolocal)
                {
                    if (ValidaMetodo(mimeth))
                    {
                        if (!MetodosPublicados.Contains(mimeth))
                            MetodosPublicados.Add(mimeth);
                    }
                    else
                    {
                        PropagateToErrorLog(0, "El metodo " + mimeth + " en el servicio " + ID + " no es Valido");
                    }
                }
            }
        }

        /// <summary>
        /// Captura Todos los metodos publicos declarados por el tipo del objeto base
        /// </summary>
        private string[] getDeclaringTypeMethods()
        {
            // Comparing DeclaringType with the runtime type excludes inherited methods, so a
            // subclass of BasicService lists only its own public methods and not Alive.
            List<string> lm = new List<string>() {  };
            foreach (MethodInfo mi in objetobase.GetType().GetMethods())
            {
                if (mi.Attributes.HasFlag(
MethodAttributes.Public) && mi.DeclaringType == this.objetobase.GetType())
                {
                    lm.Add(mi.Name);
                }
            }
            return lm.ToArray();
        }


        /// <summary>
        /// Captura Todos los Metodos que tienen el atributo de Funcionpublica;
        /// </summary>
        /// <returns></returns>
        private string[] getPublicMethods()
        {
            List<string> lm = new List<string>() { };
            foreach (MethodInfo mi in this.objetobase.GetType().GetMethods())
            {
                if (IsPublicMethod(mi))
                {
                    lm.Add(mi.Name);
                }
            }
            return lm.ToArray();
        }

        private bool ValidaMetodo(string mi)
        {
            return true;
        }
        private bool ValidaMetodo(MethodInfo mi)
        {
            return true;
        }


        /// <summary>
        /// True when the method carries PublicMethod, including an attribute inherited from an
        /// overridden declaration.
        /// </summary>
        private bool IsPublicMethod(MethodInfo mi)
        {

            object[] a = mi.GetCustomAttributes(typeof(PublicMethod), true);
            if (a.Length != 0)
            {
                return true;
            }
            else return false;
        }

        private bool MetodoDiccionario(MethodInfo mi)
        {
            return Telvatia.Portable.Utils.PortableObjectReflection.IsDictionaryFunction(mi);
        }



        [PublicMethod]
        public DateTime Alive()
        { return DateTime.Now; }
        /// <summary>
        /// Raises OnPropagateCommand with the target object as sender. With no subscriber the
        /// message is dropped silently. The Choreographer subscribes here when the service is
        /// added.
        /// </summary>
        public virtual void _PropagateCommand(XFIPAMSG msg)
        {
            if (OnPropagateCommand != null)
            {
                OnPropagateCommand(objetobase, msg);
            }
        }
        
        /// <summary>
        /// Builds an inform reply from this service's ID to the original sender and attaches the
        /// original message. Its content is the original content turned into a response that
        /// carries the result.
        /// </summary>
        public virtual void PropagarRespuestaAutomatica(XFIPAMSG msg, object resultado)
        {
            XFIPAMSG XM =  new XFIPAMSG(ID, msg.sender, XFIPAMSGTipoProtocolo.inform, msg);
            XM.Contenido = msg.Contenido.CrearRespuesta(resultado);
            this._PropagateCommand(XM);
        }
        /// <summary>
        /// Same construction as the automatic reply, but marked failure and carrying the error
        /// text.
        /// </summary>
        public virtual void PropagarRespuestaError(XFIPAMSG msg, string Error)
        {
            XFIPAMSG XM = new XFIPAMSG(ID, msg.sender, XFIPAMSGTipoProtocolo.failure,msg);
            XM.Contenido = msg.Contenido.CrearRespuesta(Error);
            this._PropagateCommand(XM); 
        }


        /// <summary>
        /// Converts reflection metadata into a descriptor entry: the method name doubles as
        /// description, the return type becomes the single result entry, and each parameter keeps
        /// its declared type.
        /// </summary>
        protected ServiceDescriptor.Metodo crearServiceDescriptiondeMetodo(MethodInfo mi)
        {
            ServiceDescriptor.Metodo m = new ServiceDescriptor.Metodo(mi.Name, mi.Name, mi.ReturnType);
            ParameterInfo[] pi = mi.GetParameters();
            foreach (ParameterInfo i in pi)
            {
                m.pars.Add(new ServiceDescriptor.Parametro(i.Name, i.Name, i.ParameterType));
            }
            return m;
        }
        #region Iservicios

        public virtual void Start()
        {
        }
        public virtual void Stop()
        {
        }
        /// <summary>
        /// Always returns true. Surrogates see the message first. An inform runs the method without
        /// replying. A request runs it and replies with the result, or replies with a failure when
        /// the name is not on the allow-list. An admin message is answered only for
        /// getJSONServiceDescription. Exceptions thrown by the invoked method are not caught here.
        /// </summary>
        public virtual bool Notificar(XFIPAMSG msg)
        {
            if (ServiciosSubrogadosHabilitados)
            {
                NotificarSubrogacion(msg);
            }

            switch (msg.protocolo)
            {
                case XFIPAMSGTipoProtocolo.admin:
                    if (msg.Contenido.metodo == "getServiceDescription")
                    {
                    }
                    if (msg.Contenido.metodo == "getJSONServiceDescription")
                    {
                        // Replies with the JSON text of this service's own description.
                        this.PropagarRespuestaAutomatica(msg, this.getServiceDescription().ToJSON());
                    }
                    break;
                case XFIPAMSGTipoProtocolo.inform:
                    if (esMensajeAutorizado(msg))
                    {
                        object o = EjecutarFuncion(msg);
                    }
                    break;
                case XFIPAMSGTipoProtocolo.request:
                    if (esMensajeAutorizado(msg))
                    {
                        object o = EjecutarFuncion(msg);
                        // A name with no compatible overload yields null, which is still sent back
                        // as the result.
                        PropagarRespuestaAutomatica(msg, o);
                    }
                    else
                    {
                        this.PropagarRespuestaError(msg, "ERROR: Service Unreachable or Unauthorized Call");
                    }
                    break;
                default:
                    break;
            }
            return true; //Acepta todos los mensajes.
            
        }

       

        /// <summary>
        /// Checks only the method name, so every overload of a published name can be called.
        /// </summary>
        public bool esMensajeAutorizado(XFIPAMSG msg)
        {
            return MetodosPublicados.Contains(msg.Contenido.metodo);
        }

        [Obsolete("Funcion de llamada a Funcion Antigua")]
        public object EjecutarFuncionold(XFIPAMSG msg)
        {
            MethodInfo mi = objetobase.GetType().GetMethod(msg.Contenido.metodo);
            object r = null;
            if (IsPublicMethod(mi))
            {
                PublicMethod.setCurrentMSG(msg);
                try
                {
                    r = Telvatia.Portable.Utils.PortableObjectReflection.CallFunction(objetobase, mi, msg.Contenido.getParametros());
                }
                finally
                {
                    PublicMethod.RemoveMSG();
                }
            }
            else
            {
                r = Telvatia.Portable.Utils.PortableObjectReflection.CallFunction(objetobase, mi, msg.Contenido.getParametros());
            }
            return r;
        }


        /// <summary>
        /// Desde la Version 3 se ejecuta un DispatchCall en lugar de JsonCall.
        /// La consecuencia es que las funciones tienen que estar explicitamente tipufucadas.
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public object EjecutarFuncion(XFIPAMSG msg)
        {
            // Lookup first matches parameters by name and, if AllowUnnamedMethods is set, retries
            // with the values alone, by position. The first compatible method wins. For a
            // PublicMethod-tagged method the message is registered for the current thread during
            // the call and removed in the finally block even if the call throws, so the method can
            // read it through PublicMethod.getCurrentMSG.
            object r = null;
            MethodInfo[] lmi = Telvatia.Portable.Utils.PortableObjectReflection.getCompatibleMethods(objetobase.GetType(), msg.Contenido.metodo, msg.Contenido.parametros);
            if (lmi.Length == 0 && AllowUnnamedMethods)
            {
                //Sencillo acomodamos los parámetros por posición.
                lmi = Telvatia.Portable.Utils.PortableObjectReflection.getCompatibleMethods(objetobase.GetType(), msg.Contenido.metodo, msg.Contenido.parametros.Values.ToArray());
            }
            if (lmi.Length > 0)
            {
                MethodInfo mi = lmi[0];
                if (IsPublicMethod(mi))
                {
                    PublicMethod.setCurrentMSG(msg);
                    try
                    {
                        r = Telvatia.Portable.Utils.PortableObjectReflection.CallFunction(objetobase, mi, msg.Contenido.getParametros());
                    }
                    finally
                    {
                        PublicMethod.RemoveMSG();
                    }
                }
                else
                {
                    r = Telvatia.Portable.Utils.PortableObjectReflection.CallFunction(objetobase, mi, msg.Contenido.getParametros());
                }
            }
            return r;
        }

        #endregion

        #region IconNameable
        public virtual string getIdentificadorAccion()
        {
            return ID;
        }

        public virtual void setIdentificadorAccion(string id)
        {
            ID = id;
        }
        #endregion


        #region IServicioDescribible
        

        /// <summary>
        /// Produces one service entry under ID with every overload of each published name. A name
        /// whose lookup throws is logged at level 1 and skipped, so the result can be partial
        /// rather than failing.
        /// </summary>
        public virtual ServiceDescriptor getServiceDescription()
        {
            ServiceDescriptor lsd = new ServiceDescriptor();
            ServiceDescriptor.Servicio serv =
                new ServiceDescriptor.Servicio(ID, this._descripciondervicio, objetobase.GetType());

            foreach (string met in this.MetodosPublicados)
            {
                try
                {
                    foreach (MethodInfo mi in Telvatia.Portable.Utils.PortableObjectReflection.getMethodsbyName(objetobase.GetType(), met))
                    {
                        ServiceDescriptor.Metodo m = this.crearServiceDescriptiondeMetodo(mi);

                        serv.mets.Add(m);
                    }
                }
                catch (Exception ex)
                {
                    this.PropagateToErrorLog(1, "Error al crear description de servicio" + ex.Message);
                }
            }

            lsd.servicios.Add(serv);
            return lsd;
        }
        /// <summary>
        /// Swallows any failure of the error log, so reporting an error never throws into the
        /// caller.
        /// </summary>
        protected virtual void PropagateToErrorLog(int level, string message)
        {
            try
            {
                Choreographer.LogError.PropagarMensajeApp(level, message);
            }
            catch
            {
            }
        }


#endregion

        #region Servicios Subrogados

        /// <summary>
        /// Replaces any surrogate already registered under the same id.
        /// </summary>
        public void SubrogarServicio(string id,IChoreographyDispatcherSubscriber serv)
        {
            this.ServiciosSubrogados[id] = serv;
        }

        public void DesubrogarServicio(string id)
        {
            if (this.ServiciosSubrogados.ContainsKey(id))
            {
                this.ServiciosSubrogados.Remove(id);
            }
        }

        /// <summary>
        /// Only the first surrogate whose id matches the receiver gets the message, in dictionary
        /// enumeration order. Returns false when none match.
        /// </summary>
        public bool NotificarSubrogacion(XFIPAMSG msg)
        {
            foreach (string ids in this.ServiciosSubrogados.Keys)
            {
                if (ChoreographerAddressValidator.ValidaIdentificadorMulticast(ids, msg.receiver))
                {
                    ServiciosSubrogados[ids].Notify(msg);

                    return true;
                }
            }
            return false;
        }


        #endregion

    }
}
