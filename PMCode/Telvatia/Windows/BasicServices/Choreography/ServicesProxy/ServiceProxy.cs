/*
 * Castle interceptor that turns calls on a generated interface proxy into choreography messages.
 * Intercept forwards to a real target when one exists, sends an event when an event address is
 * set, and otherwise sends a request to RemoteId. For non-void methods it waits for the reply,
 * which arrives through Notify and is returned as the call's result.
 */
using Telvatia.Portable.Choreography;
using Telvatia.Portable.Choreography.Message;
using System;
using System.Collections.Generic;
using Castle.DynamicProxy;
using Telvatia.Portable.Choreography.ChoreographerEnvironment;

namespace Telvatia.Windows.BasicServices.Choreography.ServicesProxy
{
    public class ServiceProxy : IChoreographyDispatcherSubscriber, IInterceptor
    {
        BasicService proxy;

        public string RemoteId;
        public string ID;
        string EventAddress = null;
        object ServicioReal = null;

        public ServiceProxy(BasicService _srv, string _RemoteId, string eventaddress = null, object real = null)
        {
            EventAddress = eventaddress;
            proxy = _srv;
            proxy.ServiciosSubrogadosHabilitados = true;
            // Reply address: the owning service's ID plus a 32-digit hex GUID.
            ID = proxy.getIdentificadorAccion() + "." + Guid.NewGuid().ToString("N");
            RemoteId = _RemoteId;
            ServicioReal = real;
        }
        private void SendAsEvent(IInvocation invocation)
        {
            Dictionary<string, object> parms = new Dictionary<string, object>();
            var prms = invocation.Method.GetParameters();
            for (int i = 0; i < prms.Length; i++)
            {
                parms[prms[i].Name] = invocation.GetArgumentValue(i);
            }
            // Events are named by declaring type plus method, such as "A.IFoo.Changed", while
            // requests use the bare method name.
            XFIPAMSG msg = new XFIPAMSG(ID, EventAddress, XFIPAMSGTipoProtocolo.eventmsg, invocation.Method.DeclaringType.FullName + "." + invocation.Method.Name, parms);
            ChoreographyEnvironment.CurrentEnvironment.getCurrentChoreographer().PropagateCommand(msg);
        }

        object Result = null;
        bool received = false;
        /// <summary>
        /// 100 hours; when it runs out, the call returns with Result still null.
        /// </summary>
        TimeSpan timeout = new TimeSpan(100, 0, 0);

        public void Intercept(IInvocation invocation)
        {
            try
            {
                if (invocation.InvocationTarget != null)
                {
                    invocation.Proceed();
                    return;
                }
                if (EventAddress != null)
                {
                    SendAsEvent(invocation);
                    return;
                }
                
                // Arguments are keyed by parameter name, not position.
                Dictionary<string, object> parms = new Dictionary<string, object>();
                var prms = invocation.Method.GetParameters();
                for (int i = 0; i < prms.Length; i++)
                {
                    parms[prms[i].Name] = invocation.GetArgumentValue(i);
                }
                XFIPAMSG msg = new XFIPAMSG(ID, RemoteId, XFIPAMSGTipoProtocolo.request, invocation.Method.Name, parms);
                // Cleared before sending, so a reply left over from an earlier call is not taken
                // as this call's result.
                Result = null;
                received = false;

                if (invocation.Method.ReturnType != typeof(void))
                {
                    // The subscription under ID is made before the message goes out and dropped
                    // after waiting; in between, DoEvents is pumped until Notify sets received or
                    // the timeout passes.
                    proxy.SubrogarServicio(ID, this);
                    ChoreographyEnvironment.CurrentEnvironment.getCurrentChoreographer().PropagateCommand(msg);
                    DateTime start = DateTime.Now;
                    while (!received && timeout > DateTime.Now.Subtract(start))
                    {
                        ChoreographyEnvironment.CurrentEnvironment.DoEvents();
                    }
                    proxy.DesubrogarServicio(ID);
                }
                else
                {
                    // Void methods do not wait and return as soon as the message is propagated.
                    ChoreographyEnvironment.CurrentEnvironment.getCurrentChoreographer().PropagateCommand(msg);
                }

                invocation.ReturnValue = Result;
            }
            catch (Exception e)
            {
                Console.WriteLine("Target threw an exception!" + e.Message);
                throw;
            }
        }

        public void Notify(XFIPAMSG msg)
        {
            Result = msg.Contenido.RecuperarRespuesta();
            received = true;
        }
    }
}
