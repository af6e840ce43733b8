/*
 * Turns an arbitrary object into a service. Each inform message names a method that is invoked on
 * the wrapped object, and the outcome goes back to the sender as a new message through the
 * inherited event. Unlike BasicService, it checks no allow-list and answers no other message kind.
 */
using System;
using Telvatia.Portable.Choreography.Message;

namespace Telvatia.Portable.Choreography.Wrapper
{
    public class WrapperServicio : BasicService
    {
        #region variables internas
        /// <summary>
        /// Object invoked by name. The base class's target stays this wrapper, so the inherited
        /// description and allow-list refer to the wrapper and not to this object.
        /// </summary>
        private Object objeto;
        #endregion

        #region constructores y die miembris
        public WrapperServicio(string _id, object _objeto)
        {
            this.setIdentificadorAccion(_id);
            this.objeto = _objeto;
        }
        #endregion

        #region Funcionalidad privada
        private SOAPMSG ejecutafuncionobjeto(SOAPMSG msg)
        {
            object o=Telvatia.Portable.Utils.PortableObjectReflection.CallFunction(this.objeto, msg.metodo, msg.getParametros());
            return msg.CrearRespuesta(o);
        }
        private void call(XFIPAMSG msg)
        {
                this._PropagateCommand(msg);
        }
        #endregion

        #region Redefiniciones
        /// <summary>
        /// The reply is an inform that carries the result or, when the call throws, a message built
        /// from the exception. Other kinds return false without a reply.
        /// </summary>
        public override bool Notificar(XFIPAMSG msg)
        {
            switch (msg.protocolo)
            {
                
                case XFIPAMSGTipoProtocolo.inform:
                    XFIPAMSG rpt = new XFIPAMSG();
                    try
                    {
                        rpt= new XFIPAMSG(
                            this.ID, msg.sender, 
                            XFIPAMSGTipoProtocolo.inform,
                            msg);
                      

                        rpt.Contenido =ejecutafuncionobjeto(msg.Contenido);
                        }
                        catch (Exception ex)
                        {
                            rpt = new XFIPAMSG(
                            this.ID, msg.sender,ex);
                        }
                    this.call(rpt);
                    return true;
            
                default:
                    break;
            }
            return false;
        }
        #endregion
    }
}
