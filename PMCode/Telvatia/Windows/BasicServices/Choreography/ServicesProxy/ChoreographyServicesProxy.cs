/*
 * Discovers which services are reachable, locally and through other choreographers, and hands out
 * Castle dynamic proxies that call them. UpdateServices multicasts a getJSONServiceDescription
 * admin request. Each reply arrives at getJSONServiceDescriptionResponse and is stored per sender
 * in ExternalServices, which Services merges with the local descriptor. The get*Proxy methods
 * filter that merged list by the requested type and pass the chosen descriptor to GenerateProxy,
 * which wraps a ServiceProxy interceptor around a local target or none.
 */
using Castle.DynamicProxy;
using Telvatia.Portable.Choreography;
using Telvatia.Portable.Choreography.ChoreographerEnvironment;
using Telvatia.Portable.Choreography.Message;
using Telvatia.Windows.Utils.Net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Telvatia.Portable.Choreography.ServiceDescriptor;

namespace Telvatia.Windows.BasicServices.Choreography.ServicesProxy
{
    public class ChoreographyServicesProxy : BasicService, IPropagadorMensaje
    {
        const string responsegetJSONServiceDescription = "getJSONServiceDescriptionResponse";
        const string methodgetJSONServiceDescription = "getJSONServiceDescription";
        const string resultgetJSONServiceDescription = "getJSONServiceDescriptionResult";
                     
        /// <summary>
        /// Recomputed on each read: starts from the local choreographer's descriptor and folds in
        /// each stored external descriptor with fusiona.
        /// </summary>
        public ServiceDescriptor Services
        {
            get
            {
                ServiceDescriptor serviceDescriptor = Localservices;
                foreach (var s in ExternalServices.Values)
                {
                    serviceDescriptor = serviceDescriptor.fusiona(s);
                }
                return serviceDescriptor;
            }

        }


        public ServiceDescriptor Localservices
        {
            get
            {
                Choreographer cho = ChoreographyEnvironment.CurrentEnvironment.getCurrentChoreographer();
                return cho.getServiceDescription();
            }
        }
        
        /// <summary>
        /// Addresses that discovery requests go to, joined with ";" into one address string such as
        /// "*.Choreographer;m2.Choreographer".
        /// </summary>
        readonly HashSet<string> MulticastReceivers = new HashSet<string>() { "*.Choreographer" };

        public string ChoreographyAddresses
        {

            get
            {
                return string.Join(";", MulticastReceivers);
            }
        }
        public void AddMulticastReceiver(string id)
        {
            MulticastReceivers.Add(id);
        }

        bool Active = true;
         /// <summary>
         /// Static, so every instance shares the discovered descriptors, keyed by the sender of
         /// each reply.
         /// </summary>
         static  Dictionary<string, ServiceDescriptor> ExternalServices = new Dictionary<string, ServiceDescriptor>();
        bool _EnableMultiChoreographer = true;
        public bool EnableMultichoreographer
        {
            get
            {
                return _EnableMultiChoreographer;
            }
            set
            {
                _EnableMultiChoreographer = value;
            }
        }
        public override ServiceDescriptor getServiceDescription()
        {
            return new ServiceDescriptor();
        }
        public void UpdateServices()
        {
            if (EnableMultichoreographer && MulticastReceivers.Count > 0)
            {
                XFIPAMSG msg = new XFIPAMSG(getIdentificadorAccion(), ChoreographyAddresses, XFIPAMSGTipoProtocolo.admin, methodgetJSONServiceDescription);
                _PropagateCommand(msg);
            }
        }

        /// <summary>
        /// Polls every five seconds on a background task until Stop clears Active; the task is not
        /// kept, so Active is the only way to end the loop.
        /// </summary>
        public void UpdateServicesThread()
        {
            Task t = Task.Factory.StartNew(() =>
            {
                while (Active)
                {
                    if (EnableMultichoreographer)
                    {
                        UpdateServices();
                    }
                    Task.Delay(TimeSpan.FromSeconds(5)).Wait();
                }
            });
        }

        /// <summary>
        /// Matches by the type's full name, either listed among the ";"-separated Implements names
        /// or equal to ServiceType. For example, T = A.IBar matches Implements "A.IFoo;A.IBar".
        /// </summary>
        public List<Servicio> getCompatibleServices<T>(bool local=false)
        {
            string tipo = typeof(T).FullName;

            if (local)
                return Localservices.servicios.Where(s => s.Implements.Split(';').Contains(tipo) || s.ServiceType == tipo).ToList();
            else
                return Services.servicios.Where(s => s.Implements.Split(';').Contains(tipo) || s.ServiceType == tipo).ToList();

        }


        /// <summary>
        /// Returns default(T) when nothing matches.
        /// </summary>
        public  T getSingleProxy<T>(bool local=false)
        {
            var l = getCompatibleServices<T>(local);
            if (l.Count > 0)
                return GenerateProxy<T>(this, l.First(), null);  
            else
                return default(T);
        }

        /// <summary>
        /// Builds the descriptor from T itself instead of looking through discovered services.
        /// </summary>
        public  T getEventProxy<T>(string multicast, bool local = false)
        {
            Servicio sd = ServiceDescriptor.FromType(typeof(T),multicast);
            return GenerateProxy<T>(this, sd, multicast);
        }
        /// <summary>
        /// Takes the first compatible descriptor and replaces its ID with all compatible IDs joined
        /// by ";", for example "m1.A;m2.A", so one request is addressed to every provider.
        /// </summary>
        public T getMulticastProxy<T>(bool local = false)
        {
            Servicio sd = null;
            HashSet<string> ids = new HashSet<string>();
            foreach (var l in getCompatibleServices<T>(local))
            {
                if (sd == null)
                    sd = l;
                ids.Add(l.ID);
            }
            if (ids.Count > 0)
            {
                sd.ID = string.Join(";", ids);
                return  GenerateProxy<T>(this, sd, null);
            }
            else
                return default(T);
        }

        /// <summary>
        /// Lazy, so each enumeration queries compatible services again and builds fresh proxies;
        /// AllServicesProxy copies the result into a list for this reason.
        /// </summary>
        public  IEnumerable<T> getAllProxies<T>(bool local=false)
        {
            foreach (var s in getCompatibleServices<T>(local))
            {
                yield return GenerateProxy<T>(this, s, null);
            }
        }


        /// <summary>
        /// Setting Active back to true lets UpdateServicesThread poll again after a Stop.
        /// </summary>
        public override void Start()
        {
            base.Start();
            Active = true;
            MetodosAccesibles = "@";
            ServiciosSubrogadosHabilitados = true;
        }

        public override void Stop()
        {
            Active = false;
            base.Stop();
        }



        /// <summary>
        /// A newer reply from the same sender replaces its stored descriptor.
        /// </summary>
        [PublicMethod]
        public void getJSONServiceDescriptionResponse(string getJSONServiceDescriptionResult)
        {
            string sender = PublicMethod.getCurrentMSG().sender;
            ExternalServices[sender] = ServiceDescriptor.FromJSON(getJSONServiceDescriptionResult);
        }

        public ServiceProxy CreateNewServicioProxy(BasicService proxy,Servicio sd, string evento = null)
        {
            var service = new ServiceProxy(proxy, sd.ID, null, null);
            return service;
        }


        /// <summary>
        /// Works through the environment's registered ServicesProxy rather than this instance, and
        /// proxies the first compatible service among all known ones.
        /// </summary>
        public T GenerateAnyProxy<T>(BasicService proxy)
        {
            var l = Portable.Choreography.ChoreographerEnvironment.ChoreographyEnvironment.getCurrentEnvironment<StandardChoreographyEnvironment>().ServicesProxy.getCompatibleServices<T>();
            if (l.Count > 0)
                return Portable.Choreography.ChoreographerEnvironment.ChoreographyEnvironment.getCurrentEnvironment<StandardChoreographyEnvironment>().ServicesProxy.GenerateProxy<T>(proxy, l.FirstOrDefault(), null);
            else
                return default(T);
        }
        /// <summary>
        /// If the environment's servicios table holds a component under the descriptor ID, the
        /// proxy gets it as target and ServiceProxy.Intercept calls it directly. Otherwise the
        /// proxy has no target, and every call becomes a choreography message.
        /// </summary>
        public  T GenerateProxy<T>(BasicService srv, Servicio sd, string evento = null)
        {
            ProxyGenerator gen = new ProxyGenerator();
            if (Portable.Choreography.ChoreographerEnvironment.ChoreographyEnvironment.getCurrentEnvironment<StandardChoreographyEnvironment>().servicios.ContainsKey((sd.ID)))
            {
                 return (T)gen.CreateInterfaceProxyWithTarget(typeof(T), Portable.Choreography.ChoreographerEnvironment.ChoreographyEnvironment.getCurrentEnvironment<StandardChoreographyEnvironment>().servicios[sd.ID], CreateNewServicioProxy(srv,sd, evento));
                
            }
            else
            {
                return (T)gen.CreateInterfaceProxyWithoutTarget(typeof(T), CreateNewServicioProxy(srv,sd, evento));
            }
        }

        public void PropagateCommand(XFIPAMSG msg)
        {
            _PropagateCommand(msg);
        }
    }
}
